/*
 * Each test prepares a device folder, a database or a game server from outside. It then runs one
 * of the public static helpers here inside the device's own application domain through
 * Mobile.Call. The helper starts with fresh static state there and returns its findings as one
 * joined string, which the test compares with an exact expected value. The tests cover storage
 * surviving a new domain, loading with no database, the live-match window, the server address
 * setting, and every web client both against the data file and with nothing listening.
 */
using System;
using System.Linq;
using BLL_Play4TheGAME;
using Newtonsoft.Json.Linq;
using WebServices_Play4TheGAME;
using Xunit;

namespace Play4TheGAME.Tests
{
    /// <summary>The layers under the screens: storage through BLL and DAL, the game-server clients, the live-match rule.</summary>
    public class LayerTests
    {
        /// <summary>
        /// Each singleton's write returns a boolean, and the four are joined with spaces, so "True
        /// True True True" means all four writes reported success. Answer1 is written with an
        /// insert, while the two questions and Answer2 use their update methods.
        /// </summary>
        public static string StoreQuestionsAndAnswer()
        {
            var q1 = Question1.GetMyInstance();
            q1.MatchID = 0; q1.Epoch = 3; q1.Timer = "05:00:00"; q1.Text = "Who will win the cup?"; q1.NotificationText = "Pick"; q1.Timestamp = new DateTime(2026, 12, 1, 10, 30, 0);
            var q2 = Question2.GetMyInstance();
            q2.MatchID = 186840; q2.Epoch = 2; q2.Timer = "00:20:00"; q2.Text = "Who wins?"; q2.NotificationText = "Live"; q2.Timestamp = new DateTime(2026, 12, 2, 11, 0, 0);
            var a1 = Answer1.GetMyInstance();
            a1.MatchID = 0; a1.Epoch = 3; a1.AnswerTeamID = 8;
            var a2 = Answer2.GetMyInstance();
            a2.MatchID = 186840; a2.Epoch = 5; a2.AnswerTeamID = 10; a2.Chances = 70;
            return q1.UpdateQuestion1InDB() + " " + q2.UpdateQuestion2InDB() + " " + a1.InsertAnswer1InDB() + " " + a2.UpdateAnswer2InDB();
        }

        /// <summary>
        /// Runs in a second domain, so these singletons are loaded from the database rather than
        /// kept from StoreQuestionsAndAnswer. Timestamps use the "s" format, so 10:30 on 1 December
        /// 2026 reads 2026-12-01T10:30:00 with no fraction or zone.
        /// </summary>
        public static string ReadQuestionsAndAnswer()
        {
            Question q1 = Question1.GetMyInstance(), q2 = Question2.GetMyInstance();
            var a1 = Answer1.GetMyInstance();
            var a2 = Answer2.GetMyInstance();
            return string.Join("|", q1.Epoch, q1.Timer, q1.Text, q1.NotificationText, q1.Timestamp.ToString("s"),
                q2.MatchID, q2.Epoch, q2.Timer, q2.Text, q2.Timestamp.ToString("s"), a1.MatchID, a1.Epoch, a1.AnswerTeamID, a2.Epoch, a2.AnswerTeamID, a2.Chances);
        }

        [Fact]
        public void StoredQuestionsAndAnswerComeBackInANewProcess()
        {
            // The folder is kept outside the first using block so that the second Mobile boots on
            // the same sdcard after the first domain has been unloaded.
            string sdcard;
            using (var first = new Mobile(null))
            {
                sdcard = first.Sdcard;
                Db.Create(sdcard);
                Assert.Equal("True True True True", first.Call(typeof(LayerTests), nameof(StoreQuestionsAndAnswer)));
            }
            using (var second = new Mobile(null, sdcard))
                Assert.Equal("3|05:00:00|Who will win the cup?|Pick|2026-12-01T10:30:00|186840|2|00:20:00|Who wins?|2026-12-02T11:00:00|0|3|8|5|10|70",
                    second.Call(typeof(LayerTests), nameof(ReadQuestionsAndAnswer)));
        }

        /// <summary>
        /// Null texts are printed as "none" so that an empty store shows up in the string instead
        /// of as blank gaps.
        /// </summary>
        public static string LoadWithoutDatabase()
        {
            return string.Join(" ", Matches.GetMyInstance().All.Count, Teams.GetMyInstance().All.Count, Question1.GetMyInstance().Text ?? "none",
                Question2.GetMyInstance().Text ?? "none", Answer1.GetMyInstance().Epoch, Answer2.GetMyInstance().Epoch);
        }

