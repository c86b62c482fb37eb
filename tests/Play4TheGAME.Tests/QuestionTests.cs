/*
 * Drives a simulated phone against a local test server to check the two question pages: the
 * favourite-team list and the live-match page. Each test seeds the phone's database directly with
 * the Db helpers, runs scripted steps through phone.Do, and then checks three things: the rendered
 * views, the answers the server received in server.Game.Answers, and the rows written to the
 * phone's database. Questions are inserted locally rather than served. That lets a test set a
 * question's creation time to now or to hours ago, which decides whether its countdown is still
 * running or already at zero.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Play4TheGAME.Tests
{
    /// <summary>Answering the favourite-team and the live-match questions.</summary>
    public class QuestionTests
    {
        /// <summary>
        /// Server data with an empty question list, so any question a test sees is one it put into
        /// the database itself.
        /// </summary>
        static readonly object NoQuestions = new { Questions = new object[0] };

        [Fact]
        public void PickingAFavouriteTeamSendsStoresAndShowsItWithTheNewLikes()
        {
            using (var server = new Server(NoQuestions))
            using (var phone = Mobile.StoredUser(server, 8))
            {
                // Registers user 1001 on the server so the answer below is accepted; the live-page
                // test shows that removing this entry leaves no stored answer.
                server.Game.Users["1001"] = new JObject { ["UserID"] = "1001" };
                // Gives team 8 sixty percent, team 5 forty and every other team zero, so the list
                // order and likes before answering are known: India leads at 60% in row 0.
                Db.Exec(phone.Sdcard, "UPDATE Team SET Percentage = CASE TeamID WHEN 8 THEN 60 WHEN 5 THEN 40 ELSE 0 END");
                // Question 1 has a two-hour timer and is created now, so the countdown already
                // reads 01:59:xx when it is checked.
                Db.Question(phone.Sdcard, 1, 0, 1, "02:00:00", "Who will win the World Cup?", DateTime.Now);
                phone.Do("start", "tab 1");

                Assert.Equal("FavouriteCountry TextView \"Who will win the World Cup?\"", phone.View("FavouriteCountry"));
                // StartsWith is used because seconds pass between storing the question and reading
                // the view; only the hours and minutes are fixed.
                Assert.StartsWith("TimerText TextView \"01:59:", phone.View("TimerText"));
                Assert.Contains("tv_teamName TextView \"India\"", phone.Rows[0]);
                Assert.Contains("tv_teamLike TextView \"60%\"", phone.Rows[0]);
                Assert.Contains("iv_favTeam ImageView image=icn_checkg", phone.Rows[0]);
                Assert.Contains("tv_teamName TextView \"New Zealand\"", phone.Rows[1]);
                Assert.Contains("iv_favTeam ImageView image=icn_favteamw", phone.Rows[1]);

                // Going offline before tapping must show the connection dialog and send nothing to
                // the server.
                phone.Do("online off", "row CountriesList 1");
                Assert.Contains("dialog \"Oops\" \"Please connect to the Internet to answer.\" [Ok]", phone.Screen);
                Assert.Empty(server.Game.Answers);

                // The dialog is closed first; then the same row, New Zealand, is tapped again
                // while online.
                phone.Do("dialog Ok", "online on", "row CountriesList 1");
                var answer = server.Game.Answers.Single();
                // The server record carries the user, question 1, the chosen team 5 as Response,
                // and epoch 1.
                Assert.Equal("1001|1|5|1", string.Join("|", answer["UserID"], answer["QuestionID"], answer["Response"], answer["Epoch"]));
                // The local copy of the answer has MatchID 0 because question 1 belongs to no
                // match.
                Assert.Equal(new[] { "1|5|0|1" }, Db.Rows(phone.Sdcard, "SELECT QuestionID, TeamID, MatchID, Epoch FROM LastResponse WHERE QuestionID = 1"));
                // Answering also sets the user's favourite team to 5 and zeroes question 1's
                // timer, which ends the countdown on screen.
                Assert.Equal(new[] { "5|00:00:00" }, Db.Rows(phone.Sdcard, "SELECT FavouriteTeam, (SELECT Timer FROM QuestionForMe WHERE QuestionID = 1) FROM User"));
                Assert.Equal("TimerText TextView \"00:00:00\"", phone.View("TimerText"));
                // After the answer, New Zealand moves to the top at 100% and India drops to 0%, so
                // the seeded 60/40 split no longer shows.
                Assert.Contains("tv_teamName TextView \"New Zealand\"", phone.Rows[0]);
                Assert.Contains("tv_teamLike TextView \"100%\"", phone.Rows[0]);
                Assert.Contains("iv_favTeam ImageView image=icn_checkg", phone.Rows[0]);
                Assert.Contains("tv_teamLike TextView \"0%\"", phone.Rows[1]);
                Assert.Contains("iv_favTeam ImageView image=icn_favteamw", phone.Rows[1]);
            }
        }

        [Fact]
        public void AnEliminatedTeamShowsTheSecondOverlayAndAnExpiredQuestionTheFirst()
        {
            using (var server = new Server(NoQuestions))
            using (var phone = Mobile.StoredUser(server))
            {
                // Marks team 6 as not gone to the next round, which makes it the eliminated team
                // in this list.
                Db.Exec(phone.Sdcard, "UPDATE Team SET GoneToNextRound = 0 WHERE TeamID = 6");
                // Created three hours ago with a two-hour timer, so the question is already past
                // its end and the timer shows zero.
                Db.Question(phone.Sdcard, 1, 0, 1, "02:00:00", "Who will win the World Cup?", DateTime.Now.AddHours(-3));
                phone.Do("start", "tab 1");
                Assert.Equal("TimerText TextView \"00:00:00\"", phone.View("TimerText"));

                // Row 5 is the eliminated team, and tapping it opens only the second overlay.
                phone.Do("row CountriesList 5");
                Assert.NotNull(phone.View("ImageCoachingOverLay2"));
                Assert.Null(phone.View("ImageCoachingOverLay"));
                // Touching the overlay dismisses it. Row 4 then meets the expired question and
                // opens the first overlay instead; neither tap sends an answer.
                phone.Do("touch ImageCoachingOverLay2", "row CountriesList 4");
                Assert.Null(phone.View("ImageCoachingOverLay2"));
                Assert.NotNull(phone.View("ImageCoachingOverLay"));
                Assert.Empty(server.Game.Answers);
            }
        }

        [Fact]
        public void TheLivePageShowsTheScorecardAndLockingTheSliderSendsStoresAndShowsTheVote()
        {
            using (var server = new Server(NoQuestions))
            using (var phone = new Mobile(server))
            {
                // This phone has no stored user, so the database is created and seeded before
                // sign-in.
                Db.Create(phone.Sdcard);
                // Match 186837 is scheduled an hour ago in UTC, which makes it the live match on
                // page 1 of QuestionsViewPager.
                Db.Schedule(phone.Sdcard, 186837, DateTime.UtcNow.AddHours(-1));
                // Question 2 belongs to that match and has thirty minutes; it is created now, so
                // the view shows 00:29:xx.
                Db.Question(phone.Sdcard, 2, 186837, 1, "00:30:00", "Who will win this match?", DateTime.Now);
                phone.SignIn("1001", "Asha");
                // "alarms" runs the scheduled services once; switching to tab 3 and back to tab 1
                // re-enters the questions tab before moving to the live page.
                phone.Do("alarms", "tab 3", "tab 1", "page QuestionsViewPager 1");

                Assert.Equal("TabHeading TextView \"Live Match ScoreCard\"", phone.View("TabHeading"));
                Assert.Equal("Toss TextView \"SL has won the toss and decided to bowl first.\"", phone.View("Toss"));
                Assert.Equal("Team1NameTextView TextView \"NZ\"", phone.View("Team1NameTextView"));
                Assert.Equal("Team1Flag ImageView image=ic_05", phone.View("Team1Flag"));
                Assert.Equal("Team1Runs TextView \"331\"", phone.View("Team1Runs"));
                Assert.Equal("Team2Wickets TextView \"2\"", phone.View("Team2Wickets"));
                Assert.Equal("Team2Overs TextView \"20.3\"", phone.View("Team2Overs"));
                Assert.Equal("Team1RunRate TextView \"6.62\"", phone.View("Team1RunRate"));
                // The target shown is one more than the first innings' 331 runs.
                Assert.Equal("Team2Target TextView \"Target: 332\"", phone.View("Team2Target"));
                Assert.Equal("Team2RRunRate TextView \"RRR: 7.1\"", phone.View("Team2RRunRate"));
                // With a single live match, no match radio buttons are shown.
                Assert.Null(phone.View("RadioMatches"));
                Assert.Equal("WhoWillWinText TextView \"Who will win this match?\"", phone.View("WhoWillWinText"));
                Assert.StartsWith("TimeQuestionTwoUI TextView \"00:29:", phone.View("TimeQuestionTwoUI"));

                // A slider position of 20 reads as 80% for New Zealand, its complement to 100.
                phone.Do("seek SeekBar 20");
                Assert.Equal("ChancesText TextView \"80% chances New Zealand will win.\"", phone.View("ChancesText"));
                phone.Do("online off", "tap LockMyAnswerSeek");
                Assert.Contains("dialog \"Oops\" \"Please connect to the internet to answer.\" [Ok]", phone.Screen);
                // The user is removed from the server so the online attempt fails. No answer is
                // stored, and question 2's timer stays at 00:30:00, leaving it open for another
                // try.
                var user = server.Game.Users["1001"];
                server.Game.Users.Remove("1001");
                phone.Do("dialog Ok", "online on", "tap LockMyAnswerSeek");
                Assert.Empty(server.Game.Answers);
                Assert.Equal(new[] { "00:30:00" }, Db.Rows(phone.Sdcard, "SELECT Timer FROM QuestionForMe WHERE QuestionID = 2"));

                // With the user restored, the live page is re-entered and the slider set to 20
                // again before locking.
                server.Game.Users["1001"] = user;
                phone.Do("tab 3", "tab 1", "page QuestionsViewPager 1", "seek SeekBar 20", "tap LockMyAnswerSeek");
                var answer = server.Game.Answers.Single();
                // The chances value of 80 is sent along with team 5 as Response and the match id.
                Assert.Equal("2|5|186837|1|80", string.Join("|", answer["QuestionID"], answer["Response"], answer["MatchID"], answer["Epoch"], answer["Chances"]));
                Assert.Equal(new[] { "5|186837|1|80" }, Db.Rows(phone.Sdcard, "SELECT TeamID, MatchID, Epoch, Chances FROM LastResponse WHERE QuestionID = 2"));
                Assert.Equal("AnswerVoteText TextView \"You voted for New Zealand\"", phone.View("AnswerVoteText"));
                Assert.Equal("AnswerChances TextView \"80 %\"", phone.View("AnswerChances"));
                // Locking zeroes the timer and removes the slider from the page.
                Assert.Equal("TimeQuestionTwoUI TextView \"00:00:00\"", phone.View("TimeQuestionTwoUI"));
                Assert.Null(phone.View("SeekBar"));
            }
        }

        [Fact]
        public void TwoLiveMatchesGetRadioButtonsAnExpiredTimerAndAMatchWithoutQuestionSaySo()
        {
            // Two live score cards: match 186837 carries the NZ v SL figures, and match 186838 has
            // team 2 batting after winning the toss.
            var cards = JArray.Parse(@"[
                { MatchID: 186837, TeamID: 5, Innings: '1', Runs: 331, Overs: 50.0, Out: 6, RR: 6.62, TossWinningTeam: 7, DecidedToBat: false },
                { MatchID: 186838, TeamID: 2, Innings: '1', Runs: 150, Overs: 25.0, Out: 3, RR: 6.0, TossWinningTeam: 2, DecidedToBat: true }]");
            // The cards are passed as LiveScoreCards next to an empty question list.
            using (var server = new Server(new { Questions = new object[0], LiveScoreCards = cards }))
            using (var phone = new Mobile(server))
            {
                Db.Create(phone.Sdcard);
                Db.Schedule(phone.Sdcard, 186837, DateTime.UtcNow.AddHours(-1));
                Db.Schedule(phone.Sdcard, 186838, DateTime.UtcNow.AddHours(-1));
                // Only match 186838 has a question; it was created an hour ago with thirty
                // minutes, so it has already expired.
                Db.Question(phone.Sdcard, 2, 186838, 1, "00:30:00", "Who will win this match?", DateTime.Now.AddHours(-1));
                phone.SignIn("1001", "Asha");
                phone.Do("alarms", "tab 3", "tab 1", "page QuestionsViewPager 1");

                // Two live matches give one radio button each. As the toss text and the 150 runs
                // show, the page opens on the second match, 186838.
                Assert.Equal("Match1RadioButton RadioButton \"NZ v SL\"", phone.View("Match1RadioButton"));
                Assert.Equal("Match2RadioButton RadioButton \"AUS v ENG\"", phone.View("Match2RadioButton"));
                Assert.Equal("Toss TextView \"AUS has won the toss and decided to bat first.\"", phone.View("Toss"));
                Assert.Equal("Team1Runs TextView \"150\"", phone.View("Team1Runs"));
                Assert.Null(phone.View("MatchRRRandTargetRelativeLayout"));
                // Locking an expired question shows the expired message and sends nothing.
                phone.Do("tap LockMyAnswerSeek");
                Assert.Equal("AnswerVoteText TextView \"Oops! Your timer has expired. Wait untill we ask you again.\"", phone.View("AnswerVoteText"));
                Assert.Empty(server.Game.Answers);

                // Switching to match 186837 shows its 331-run card, and because that match has no
                // question, the no-question message.
                phone.Do("check Match1RadioButton");
                Assert.Equal("Match1RadioButton RadioButton \"NZ v SL\" checked", phone.View("Match1RadioButton"));
                Assert.Equal("Team1Runs TextView \"331\"", phone.View("Team1Runs"));
                Assert.Equal("AnswerVoteText TextView \"Oops! You have no question yet.\"", phone.View("AnswerVoteText"));
            }
        }

        [Fact]
        public void WithoutALiveMatchThePageShowsTheNextMatchElseNoNextMatch()
        {
            using (var server = new Server(NoQuestions))
            {
                using (var phone = Mobile.StoredUser(server))
                {
                    // Match 186843 starts tomorrow, so no match is live and the page falls back to
                    // showing the next one.
                    var start = DateTime.UtcNow.AddDays(1);
                    Db.Schedule(phone.Sdcard, 186843, start);
                    phone.Do("start", "tab 1", "page QuestionsViewPager 1");
                    Assert.Equal("TabHeading TextView \"Next Match\"", phone.View("TabHeading"));
                    Assert.Equal("Team1NameTextView TextView \"AFG\"", phone.View("Team1NameTextView"));
                    Assert.Equal("Team2NameTextView TextView \"BAN\"", phone.View("Team2NameTextView"));
                    // The expected text rebuilds the start time as stored: truncated to whole
                    // seconds, marked as UTC, then converted to local time and formatted the way
                    // the page shows it.
                    Assert.Equal("ScorecardErrorMessage TextView \"" + DateTime.SpecifyKind(DateTime.Parse(start.ToString("yyyy-MM-dd HH:mm:ss")), DateTimeKind.Utc).ToLocalTime().ToString("hh:mm tt dddd dd MM yyyy") + "\"", phone.View("ScorecardErrorMessage"));
                    // A match that has not begun has no scorecard, no lock button and no chances
                    // text.
                    Assert.Null(phone.View("ScoreCardLayout"));
                    Assert.Null(phone.View("LockedButton"));
                    Assert.Null(phone.View("ChancesText"));
                }
                // A second phone with no match scheduled for the future gets the no-next-match
                // message.
                using (var phone = Mobile.StoredUser(server))
                {
                    phone.Do("start", "tab 1", "page QuestionsViewPager 1");
                    Assert.Equal("ScorecardErrorMessage TextView \"No Next Match\"", phone.View("ScorecardErrorMessage"));
                }
            }
        }
    }
}
