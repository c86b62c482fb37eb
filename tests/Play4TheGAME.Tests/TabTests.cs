/*
 * Exercises the main tab screen for a user already stored on the phone, with a fresh server and
 * phone in each test. Each test first shapes the local database through Db.Exec and Db.Schedule.
 * It then sends text commands through phone.Do and inspects phone.Screen, phone.View and
 * phone.Rows, which render views as name, type and properties. Together the tests cover tab and
 * swipe navigation with back handling, the Home page, the fixture list and the map.
 */
using System;
using System.Linq;
using Xunit;

namespace Play4TheGAME.Tests
{
    /// <summary>The tabs, Home, Fixtures and Map, for a stored user.</summary>
    public class TabTests
    {
        [Fact]
        public void TabsAndSwipesChangePageAndBackReturnsHomeThenLeaves()
        {
            using (var server = new Server())
            using (var phone = Mobile.StoredUser(server))
            {
                phone.Do("start");
                // The selected tab is shown in brackets, so Home is the current tab after start.
                Assert.Contains("tabs [Home] question location calendar", phone.Screen);
                phone.Do("tab 1");
                Assert.Contains("MainViewPager ViewPager page=1", phone.Screen);
                Assert.Contains("QuestionsViewPager", phone.Screen);
                // Swiping the pager to page 3 must also move the tab selection to the calendar
                // tab, keeping pager and tabs in step.
                phone.Do("page MainViewPager 3");
                Assert.Contains("tabs Home question location [calendar]", phone.Screen);
                Assert.Contains("FixtureList ListView", phone.Screen);
                // Back from another page returns to Home first, and only back on Home closes the
                // activity.
                phone.Do("back");
                Assert.Contains("tabs [Home] question location calendar", phone.Screen);
                Assert.Contains("NextMatchBetween", phone.Screen);
                phone.Do("back");
                Assert.StartsWith("activity (none)", phone.Screen);
            }
        }

        [Fact]
        public void HomeShowsTheFavouriteTeamsNextMatchATickingCountdownScoreRankOverlaysShareAndLink()
        {
            using (var server = new Server())
            using (var phone = Mobile.StoredUser(server, 5))
            {
                Db.Exec(phone.Sdcard, "UPDATE User SET Score = 42, Rank = 3");
                // The extra five minutes keep the remaining time above two whole days while the
                // test runs, so Days reads 2.
                Db.Schedule(phone.Sdcard, 186842, DateTime.UtcNow.AddDays(2).AddMinutes(5));
                // The phone starts offline, so the first share attempt below meets the
                // no-connection dialog.
                phone.Do("online off", "start");

                Assert.Equal("UserFavouriteTeamFlag ImageView image=ic_05", phone.View("UserFavouriteTeamFlag"));
                Assert.Equal("NextMatchBetween TextView \"NZ V SCO\"", phone.View("NextMatchBetween"));
                Assert.Equal("NextMatchVenue TextView \"Dunedin\"", phone.View("NextMatchVenue"));
                Assert.Equal("Days TextView \"2\"", phone.View("Days"));
                Assert.Equal("Score TextView \"42\"", phone.View("Score"));
                Assert.Equal("Rank TextView \"3\"", phone.View("Rank"));
                var seconds = phone.View("Seconds");
                // Waiting over two seconds means at least one countdown tick has passed, so the
                // seconds text must differ.
                phone.Do("wait 2.2");
                Assert.NotEqual(seconds, phone.View("Seconds"));

                phone.Do("tap RankRelativeLayout");
                Assert.Contains("This is you current ranking.", phone.View("OverlayInstructionsText"));
                phone.Do("touch ImageContainerOverlay");
                // Touching the overlay removes it, so phone.View finds no such view and returns
                // null.
                Assert.Null(phone.View("ImageContainerOverlay"));

                phone.Do("tap overlayShareView");
                Assert.Contains("dialog \"Oops\" \"Please connect to the Internet to share on Facebook.\" [Ok]", phone.Screen);
                // After the dialog is dismissed and the phone is back online, sharing posts a
                // message built from the score 42 and rank 3 set above. It then logs success and
                // opens the link in the browser.
                phone.Do("dialog Ok", "online on", "tap overlayShareView", "tap Padding2");
                Assert.Contains("share My score is 42 and my world ranking is 3. Can you predict tomorrow's match better than me? http://predictions.example/", phone.Screen);
                Assert.Contains("Facebook share success", phone.Do("log"));
                Assert.Contains("browser http://predictions.example/", phone.Screen);
                Assert.DoesNotContain("dialog", phone.Screen);
            }
        }

