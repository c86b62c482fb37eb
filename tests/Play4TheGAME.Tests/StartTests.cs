/*
 * Drives a simulated phone against a test server through first launch. The first test checks that
 * starting creates and seeds the local database and lands on the Facebook sign-in screen. The
 * second signs in with a new account and taps through the tutorial tips until the tab screen
 * opens.
 */
using System.IO;
using Xunit;

namespace Play4TheGAME.Tests
{
    /// <summary>First start and the tutorial.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartCreatesTheSeededDatabaseThenOpensSignIn()
        {
            using (var server = new Server())
            using (var phone = new Mobile(server))
            {
                // Confirms that the database is created by the start command, not by constructing
                // the phone.
                Assert.False(File.Exists(Db.File(phone.Sdcard)));
                phone.Do("start");
                // The four subqueries give the row counts of Team, Match, QuestionForMe and
                // LastResponse, joined by pipes into a single result row.
                Assert.Equal(new[] { "14|49|2|1" }, Db.Rows(phone.Sdcard,
                    "SELECT (SELECT COUNT(*) FROM Team), (SELECT COUNT(*) FROM Match), (SELECT COUNT(*) FROM QuestionForMe), (SELECT COUNT(*) FROM LastResponse)"));
                // Nulls come back as empty fields between the pipes, so 186885, which has no teams
                // yet, reads 186885|||-1.
                Assert.Equal(new[] { "186878|9|10|-1", "186885|||-1" }, Db.Rows(phone.Sdcard,
                    "SELECT MatchID, Team1, Team2, WinningTeam FROM Match WHERE MatchID IN (186878, 186885)"));
                Assert.StartsWith("activity FacebookActivity", phone.Screen);
                Assert.Contains("btnFacebookLogin LoginButton", phone.Screen);
            }
        }

        [Fact]
        public void EachTapShowsTheNextTipAndTheLastOpensTheTabs()
        {
            using (var server = new Server())
            using (var phone = new Mobile(server))
            {
                phone.Do("account 1001 Asha", "start", "tap btnFacebookLogin");
                Assert.StartsWith("activity TutorialActivity", phone.Screen);
                Assert.Contains("A game where you get to test", phone.View("txtInstructions"));
                phone.Do("tap layoutMain");
                Assert.Contains("It’s simple.", phone.View("txtInstructions"));
                // One tap moved from the first tip to the second, six more reach the last tip, and
                // one further tap leaves the tutorial.
                for (int i = 0; i < 6; i++) phone.Do("tap layoutMain");
                Assert.Contains("Oh one last thing", phone.View("txtInstructions"));
                phone.Do("tap layoutMain");
                Assert.StartsWith("activity TabActivity", phone.Screen);
            }
        }
    }
}
