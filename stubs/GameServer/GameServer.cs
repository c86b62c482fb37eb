// Stand-in for the Play4TheGAME game server, and for the geocoder the app asks for a place's coordinates:
// plain HTTP on 127.0.0.1, under the paths the clients in WebServices_Play4TheGAME call. Registrations
// and answers are kept in memory; questions, scorecards, results, knock-out pairings, scores and places
// come from a JSON data file that is read again on each request, so an operator can edit it while it runs.
// It listens with a TcpListener rather than HttpListener, whose host check refuses the geocoder requests
// Mono sends through http_proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameServer : IDisposable
    {
        readonly TcpListener listener;
        readonly string dataFile;
        readonly object sync = new object();
        readonly Dictionary<string, HashSet<string>> handed = new Dictionary<string, HashSet<string>>();

        /// <summary>Registered users by UserID, as RegisterMe received them.</summary>
        public readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();
        /// <summary>Answers in the order TakeMyAnswer received them.</summary>
        public readonly List<JObject> Answers = new List<JObject>();

        public GameServer(int port, string dataFile)
        {
            this.dataFile = dataFile;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "game server" }.Start();
        }

        public int Port { get; }

        public static int Main(string[] args)
        {
            int port = 8080;
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            using (var server = new GameServer(port, data))
            {
                Console.WriteLine("Game server on http://127.0.0.1:" + server.Port + "/ with " + Path.GetFullPath(data));
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        public void Dispose() { listener.Stop(); }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    var head = ReadLine(stream).Split(' ');
                    int length = 0;
                    string line;
                    while ((line = ReadLine(stream)) != "")
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
                    var body = new byte[length];
                    for (int read = 0; read < length;) read += stream.Read(body, read, length - read);

                    var url = new Uri(new Uri("http://127.0.0.1/"), head[1]);
                    int status = 200;
                    string answer;
                    lock (sync) answer = Handle(head[0], url, Encoding.UTF8.GetString(body));
                    if (answer == null) { status = 404; answer = "Not found"; }
                    Console.WriteLine(head[0] + " " + url.PathAndQuery + " -> " + status);

                    var bytes = Encoding.UTF8.GetBytes(answer);
                    var header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") +
                        "\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e) { Console.Error.WriteLine("Game server: " + e.Message); }
            }
        }

        static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int c;
            while ((c = stream.ReadByte()) >= 0 && c != '\n') if (c != '\r') line.Append((char)c);
            return line.ToString();
        }

        string Handle(string method, Uri url, string body)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            var parts = url.AbsolutePath.Trim('/').Split('/');
            if (url.AbsolutePath == "/maps/api/geocode/json") return Geocode(data, url);
            if (parts.Length < 2 || parts[0] != "Play4TheGAME") return null;
            var argument = parts.Length > 2 ? Uri.UnescapeDataString(parts[2]) : null;
            switch (parts[1])
            {
                case "RegisterMe" when method == "POST":
                    var user = JObject.Parse(body);
                    var id = (string)user["UserID"];
                    if (Users.ContainsKey(id)) return "false";
                    Users[id] = user;
                    return "true";
                case "TakeMyAnswer" when method == "POST":
                    var answer = JObject.Parse(body);
                    if (!Users.ContainsKey((string)answer["UserID"] ?? "")) return "false";
                    Answers.Add(answer);
                    return "true";
                case "QuestionForMe":
                    return Json(QuestionFor(data, argument));
                case "UserScore":
                    return Json(ScoreOf(data, argument));
                case "TeamsPercentages":
                    return Json(Percentages(data));
                case "LiveScoreCard":
                    return Json(data["LiveScoreCards"] ?? new JArray());
                case "MatchResult":
                    return Json(List(data, "MatchResults").FirstOrDefault(r => (string)r["MatchID"] == argument));
                case "Matches":
                    var ids = (argument ?? "").Split(',');
                    return Json(new JArray(List(data, "Matches").Where(m => ids.Contains((string)m["MatchID"]))));
            }
            return null;
        }

        static IEnumerable<JObject> List(JObject data, string name)
        {
            return (data[name] as JArray ?? new JArray()).OfType<JObject>();
        }

        static string Json(object value) { return JsonConvert.SerializeObject(value); }

        /// <summary>Each open question of the data file is handed to each user once; then Epoch -1.</summary>
        JObject QuestionFor(JObject data, string userId)
        {
            if (!handed.TryGetValue(userId, out var seen)) handed[userId] = seen = new HashSet<string>();
            foreach (var question in List(data, "Questions"))
            {
                var key = question["QuestionID"] + "/" + question["MatchID"] + "/" + question["Epoch"];
                if (seen.Add(key)) return question;
            }
            return new JObject { ["Epoch"] = -1 };
        }

        int? FavouriteTeam(string userId)
        {
            var latest = Answers.LastOrDefault(a => (string)a["UserID"] == userId && (int)a["QuestionID"] == 1);
            return latest == null ? (int?)null : (int)latest["Response"];
        }

        JObject ScoreOf(JObject data, string userId)
        {
            var score = data["Scores"]?[userId];
            if (!Users.ContainsKey(userId) && score == null)
                return new JObject { ["UserID"] = null, ["Rank"] = 0, ["Score"] = 0, ["FavoriteTeam"] = null };
            return new JObject
            {
                ["UserID"] = userId,
                ["Rank"] = (int?)score?["Rank"] ?? 0,
                ["Score"] = (int?)score?["Score"] ?? 0,
                ["FavoriteTeam"] = FavouriteTeam(userId)
            };
        }

        /// <summary>Per team, the percentage of users whose latest question-1 answer is that team.</summary>
        JArray Percentages(JObject data)
        {
            var favourites = Answers.Select(a => (string)a["UserID"]).Distinct()
                .Select(FavouriteTeam).Where(t => t != null).ToList();
            return new JArray((data["Teams"] as JArray ?? new JArray()).Select(team => new JObject
            {
                ["TeamID"] = team,
                ["Percentage"] = favourites.Count == 0 ? 0.0 : 100.0 * favourites.Count(t => t == (int)team) / favourites.Count
            }));
        }

        /// <summary>
        /// Only the address parameter is read, and it must exactly equal a key under Places. The
        /// public geocoding service this imitates matches free-form addresses, expects an API key,
        /// and returns more fields for each result, such as a formatted address. Here a result
        /// holds only geometry.location.
        /// </summary>
        static string Geocode(JObject data, Uri url)
        {
            var query = url.Query.TrimStart('?').Split('&').Select(p => p.Split('='))
                .Where(p => p.Length == 2).ToDictionary(p => p[0], p => WebUtility.UrlDecode(p[1]));
            query.TryGetValue("address", out var address);
            var place = address == null ? null : data["Places"]?[address];
            var results = new JArray();
            if (place != null)
                results.Add(new JObject { ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = place["lat"], ["lng"] = place["lng"] } } });
            return Json(new JObject { ["results"] = results, ["status"] = place == null ? "ZERO_RESULTS" : "OK" });
        }
    }
}
