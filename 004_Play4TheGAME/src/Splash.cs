using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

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
            // This activity sets no layout, so only the Theme.Splash window shows during the
            // pause.
            StartActivity(typeof(Play4TheGAME.FacebookActivity));
        }
    
    }
}
