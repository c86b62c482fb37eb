/*
 * Builds a SQLite connection to a database file kept under the app's folder on external storage,
 * leaving the connection null when the file is absent; the connection is created but not opened.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using Android.Database.Sqlite;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Java.IO;
using Android.Net;

namespace DAL_Play4TheGAME
{
    public class DBConnection
    {
        public SqliteConnection _Connection;

        public DBConnection()
        {
            string myDocumentPath = Android.OS.Environment.ExternalStorageDirectory.ToString();
            myDocumentPath += "/Android/data/com.callabex.Play4TheGAME";
            string dbpath = Path.Combine(myDocumentPath, "Play4TheGAME.sqlite");

            // No file is created here, so callers must handle a null connection; their Open call
            // then throws inside their try block.
            bool exists = System.IO.File.Exists(dbpath);
            if (exists)
            {
                _Connection = new SqliteConnection(@"Data Source=" + dbpath);
            }
            else
            {
                _Connection = null;
            }
        }
    }
}
