/*
 * Covers signing in through the Facebook login button: registering the user on the server with a
 * location, storing the user locally, scheduling alarms and fetching questions. It also covers a
 * cancelled sign-in, no connection, an already registered or returning user, and a failed local
 * insert. The static methods AlarmCount and PostStatusUpdate run inside the device through
 * phone.Call, which returns their string result to the test.
 */
using System;
using System.Linq;
using Android.App;
using Android.Runtime;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Play4TheGAME.Tests
{
    /// <summary>Sign-in and registration, the returning user, status updates.</summary>
    public class SignInTests
    {
        static readonly object Question2 = new { QuestionID = 2, MatchID = 186837, Epoch = 1, Timer = "00:30:00", QuestionText = "Who will win this match?", NotificationText = "NZ v SL is live" };
        static readonly object OnlyQuestion2 = new { Questions = new[] { Question2 } };

        /// <summary>
        /// Reads the count while holding the list's lock and returns it as a string for phone.Call.
        /// </summary>
        public static string AlarmCount() { lock (AlarmManager.Alarms) return AlarmManager.Alarms.Count.ToString(); }

        [Fact]
        public void SignInRegistersWithTheLocationStoresTheUserSchedulesServicesAndOpensTheTutorial()
        {
            using (var server = new Server(new { Questions = new object[] { new { QuestionID = 1, MatchID = 0, Epoch = 1, Timer = "23:00:00", QuestionText = "Who will win the World Cup?", NotificationText = "Pick your team" }, Question2 } }))
            using (var phone = new Mobile(server))
            {
                // The account and last known location are set before start; the login button
                // appears first.
                phone.Do("account 1001 Asha", "location 12.5 77.25", "start");
                Assert.Contains("btnFacebookLogin LoginButton", phone.Screen);
                phone.Do("tap btnFacebookLogin");

                var user = server.Game.Users["1001"];
                Assert.Equal("Asha", (string)user["Name"]);
                Assert.Equal(12.5, (double)user["Latitude"], 3);
                Assert.Equal(77.25, (double)user["Longitude"], 3);
                Assert.Equal(new[] { "1001|Asha" }, Db.Rows(phone.Sdcard, "SELECT UserID, Name FROM User"));
                // Sign-in schedules six alarms.
                Assert.Equal("6", phone.Call(typeof(SignInTests), nameof(AlarmCount)));
                // Sign-in also polls questions once, so both questions are stored and notified
                // with ids 999 and 1000 before the tutorial opens.
                Assert.Equal(new[] { "1|Who will win the World Cup?|23:00:00" }, Db.Rows(phone.Sdcard, "SELECT Epoch, QuestionText, Timer FROM QuestionForMe WHERE QuestionID = 1"));
                Assert.Contains("notification 999 \"Play4TheGAME\" \"Pick your team\"", phone.Screen);
                Assert.Equal(new[] { "186837|Who will win this match?" }, Db.Rows(phone.Sdcard, "SELECT MatchID, QuestionText FROM QuestionForMe WHERE QuestionID = 2"));
                Assert.Contains("notification 1000 \"Play4TheGAME\" \"NZ v SL is live\"", phone.Screen);
                Assert.StartsWith("activity TutorialActivity", phone.Screen);
            }
        }

        [Fact]
        public void ACancelledSignInShowsTheButtonAgainForAnotherTry()
        {
            using (var server = new Server())
            using (var phone = new Mobile(server))
            {
                // No account is set, so the tap is cancelled: the button stays and no error
                // message appears.
                phone.Do("location 1 1", "start", "tap btnFacebookLogin");
                Assert.NotNull(phone.View("btnFacebookLogin"));
                Assert.Null(phone.View("facebook_error_message"));
                // Once an account is added, the same button signs in on the second try.
                phone.Do("account 1001 Asha", "tap btnFacebookLogin");
                Assert.StartsWith("activity TutorialActivity", phone.Screen);
            }
        }

        [Fact]
        public void OfflineShowsNoInternet()
        {
            using (var server = new Server())
            using (var phone = new Mobile(server))
            {
                phone.Do("online off", "start");
                Assert.Contains("No internet connection", phone.View("facebook_error_message"));
            }
        }

        [Fact]
        public void AnAlreadyRegisteredUserIsStoredAndGetsQuestion2()
        {
            using (var server = new Server(OnlyQuestion2))
            using (var phone = new Mobile(server))
            {
                // The user already exists on the server; sign-in still stores the user locally and
                // gets question 2.
                server.Game.Users["1001"] = new JObject { ["UserID"] = "1001" };
                phone.Do("account 1001 Asha", "location 12.5 77.25", "start", "tap btnFacebookLogin");
                Assert.Equal(new[] { "1001|Asha" }, Db.Rows(phone.Sdcard, "SELECT UserID, Name FROM User"));
                Assert.Equal(new[] { "186837|1|Who will win this match?" }, Db.Rows(phone.Sdcard, "SELECT MatchID, Epoch, QuestionText FROM QuestionForMe WHERE QuestionID = 2"));
                Assert.StartsWith("activity TutorialActivity", phone.Screen);
            }
        }

        [Fact]
        public void AFailedLocalInsertShowsTheErrorAndTheButtonAgain()
        {
            using (var server = new Server())
            using (var phone = new Mobile(server))
            {
                Db.Create(phone.Sdcard);
                // The trigger makes every insert into User fail, which drives the local-insert
                // error path.
                Db.Exec(phone.Sdcard, "CREATE TRIGGER NoUsers BEFORE INSERT ON User BEGIN SELECT RAISE(ABORT, 'read-only'); END");
                phone.Do("account 1001 Asha", "location 12.5 77.25", "start", "tap btnFacebookLogin");
                Assert.Contains("Sorry, we could not sign you in", phone.View("facebook_error_message"));
                Assert.NotNull(phone.View("btnFacebookLogin"));
                Assert.StartsWith("activity FacebookActivity", phone.Screen);
            }
        }

        [Fact]
        public void WithoutALastKnownLocationTheTimeZoneIsGeocodedElseTheFallbackIsSent()
        {
            // No location step is given, so the coordinates come from Places, keyed by the local
            // time-zone id.
            using (var server = new Server(new { Places = new JObject { [TimeZoneInfo.Local.Id] = new JObject { ["lat"] = -33.5, ["lng"] = 151.25 } } }))
            {
                using (var phone = new Mobile(server))
                    phone.Do("account 1001 Asha", "start", "tap btnFacebookLogin");
                Assert.Equal(-33.5, (double)server.Game.Users["1001"]["Latitude"], 3);
                Assert.Equal(151.25, (double)server.Game.Users["1001"]["Longitude"], 3);

                // With Places empty, the lookup yields nothing and the fixed fallback coordinates
                // are sent.
                server.Write(new { Places = new JObject() });
                using (var phone = new Mobile(server))
                    phone.Do("account 1002 Ben", "start", "tap btnFacebookLogin");
                Assert.Equal(31.592787, (double)server.Game.Users["1002"]["Latitude"], 3);
                Assert.Equal(74.3097, (double)server.Game.Users["1002"]["Longitude"], 3);
            }
        }

        [Fact]
        public void AReturningUserGetsQuestion2AndTheScoreRefreshedThenTheTabs()
        {
            using (var server = new Server(OnlyQuestion2))
            using (var phone = Mobile.StoredUser(server))
            {
                // StoredUser already holds the user locally; the server gets the registration and
                // an answer to question 1 for team 5.
                server.Game.Users["1001"] = new JObject { ["UserID"] = "1001" };
                server.Game.Answers.Add(new JObject { ["UserID"] = "1001", ["QuestionID"] = 1, ["Response"] = 5 });
                phone.Do("start");
                Assert.StartsWith("activity TabActivity", phone.Screen);
                // Start goes straight to TabActivity, and FavouriteTeam 5 comes from that answer,
                // stored together with score 120 and rank 7.
                Assert.Equal(new[] { "120|7|5" }, Db.Rows(phone.Sdcard, "SELECT Score, Rank, FavouriteTeam FROM User"));
                Assert.Equal(new[] { "186837|Who will win this match?" }, Db.Rows(phone.Sdcard, "SELECT MatchID, QuestionText FROM QuestionForMe WHERE QuestionID = 2"));
                Assert.Contains("notification 1000 \"Play4TheGAME\" \"NZ v SL is live\"", phone.Screen);
            }
        }

        /// <summary>Runs in the device: FacebookClass on the current activity, before and after publish permission.</summary>
        public static string PostStatusUpdate()
        {
            // Declared outside the lambdas so the second Invoke reuses the same instance and its
            // pending action.
            FacebookClass facebook = null;
            Host.Invoke(() =>
            {
                // Built on the top activity of Host.Stack, inside Host.Invoke.
                facebook = new FacebookClass(Host.Stack.Last());
                facebook.OnClickPostStatusUpdate("Go NZ");
            });
            Host.Idle(false);
            // Without publish permission the first click posts nothing, so the count taken here is
            // 0.
            var before = Host.Posts.Count + ";";
            // Grants publish_actions on the active session and then retries the pending "Go NZ"
            // action, which now posts.
            Xamarin.Facebook.Session.ActiveSession.Permissions.Add("publish_actions");
            Host.Invoke(() => facebook.HandlePendingAction("Go NZ"));
            Host.Idle(false);
            return before + string.Join(",", Host.Posts);
        }

        [Fact]
        public void AStatusUpdateWaitsForPublishPermissionThenPostsAndShowsTheResult()
        {
            using (var server = new Server())
            using (var phone = new Mobile(server))
            {
                phone.Do("account 1001 Asha", "location 1 1", "start", "tap btnFacebookLogin");
                // The result is "0;" for the count before permission, followed by the one post
                // made after it.
                Assert.Equal("0;Go NZ", phone.Call(typeof(SignInTests), nameof(PostStatusUpdate)));
                Assert.Contains("dialog \"Successful\" \"SuccessfulGo NZ1001_1\" [Okay]", phone.Screen);
            }
        }
    }
}
