// Test helpers: a game server stand-in with its own data file, a device stand-in in its own application
// domain (the app keeps its state in static singletons, as one Android process does), and the device's
// database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Play4TheGAME.Tests
{
    public static class Folder
    {
        public static string New()
        {
            var dir = Path.Combine(Path.GetTempPath(), "p4tg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    public sealed class Server : IDisposable
    {
        public readonly string DataFile = Path.Combine(Folder.New(), "data.json");
        public readonly GameServer.GameServer Game;

        /// <summary>The sample data file, with the given top-level entries replaced.</summary>
        public Server(object changes = null)
        {
            Write(changes);
            Game = new GameServer.GameServer(0, DataFile);
        }

        public string Address => "127.0.0.1:" + Game.Port;

        public void Write(object changes)
        {
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json")));
            if (changes != null) foreach (var entry in JObject.FromObject(changes)) data[entry.Key] = entry.Value;
            File.WriteAllText(DataFile, data.ToString());
        }

        public void Dispose() { Game.Dispose(); }
    }

    /// <summary>Runs a static method of this assembly inside a device's application domain.</summary>
    public class Remote : MarshalByRefObject
    {
        public string Call(string type, string method)
        {
            return (string)Type.GetType(type).GetMethod(method).Invoke(null, null);
        }
    }

    /// <summary>A device with the app installed, pointed at the server by the app's settings.</summary>
    public sealed class Mobile : IDisposable
    {
        readonly AppDomain domain;
        readonly Device.Phone phone;
        public readonly string Sdcard;

        public Mobile(Server server, string sdcard = null)
        {
            Sdcard = sdcard ?? Folder.New();
            Environment.SetEnvironmentVariable("PLAY4THEGAME_SERVER", server?.Address ?? "127.0.0.1:9");
            Environment.SetEnvironmentVariable("http_proxy", "http://" + (server?.Address ?? "127.0.0.1:9"));
            Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1,localhost");
            domain = AppDomain.CreateDomain("device " + Sdcard, null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            phone = (Device.Phone)domain.CreateInstanceAndUnwrap(typeof(Device.Phone).Assembly.FullName, typeof(Device.Phone).FullName);
            phone.Boot(Sdcard);
        }

        /// <summary>A device whose database already holds a signed-in user, as a returning user's does.</summary>
        public static Mobile StoredUser(Server server, int favouriteTeam = 0)
        {
            var phone = new Mobile(server);
            Db.Create(phone.Sdcard);
            Db.User(phone.Sdcard, "1001", "Asha", favouriteTeam);
            return phone;
        }

        /// <summary>Runs the commands; returns what the last one printed.</summary>
        public string Do(params string[] commands)
        {
            string output = "";
            foreach (var command in commands)
            {
                output = phone.Run(command);
                Assert.False(output.StartsWith("error:"), command + ": " + output);
            }
            return output;
        }

        public string Screen => Do("screen");

        /// <summary>Signs in a new user as the app's first start does, then goes through the tutorial to the tabs.</summary>
        public void SignIn(string id, string name)
        {
            Do("account " + id + " " + name, "location 1 1", "start", "tap btnFacebookLogin");
            Do(Enumerable.Repeat("tap layoutMain", 8).ToArray());
        }

        /// <summary>The rows of the list on the screen, each with the views it shows.</summary>
        public List<string> Rows => Screen.Split(new[] { "row " }, StringSplitOptions.None).Skip(1).ToList();

        /// <summary>The line of the screen that shows that view.</summary>
        public string View(string id)
        {
            return Screen.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(id + " "));
        }

        public string Call(Type type, string method)
        {
            var remote = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
            return remote.Call(type.AssemblyQualifiedName, method);
        }

        public void Dispose()
        {
            try { AppDomain.Unload(domain); }
            catch (CannotUnloadAppDomainException) { }
        }
    }

    public static class Db
    {
        public static string File(string sdcard)
        {
            return Path.Combine(sdcard, "Android", "data", "com.callabex.Play4TheGAME", "Play4TheGAME.sqlite");
        }

        /// <summary>The app's database as the first start creates it, then the given statements.</summary>
        public static void Create(string sdcard)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(File(sdcard)));
            Exec(sdcard, System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "raw", "Play4TheGAME.sql")));
        }

        public static void Exec(string sdcard, string sql, params object[] values)
        {
            using (var connection = Open(sdcard))
            using (var command = Command(connection, sql, values))
                command.ExecuteNonQuery();
        }

        public static List<string> Rows(string sdcard, string sql, params object[] values)
        {
            var rows = new List<string>();
            using (var connection = Open(sdcard))
            using (var command = Command(connection, sql, values))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                    rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            return rows;
        }

        static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var value in values) command.Parameters.Add(new SqliteParameter { Value = value });
            return command;
        }

        static SqliteConnection Open(string sdcard)
        {
            var connection = new SqliteConnection("Data Source=" + File(sdcard));
            connection.Open();
            return connection;
        }

        /// <summary>Moves a match to start at that time (UTC), ending eight hours later.</summary>
        public static void Schedule(string sdcard, int matchId, DateTime start)
        {
            Exec(sdcard, "UPDATE Match SET Start = ?, \"[End]\" = ? WHERE MatchID = ?",
                start.ToString("yyyy-MM-dd HH:mm:ss"), start.AddHours(8).ToString("yyyy-MM-dd HH:mm:ss"), matchId);
        }

        /// <summary>A stored user, as registration leaves one.</summary>
        public static void User(string sdcard, string id, string name, int favouriteTeam = 0)
        {
            Exec(sdcard, "INSERT INTO User (UserID, Name, Score, Rank, FavouriteTeam) VALUES (?, ?, 0, 0, ?)", id, name, favouriteTeam);
        }

        /// <summary>A stored question, as the app stores one it got at that time.</summary>
        public static void Question(string sdcard, int questionId, int matchId, int epoch, string timer, string text, DateTime received)
        {
            Exec(sdcard, "UPDATE QuestionForMe SET MatchID = ?, Epoch = ?, Timer = ?, NotificationText = ?, QuestionText = ?, Timestamp = ? WHERE QuestionID = ?",
                matchId, epoch, timer, text, text, received.ToString("yyyy-MM-dd HH:mm:ss"), questionId);
        }
    }
}