        /// <summary>
        /// Db.Create is never called here, so the database file does not exist. The expected "0 0
        /// none none 0 0" means empty lists, null texts and zero epochs.
        /// </summary>
        [Fact]
        public void WithoutTheDatabaseTheStoresLoadEmptyInsteadOfThrowing()
        {
            using (var phone = new Mobile(null))
                Assert.Equal("0 0 none none 0 0", phone.Call(typeof(LayerTests), nameof(LoadWithoutDatabase)));
        }

        public static string LiveMatches()
        {
            return string.Join(",", Matches.GetMyInstance().LiveMatch());
        }

        [Fact]
        public void AMatchIsLiveFromTenMinutesBeforeItsStartToTwoHoursAfterItsEndWhileUnplayed()
        {
            using (var phone = new Mobile(null))
            {
                Db.Create(phone.Sdcard);
                // Db.Schedule sets each end to start plus eight hours, and the window runs from
                // ten minutes before the start to two hours after the end. 186837 starts in 9
                // minutes, so it is live. 186838 starts in 11 minutes, so it is not. 186839 ended
                // 119 minutes ago, so it is live. 186840 ended 121 minutes ago, so it is not. The
                // one-minute margins pin down both edges.
                var now = DateTime.UtcNow;
                Db.Schedule(phone.Sdcard, 186837, now.AddMinutes(9));
                Db.Schedule(phone.Sdcard, 186838, now.AddMinutes(11));
                Db.Schedule(phone.Sdcard, 186839, now.AddHours(-8).AddMinutes(-119));
                Db.Schedule(phone.Sdcard, 186840, now.AddHours(-8).AddMinutes(-121));
                Db.Schedule(phone.Sdcard, 186841, now.AddHours(-1));
                // 186841 sits well inside its window, but a stored winning team marks it as
                // played, which leaves it out of the result.
                Db.Exec(phone.Sdcard, "UPDATE Match SET WinningTeam = 9 WHERE MatchID = 186841");
                Assert.Equal("186837,186839", phone.Call(typeof(LayerTests), nameof(LiveMatches)));
            }
        }

        public static string Address() { return Common.WEB_SERVER_ADDRESS; }

        [Fact]
        public void TheServerAddressComesFromTheSettingElseTheCodesAddress()
        {
            // Mobile sets PLAY4THEGAME_SERVER to the server's address before creating its domain,
            // so Common reads that value there.
            using (var server = new Server())
            using (var phone = new Mobile(server))
                Assert.Equal(server.Address, phone.Call(typeof(LayerTests), nameof(Address)));
            // Environment variables are process-wide, so clearing this one also affects the domain
            // created next. That new domain initializes Common from scratch and has to fall back
            // to the address built into the code.
            Environment.SetEnvironmentVariable("PLAY4THEGAME_SERVER", null);
            var domain = AppDomain.CreateDomain("unset", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                var remote = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
                Assert.Equal("203.0.113.10", remote.Call(typeof(LayerTests).AssemblyQualifiedName, nameof(Address)));
            }
            finally { AppDomain.Unload(domain); }
        }

