using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;
using Mono.Data.Sqlite;

namespace Play4TheGAME
{
    /// <summary>
    /// NoHistory drops this activity once FacebookActivity starts, so pressing Back from sign-in
    /// leaves the app instead of returning here.
    /// </summary>
    [Activity(Icon = "@drawable/ic_launcher", Theme = "@style/Theme.Splash", MainLauncher = true,
        ScreenOrientation=ScreenOrientation.Portrait, NoHistory = true)]
    public class Splash : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            System.Threading.Thread.Sleep(1000); // Keep the splash screen visible briefly on app startup.
            CreateDatabaseIfMissing();
            // This activity sets no layout, so only the Theme.Splash window shows during the
            // pause.
            StartActivity(typeof(Play4TheGAME.FacebookActivity));
        }

        /// <summary>
        /// On first start the database that DBConnection opens does not exist yet: make its folder
        /// and create it from the raw resource's schema and seed.
        /// </summary>
        private void CreateDatabaseIfMissing()
        {
            string folder = Android.OS.Environment.ExternalStorageDirectory + Resources.GetString(Resource.String.dbPath);
            string dbFile = Path.Combine(folder, Resources.GetString(Resource.String.dbName));
            if (File.Exists(dbFile))
                return;
            Directory.CreateDirectory(folder);
            using (var reader = new StreamReader(Resources.OpenRawResource(Resource.Raw.Play4TheGAME)))
            using (var connection = new SqliteConnection("Data Source=" + dbFile))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = reader.ReadToEnd();
                command.ExecuteNonQuery();
            }
        }
    
    }
}