        [Fact]
        public void WithoutAFavouriteTeamMatchHomeShowsTheNextMatchElseTBD()
        {
            using (var server = new Server())
            {
                using (var phone = Mobile.StoredUser(server, 6))
                {
                    // Scheduling match 186843 a day ahead makes it the next match, and Home shows
                    // its teams and venue.
                    Db.Schedule(phone.Sdcard, 186843, DateTime.UtcNow.AddDays(1));
                    phone.Do("start");
                    Assert.Equal("NextMatchBetween TextView \"AFG V BAN\"", phone.View("NextMatchBetween"));
                    Assert.Equal("NextMatchVenue TextView \"Canberra\"", phone.View("NextMatchVenue"));
                }
                using (var phone = Mobile.StoredUser(server, 6))
                {
                    // Match 186885 is seeded with no teams, as the first StartTests test checks,
                    // so both sides show as TBD.
                    Db.Schedule(phone.Sdcard, 186885, DateTime.UtcNow.AddDays(1));
                    phone.Do("start");
                    Assert.Equal("NextMatchBetween TextView \"TBD V TBD\"", phone.View("NextMatchBetween"));
                }
                // A knock-out match with one team known, as the favourite team's match and as the next match.
                foreach (var favourite in new[] { 5, 6 })
                    using (var phone = Mobile.StoredUser(server, favourite))
                    {
                        Db.Schedule(phone.Sdcard, 186879, DateTime.UtcNow.AddDays(1));
                        // Only Team1 is set, to team 5, so the missing side shows as TBD.
                        Db.Exec(phone.Sdcard, "UPDATE Match SET Team1 = 5 WHERE MatchID = 186879");
                        phone.Do("start");
                        Assert.Equal("NextMatchBetween TextView \"NZ V TBD\"", phone.View("NextMatchBetween"));
                    }
            }
        }

        [Fact]
        public void FixturesListEveryMatchWithFlagsWinnersAndLiveMarkerAndScrollToTheLiveMatch()
        {
            using (var server = new Server())
            using (var phone = Mobile.StoredUser(server))
            {
                Db.Exec(phone.Sdcard, "UPDATE Match SET WinningTeam = 7 WHERE MatchID = 186837");
                // A kick-off one hour ago makes 186845 the live match, which the list marks and
                // scrolls to.
                Db.Schedule(phone.Sdcard, 186845, DateTime.UtcNow.AddHours(-1));
                phone.Do("start", "tab 3");
                var rows = phone.Rows;
                // There is one row per seeded match, matching the 49 rows in the seeded Match
                // table.
                Assert.Equal(49, rows.Count);
                // selection=8 is the index of the live row checked below, where imageLive appears.
                Assert.Contains("FixtureList ListView selection=8", phone.Screen);

                Assert.Contains("NoText TextView \"Match 1\"", rows[0]);
                Assert.Contains("image ImageView image=ic_05", rows[0]);
                Assert.Contains("Team1Name TextView \"NZ\"", rows[0]);
                Assert.Contains("Team2Name TextView \"SL\"", rows[0]);
                // The expected time is converted to the test machine's local zone, so the list
                // must show kick-off in local time, not UTC.
                Assert.Contains("Venue TextView \"" + new DateTime(2015, 2, 13, 22, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("dd-MM-yyyy hh:mm tt") + "\"", rows[0]);
                Assert.DoesNotContain("imageTeam1Status", rows[0]);
                // Status images appear only for some teams: row 0 has one for its second team
                // only, and row 1 has none for its second team.
                Assert.Contains("imageTeam2Status ImageView", rows[0]);
                Assert.DoesNotContain("imageTeam2Status", rows[1]);
                Assert.DoesNotContain("imageLive", rows[7]);
                Assert.Contains("imageLive ImageView image=live", rows[8]);

                // The last row, index 48, is the final, with no teams known yet and the torch
                // image.
                Assert.Contains("NoText TextView \"Final\"", rows[48]);
                Assert.Contains("Team1Name TextView \"TBD\"", rows[48]);
                Assert.Contains("image ImageView image=Play4TheGame_Torch", rows[48]);
            }
        }

        [Fact]
        public void MapShowsTheGroundAndItsButtonOpensTheAppsPage()
        {
            using (var server = new Server())
            using (var phone = Mobile.StoredUser(server))
            {
                phone.Do("start", "tab 2");
                // Tab 2 is the map page, which shows the ground image.
                Assert.Equal("GroundFullview ImageView image=grade_3_ground", phone.View("GroundFullview"));
                phone.Do("tap TownHall");
                // The TownHall button opens the same link that appears in the Home share message.
                Assert.Contains("browser http://predictions.example/", phone.Screen);
            }
        }
    }
}