        public static string Clients()
        {
            var register = new RegisterMeService(null);
            var answers = new TakeMyAnswerWebService(null);
            var questions = new QuestionForMeWebService(null);
            // Expected outcomes: 1001 registers (True), a second registration of 1001 is refused
            // (False), and 1002 registers (True). Answers from 1001 and 1002 are accepted (True
            // True), and 9999 is refused because it never registered (False).
            var results = new[]
            {
                register.RegisterMe("1001", "Asha", 12.5f, 77.25f), register.RegisterMe("1001", "Asha", 12.5f, 77.25f),
                register.RegisterMe("1002", "Ben", 0, 0),
                answers.TakemyAnswer(new ResponseDataContract { UserID = "1001", QuestionID = 1, Response = 5, Epoch = 1 }),
                answers.TakemyAnswer(new ResponseDataContract { UserID = "1002", QuestionID = 1, Response = 8, Epoch = 1 }),
                answers.TakemyAnswer(new ResponseDataContract { UserID = "9999", QuestionID = 1, Response = 8, Epoch = 1 }),
            }.Select(b => b.ToString());
            // The question-1 answers were team 5 and team 8, one user each, so each team gets 100
            // × 1 / 2 = 50. Teams at 0 are filtered out.
            var percentages = new TeamsPercentageWebService(null).GetTeamPercentage().Where(p => p.Percentage > 0).Select(p => p.TeamID + "=" + p.Percentage);
            // The server hands each question to each user only once. 1001 gets 1/1, then 2/1, then
            // Epoch -1, which reads as 0/-1. 1002 still gets 1/1 because its record of questions
            // is kept separately.
            var asked = new[] { questions.QuestionForMe("1001"), questions.QuestionForMe("1001"), questions.QuestionForMe("1001"), questions.QuestionForMe("1002") }
                .Select(q => q.QuestionID + "/" + q.Epoch);
            var scores = new UserScoreCardWebService(null);
            // 1001's score and rank come from the data file, and its favourite team 5 comes from
            // its latest question-1 answer. 7777 is neither registered nor scored, so the server
            // sends a null UserID.
            UserScoreDataContract known = scores.GetUserScore("1001"), unknown = scores.GetUserScore("7777");
            var cards = new LiveScoreCardWebService(null).GetLiveScorecard().Select(c => c.TeamID + ":" + c.Runs + "/" + c.Out + ":" + c.Target);
            var result = new MatchResultsWebService(null).GetMatchResult(186837);
            // 186838 has no entry under MatchResults, so the server serializes null and the client
            // is expected to return null.
            var missing = new MatchResultsWebService(null).GetMatchResult(186838);
            var knockOut = new KnockOutMatchesWebService(null).GetMatches("186879,186880").Select(m => m.MatchID + ":" + m.Team1 + "v" + m.Team2);
            var place = new LocationFromStringWebService(null).GetLocationFromString("Asia/Kolkata");
            // "Atlantis" is not a key under Places, so the geocoder answers ZERO_RESULTS and the
            // client is expected to give null.
            var nowhere = new LocationFromStringWebService(null).GetLocationFromString("Atlantis");
            return string.Join(" ", results) + "; " + string.Join(" ", percentages) + "; " + string.Join(" ", asked) + "; "
                + known.UserID + " " + known.Score + " " + known.Rank + " " + known.FavoriteTeam + " " + (unknown.UserID ?? "null") + "; "
                + string.Join(" ", cards) + "; " + result.WinningTeam + " " + (missing == null) + "; " + string.Join(" ", knockOut) + "; "
                + place.Latitude + "," + place.Longitude + " " + (nowhere == null);
        }

        [Fact]
        public void EachClientGetsWhatTheDataFileAndEarlierRequestsSay()
        {
            using (var server = new Server())
            using (var phone = new Mobile(server))
            {
                Assert.Equal("True False True True True False; 5=50 8=50; 1/1 2/1 0/-1 1/1; 1001 120 7 5 null; 5:331/6: 7:120/2:332; 5 True; 186879:11v7; 28.6139,77.209 True",
                    phone.Call(typeof(LayerTests), nameof(Clients)));
                // Users holds the registration body as the server received it, so this checks that
                // the float latitude 12.5 arrived intact, compared to three decimal places.
                Assert.Equal(12.5, (double)server.Game.Users["1001"]["Latitude"], 3);
            }
        }

        public static string ClientsWithoutServer()
        {
            return string.Join(" ", new RegisterMeService(null).RegisterMe("1", "A", 0, 0), new TakeMyAnswerWebService(null).TakemyAnswer(new ResponseDataContract()),
                new QuestionForMeWebService(null).QuestionForMe("1") == null, new UserScoreCardWebService(null).GetUserScore("1") == null,
                new TeamsPercentageWebService(null).GetTeamPercentage() == null, new LiveScoreCardWebService(null).GetLiveScorecard() == null,
                new MatchResultsWebService(null).GetMatchResult(1) == null, new KnockOutMatchesWebService(null).GetMatches("1") == null);
        }

        [Fact]
        public void WithTheServerUnreachableEveryClientAnswersFalseOrNull()
        {
            // The two booleans come from RegisterMe and TakemyAnswer, and the six True values are
            // null checks on the remaining clients.
            using (var phone = new Mobile(null))
                Assert.Equal("False False True True True True True True", phone.Call(typeof(LayerTests), nameof(ClientsWithoutServer)));
        }
    }
}
