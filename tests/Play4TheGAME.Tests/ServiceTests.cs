/*
 * Checks the background services that run when the phone's alarms fire: the question poll, the
 * live scorecard refresh, the teams' percentages, match results, knock-out pairings and the user
 * score. Each test signs a user in through SignedIn, rewrites the server's data with server.Write,
 * fires the services with phone.Do("alarms"), and then reads the phone's database and screen.
 * Notification id 999 marks question 1 and id 1000 the match questions, and tapping a notification
 * decides which page opens.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Play4TheGAME.Tests
{
    /// <summary>The background services on their alarms, and where their notifications lead.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// The World Cup question belongs to no match, has 23 hours on its timer, and is notified
        /// with id 999.
        /// </summary>
        static readonly object Q1 = new { QuestionID = 1, MatchID = 0, Epoch = 1, Timer = "23:00:00", QuestionText = "Who will win the World Cup?", NotificationText = "Pick your team" };
        /// <summary>
        /// The live-match question for match 186837, with thirty minutes on its timer.
        /// </summary>
        static readonly object Q2 = new { QuestionID = 2, MatchID = 186837, Epoch = 1, Timer = "00:30:00", QuestionText = "Who will win this match?", NotificationText = "NZ v SL is live" };
        /// <summary>
        /// The same question at epoch 7 with a zero timer and empty text; at this epoch the poll
        /// stores the match result and the user's score.
        /// </summary>
        static readonly object Q2Over = new { QuestionID = 2, MatchID = 186837, Epoch = 7, Timer = "00:00:00", QuestionText = "", NotificationText = "NZ won: see your score" };

        /// <summary>
        /// Creates the database, lets the caller seed it through the callback, and only then signs
        /// in, so the seeded rows are already in place when sign-in runs.
        /// </summary>
        static Mobile SignedIn(Server server, Action<string> database = null)
        {
            var phone = new Mobile(server);
            Db.Create(phone.Sdcard);
            database?.Invoke(phone.Sdcard);
            phone.SignIn("1001", "Asha");
            return phone;
        }

        [Fact]
        public void TheQuestionPollStoresQuestionsAndNotifiesAndAtEpoch7StoresTheResultAndScore()
        {
            using (var server = new Server(new { Questions = new object[0] }))
            using (var phone = SignedIn(server))
            {
                // The next poll returns question 1 alone.
                server.Write(new { Questions = new[] { Q1 } });
                phone.Do("alarms");
                Assert.Equal(new[] { "1|Who will win the World Cup?|23:00:00" }, Db.Rows(phone.Sdcard, "SELECT Epoch, QuestionText, Timer FROM QuestionForMe WHERE QuestionID = 1"));
                Assert.Contains("notification 999 \"Play4TheGAME\" \"Pick your team\"", phone.Screen);

                // The poll now also returns question 2 at epoch 7, plus a score entry for user
                // 1001.
                server.Write(new { Questions = new[] { Q1, Q2Over }, Scores = new JObject { ["1001"] = new JObject { ["Score"] = 300, ["Rank"] = 2 } } });
                phone.Do("alarms");
                Assert.Equal(new[] { "7" }, Db.Rows(phone.Sdcard, "SELECT Epoch FROM QuestionForMe WHERE QuestionID = 2"));
                // The epoch-7 question makes the poll fill in team 5 as the match's winner and
                // copy score 300 and rank 2 into User.
                Assert.Equal(new[] { "5" }, Db.Rows(phone.Sdcard, "SELECT WinningTeam FROM Match WHERE MatchID = 186837"));
                Assert.Equal(new[] { "300|2" }, Db.Rows(phone.Sdcard, "SELECT Score, Rank FROM User"));
                Assert.Contains("notification 1000 \"Play4TheGAME\" \"NZ won: see your score\"", phone.Screen);

                // An epoch-7 question for match 186838, whose result entry has no WinningTeam.
                var over = new { QuestionID = 2, MatchID = 186838, Epoch = 7, Timer = "00:00:00", QuestionText = "", NotificationText = "AUS v ENG is over" };
                server.Write(new { Questions = new[] { Q1, Q2Over, over }, MatchResults = new[] { new { MatchID = 186838 } } });
                phone.Do("alarms");
                // The missing winner is stored as empty and the poll does not crash; the
                // notification still uses id 1000.
                Assert.Equal(new[] { "186838|" }, Db.Rows(phone.Sdcard, "SELECT MatchID, WinningTeam FROM Match WHERE MatchID = 186838"));
                Assert.Contains("notification 1000 \"Play4TheGAME\" \"AUS v ENG is over\"", phone.Screen);
                Assert.DoesNotContain("crash", phone.Screen);
            }
        }

        [Fact]
        public void TappingANotificationOpensThePageOfItsQuestionOrHome()
        {
            using (var server = new Server(new { Questions = new object[0] }))
            using (var phone = SignedIn(server))
            {
                server.Write(new { Questions = new[] { Q1 } });
                // Tapping notification 999 opens the main pager on page 1 with the question pager
                // on page 0, and removes the notification.
                phone.Do("alarms", "notification 999");
                Assert.Contains("MainViewPager ViewPager page=1", phone.Screen);
                Assert.Contains("QuestionsViewPager ViewPager page=0", phone.Screen);
                Assert.DoesNotContain("notification 999", phone.Screen);

                server.Write(new { Questions = new[] { Q1, Q2 } });
                // Going to tab 0 first shows that the tap itself moves to tab 1; notification 1000
                // for question 2 opens question page 1.
                phone.Do("tab 0", "alarms", "notification 1000");
                Assert.Contains("MainViewPager ViewPager page=1", phone.Screen);
                Assert.Contains("QuestionsViewPager ViewPager page=1", phone.Screen);

                server.Write(new { Questions = new[] { Q1, Q2, Q2Over } });
                // Once question 2 reaches epoch 7, the same notification opens home on page 0
                // instead.
                phone.Do("alarms", "notification 1000");
                Assert.Contains("MainViewPager ViewPager page=0", phone.Screen);
                Assert.NotNull(phone.View("NextMatchBetween"));
            }
        }

        [Fact]
        public void TheLiveScorecardServiceRefillsTheScorecardsOfTheLivePage()
        {
            using (var server = new Server(new { Questions = new object[0], LiveScoreCards = new object[0] }))
            using (var phone = SignedIn(server, sd => Db.Schedule(sd, 186837, DateTime.UtcNow.AddHours(-1))))
            {
                phone.Do("tab 1", "page QuestionsViewPager 1");
                Assert.Null(phone.View("ScoreCardLayout"));

                server.Write(new { Questions = new object[0] });
                // After alarms and a wait, the page that is already open shows a card with 331
                // runs, and re-entering the page keeps it.
                phone.Do("alarms", "wait 16");
                Assert.Equal("Team1Runs TextView \"331\"", phone.View("Team1Runs"));
                phone.Do("tab 3", "tab 1", "page QuestionsViewPager 1");
                Assert.Equal("Team1Runs TextView \"331\"", phone.View("Team1Runs"));

                // A single card with 345 runs for team 5; after the refresh, the second team's
                // runs show empty.
                server.Write(new { Questions = new object[0], LiveScoreCards = new[] { new { MatchID = 186837, TeamID = 5, Innings = "1", Runs = 345, Overs = 50.0, Out = 7, RR = 6.9, TossWinningTeam = 7, DecidedToBat = false } } });
                phone.Do("alarms", "tab 3", "tab 1", "page QuestionsViewPager 1");
                Assert.Equal("Team1Runs TextView \"345\"", phone.View("Team1Runs"));
                Assert.Equal("Team2Runs TextView \"\"", phone.View("Team2Runs"));
            }
        }

        [Fact]
        public void TheTeamsPercentagesServiceUpdatesTheLikes()
        {
            using (var server = new Server(new { Questions = new object[0] }))
            using (var phone = SignedIn(server))
            {
                // Two other users picked teams 5 and 8 for question 1, so one vote out of two
                // gives each team 50%.
                server.Game.Answers.Add(new JObject { ["UserID"] = "2001", ["QuestionID"] = 1, ["Response"] = 5 });
                server.Game.Answers.Add(new JObject { ["UserID"] = "2002", ["QuestionID"] = 1, ["Response"] = 8 });
                phone.Do("alarms", "tab 1");
                Assert.Equal(new[] { "5|50", "8|50" }, Db.Rows(phone.Sdcard, "SELECT TeamID, Percentage FROM Team WHERE Percentage > 0 ORDER BY TeamID"));
                // Leaving and returning to tab 1 re-renders the list: the two 50% teams come
                // first, New Zealand before India, then the rest at 0%.
                phone.Do("tab 3", "tab 1");
                var rows = phone.Rows;
                Assert.Contains("tv_teamName TextView \"New Zealand\"", rows[0]);
                Assert.Contains("tv_teamLike TextView \"50%\"", rows[0]);
                Assert.Contains("tv_teamName TextView \"India\"", rows[1]);
                Assert.Contains("tv_teamLike TextView \"50%\"", rows[1]);
                Assert.Contains("tv_teamLike TextView \"0%\"", rows[2]);
            }
        }

        [Fact]
        public void TheMatchResultServiceStoresResultsOfStartedMatchesAfterTheLastKnownResult()
        {
            var results = JArray.Parse("[{ MatchID: 186838, Team1: 2, Team2: 4, WinningTeam: 2 }, { MatchID: 186839, Team1: 11, Team2: 14, WinningTeam: 14 }]");
            using (var server = new Server(new { Questions = new object[0], MatchResults = new object[0] }))
            using (var phone = SignedIn(server, sd =>
            {
                // Match 186837 already has a result, and 186840 gets a start time tomorrow.
                Db.Exec(sd, "UPDATE Match SET WinningTeam = 5 WHERE MatchID = 186837");
                Db.Schedule(sd, 186840, DateTime.UtcNow.AddDays(1));
            }))
            {
                server.Write(new { Questions = new object[0], MatchResults = results });
                phone.Do("alarms");
                // Match 186837 keeps its seeded winner 5, the two served results are stored, and
                // 186840 and 186841 stay at -1.
                Assert.Equal(new[] { "186837|5", "186838|2", "186839|14", "186840|-1", "186841|-1" },
                    Db.Rows(phone.Sdcard, "SELECT MatchID, WinningTeam FROM Match WHERE MatchID <= 186841"));
                phone.Do("back", "start", "tab 3");
                var rows = phone.Rows;
                // Match 186838 was won by its Team1 (2), so only the first team's status image
                // shows; 186839 was won by its Team2 (14), so only the second's does.
                Assert.Contains("imageTeam1Status", rows[1]);
                Assert.DoesNotContain("imageTeam2Status", rows[1]);
                Assert.Contains("imageTeam2Status", rows[2]);
                Assert.DoesNotContain("imageTeam1Status", rows[2]);
            }
        }

        [Fact]
        public void TheKnockOutServiceFillsUndecidedMatchesAndMarksTeamsMovedOnOrOut()
        {
            var pairings = JArray.Parse("[{ MatchID: 186879, Team1: 11, Team2: 7 }, { MatchID: 186880, Team1: 8, Team2: 3 }]");
            using (var server = new Server(new { Questions = new object[0], Matches = new object[0] }))
            using (var phone = SignedIn(server, sd => Db.Exec(sd, "UPDATE Match SET WinningTeam = 10 WHERE MatchID = 186878")))
            {
                // The first reply leaves both matches without teams. They are stored as empty, the
                // poll does not crash, and 14 teams still count as gone to the next round.
                server.Write(new { Questions = new object[0], Matches = JArray.Parse("[{ MatchID: 186879, Team1: 11, Team2: null }, { MatchID: 186880, Team1: null, Team2: null }]") });
                phone.Do("alarms");
                Assert.Equal(new[] { "186879||", "186880||" }, Db.Rows(phone.Sdcard, "SELECT MatchID, Team1, Team2 FROM Match WHERE MatchID IN (186879, 186880)"));
                Assert.Equal(new[] { "14" }, Db.Rows(phone.Sdcard, "SELECT COUNT(*) FROM Team WHERE GoneToNextRound = 1"));
                Assert.DoesNotContain("crash", phone.Screen);

                // Once the pairings arrive, only the four paired teams 3, 7, 8 and 11 remain
                // marked, while match 186881 stays empty.
                server.Write(new { Questions = new object[0], Matches = pairings });
                phone.Do("alarms");
                Assert.Equal(new[] { "186879|11|7", "186880|8|3", "186881||" }, Db.Rows(phone.Sdcard, "SELECT MatchID, Team1, Team2 FROM Match WHERE MatchID IN (186879, 186880, 186881)"));
                Assert.Equal(new[] { "3", "7", "8", "11" }, Db.Rows(phone.Sdcard, "SELECT TeamID FROM Team WHERE GoneToNextRound = 1 ORDER BY TeamID"));
                phone.Do("back", "start", "tab 3");
                var rows = phone.Rows;
                // Row 42 shows match 186879 as SA against SL, teams 11 and 7; row 44, still
                // without teams, shows TBD.
                Assert.Contains("Team1Name TextView \"SA\"", rows[42]);
                Assert.Contains("Team2Name TextView \"SL\"", rows[42]);
                Assert.Contains("Team1Name TextView \"TBD\"", rows[44]);
            }
        }

        [Fact]
        public void TheUserScoreServiceUpdatesScoreRankAndFavouriteTeam()
        {
            using (var server = new Server(new { Questions = new object[0] }))
            using (var phone = SignedIn(server))
            {
                // Score 300 and rank 2 for user 1001, plus that user's answer to question 1
                // picking team 8.
                server.Write(new { Questions = new object[0], Scores = new JObject { ["1001"] = new JObject { ["Score"] = 300, ["Rank"] = 2 } } });
                server.Game.Answers.Add(new JObject { ["UserID"] = "1001", ["QuestionID"] = 1, ["Response"] = 8 });
                phone.Do("alarms", "tab 1", "tab 0");
                // The favourite team 8 comes from the server's answer list, and the home tab shows
                // its flag ic_08.
                Assert.Equal(new[] { "300|2|8" }, Db.Rows(phone.Sdcard, "SELECT Score, Rank, FavouriteTeam FROM User"));
                Assert.Equal("Score TextView \"300\"", phone.View("Score"));
                Assert.Equal("Rank TextView \"2\"", phone.View("Rank"));
                Assert.Equal("UserFavouriteTeamFlag ImageView image=ic_08", phone.View("UserFavouriteTeamFlag"));
            }
        }
    }
}
