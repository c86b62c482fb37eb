/*
 * Drives the home tab: the favourite team's flag, the next relevant match, a countdown to its
 * start, the user's score and rank, a dismissible help overlay, and two tap targets that share to
 * Facebook or open the app's web page. The constructor starts a one-second System.Timers.Timer
 * straight away. LoadHomeLayout must then bind the views and call Reload, which picks the match
 * and stores the time left in _Difference. On each tick, UpdateTimer takes one second off
 * _Difference and posts the new figures to the UI thread. It does nothing until the four countdown
 * views exist.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using System.Timers;

using Xamarin.Facebook.Widget;
using Task = System.Threading.Tasks.Task;

using BLL_Play4TheGAME;

namespace Play4TheGAME
{
    public class HomeScreenTabViewLayoutClass
    {
        TextView _Days;
        TextView _Hours;
        TextView _Minutes;
        TextView _Seconds;
        ImageView _UserFavouriteTeamFlag;
        TextView _FtHeading;
        TextView _NextMatchBetween;
        TextView _NextMatchTime;
        TextView _NextMatchVenue;
        TextView _Rank;
        TextView _Score;
        int _DeviceWidth;
        int _DeviceHeight;
        RelativeLayout _ScoreRelativeLayout;
        RelativeLayout _RankRelativeLayout;

        Activity _Context;
        System.Timers.Timer _HomeScreenTimer;
        User _User;
        /// <summary>
        /// Time left until the chosen match starts. Reload sets it and UpdateTimer takes one second
        /// off it per tick; a tick clamps it to zero once it runs out.
        /// </summary>
        TimeSpan _Difference;
        Xamarin.Facebook.UiLifecycleHelper _UIHelper;

        public HomeScreenTabViewLayoutClass(Activity context,Xamarin.Facebook.UiLifecycleHelper uiHelper)
        {
            _Context = context;

            _DeviceWidth = _Context.Resources.DisplayMetrics.WidthPixels;
            _DeviceHeight = _Context.Resources.DisplayMetrics.HeightPixels;
            _UIHelper=uiHelper;

            _Difference = TimeSpan.Zero;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread, which
            // is why UpdateTimer posts every label change through RunOnUiThread. Setting Enabled
            // starts it here, before any views are bound.
            _HomeScreenTimer = new System.Timers.Timer();
            _HomeScreenTimer.Interval = 1000; //1 second
            _HomeScreenTimer.Elapsed += UpdateTimer;
            _HomeScreenTimer.Enabled = true;

        }

        ~HomeScreenTabViewLayoutClass()
        {
            _Context = null;
        }

        /// <summary>
        /// Stops the countdown for good; the tab activity calls it when it is destroyed.
        /// </summary>
        public void StopTimer()
        {
            _HomeScreenTimer.Stop();
        }

        /// <summary>
        /// Must run on the inflated home tab view before Reload, since Reload and the click
        /// handlers below use the views found here.
        /// </summary>
        public void LoadHomeLayout(View itemView)
        {
            _UserFavouriteTeamFlag = itemView.FindViewById<ImageView>(Resource.Id.UserFavouriteTeamFlag);
            _FtHeading = itemView.FindViewById<TextView>(Resource.Id.FtHeading);
            _NextMatchBetween = itemView.FindViewById<TextView>(Resource.Id.NextMatchBetween);
            _NextMatchTime = itemView.FindViewById<TextView>(Resource.Id.NextMatchTime);
            _NextMatchVenue = itemView.FindViewById<TextView>(Resource.Id.NextMatchVenue);
            _Days = itemView.FindViewById<TextView>(Resource.Id.Days);
            _Hours = itemView.FindViewById<TextView>(Resource.Id.Hours);
            _Minutes = itemView.FindViewById<TextView>(Resource.Id.Minutes);
            _Seconds = itemView.FindViewById<TextView>(Resource.Id.Seconds);

            _ScoreRelativeLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.ScoreRelativeLayout);
            _RankRelativeLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.RankRelativeLayout);
            _Rank = itemView.FindViewById<TextView>(Resource.Id.Rank);
            _Score = itemView.FindViewById<TextView>(Resource.Id.Score);

            View overlayShareView = itemView.FindViewById<View>(Resource.Id.overlayShareView);
            View padding2 = itemView.FindViewById<View>(Resource.Id.Padding2);
            // Measure(0, 0) passes an unspecified measure spec, so padding2 reports the height it
            // wants at half the screen width. The share overlay is then given that same width and
            // height. On a 1080-pixel-wide screen both are 540 pixels wide.
            padding2.LayoutParameters.Width = _DeviceWidth / 2;
            padding2.Measure(0, 0);
            overlayShareView.LayoutParameters.Width = _DeviceWidth / 2;
            overlayShareView.LayoutParameters.Height = padding2.MeasuredHeight;

            //Coaching overlay
            ViewGroup imageCoachingOverlay = itemView.FindViewById<ViewGroup>(Resource.Id.ImageContainerOverlay);
            var instructionsText = itemView.FindViewById<TextView>(Resource.Id.OverlayInstructionsText);
            instructionsText.Typeface = Typeface.CreateFromAsset(_Context.Assets, "OpenSans_Regular.ttf");

            // Runs before the handlers are attached. The share text built later reads score and
            // rank from User at tap time, not from these labels.
            Reload();

            // The rank and score taps share one overlay, and each swaps in its own instruction
            // text before showing it.
            _RankRelativeLayout.Click += (object sender, EventArgs e) => {
                instructionsText.Text = "This is you current ranking. It will go high if you answer more questions.";
                imageCoachingOverlay.Visibility = ViewStates.Visible;
            };

            // Any touch on the overlay dismisses it. Marking the event handled keeps the touch
            // from reaching the views beneath.
            imageCoachingOverlay.Touch += (sender, e) =>
            {
                e.Handled = true;
                imageCoachingOverlay.Visibility = ViewStates.Gone;
            };

            _ScoreRelativeLayout.Click += (object sender, EventArgs e) => {
                instructionsText.Text = "This is you current score. It will get better if your predictions come true.";
                imageCoachingOverlay.Visibility = ViewStates.Visible;
            };

            overlayShareView.Click += (sender, e) =>
            {
                try{
                    if (InternetConnectionCheck.InternetIsAvailable(_Context))
                    {

                        // The description is built from User's current score and rank, and the
                        // link is the appfqdn string resource. The presented call is handed
                        // through TrackPendingDialogCall to the lifecycle helper passed into the
                        // constructor.
                        var shareDialog = new FacebookDialog.ShareDialogBuilder(_Context)
                        .SetDescription("My score is " + BLL_Play4TheGAME.User.GetMyInstance().Score + " and my world ranking is " + BLL_Play4TheGAME.User.GetMyInstance().Rank + ". Can you predict tomorrow's match better than me?")
                        .SetLink(_Context.Resources.GetString(Resource.String.appfqdn))
                        .Build();

                        _UIHelper.TrackPendingDialogCall
                                    (
                                        shareDialog.Present()
                                    );
                    }
                    else //No Internet.Do not Share. Notify with an error message
                    {
                        AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(_Context);
                        alertDialogBuilder.SetTitle("Oops")
                            .SetMessage("Please connect to the Internet to share on Facebook.")
                            .SetCancelable(true)
                            .SetNeutralButton("Ok", delegate
                            {
                                alertDialogBuilder.Dispose();
                            });
                        alertDialogBuilder.Create().Show();
                    }
                }
                catch(Exception)
                {
                    // Any exception while building or presenting the share dialog ends here, with
                    // a generic alert.
                    AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(_Context);
                    alertDialogBuilder.SetTitle("Oops")
                        .SetMessage("Unable to share on Facebook.")
                        .SetCancelable(true)
                        .SetNeutralButton("Ok", delegate
                        {
                            alertDialogBuilder.Dispose();
                        });
                    alertDialogBuilder.Create().Show();
                }
            };

            // Opens the appfqdn address with ACTION_VIEW, so the system picks an app that can show
            // it.
            padding2.Click += (sender, e) =>
            {
                var appPage = Android.Net.Uri.Parse(_Context.Resources.GetString(Resource.String.appfqdn));
                var intent = new Intent(Intent.ActionView, appPage);
                _Context.StartActivity(intent);
            };
           
	    }

        /// <summary>
        /// Chooses the match to count down to. This is the favourite team's next match when a
        /// favourite is set and NextMatch finds one, and otherwise the next match overall. It then
        /// recomputes _Difference and the four countdown labels and refreshes score and rank.
        /// </summary>
        public void Reload()
        {
            _User = User.GetMyInstance();

            Match match = null;
            if (_User.FavTeam != null && _User.FavTeam.ID != 0)
            {
                _FtHeading.Text = "My Favourite Team";
                _FtHeading.Visibility = ViewStates.Visible;
                _UserFavouriteTeamFlag.Visibility = ViewStates.Visible;
                _UserFavouriteTeamFlag.SetImageResource(_Context.Resources.GetIdentifier(_User.FavTeam.Flag, "drawable", _Context.PackageName));
                // A value above 0 from NextMatch(teamId) is looked up as a match ID. A value of 0
                // or less falls back to the overall next match, while the favourite's flag stays
                // shown.
                if (Matches.GetMyInstance().NextMatch(_User.FavTeam.ID) > 0)
                {
                    match = Matches.GetMyInstance().All.Where(a => a.ID == Matches.GetMyInstance().NextMatch(_User.FavTeam.ID)).FirstOrDefault();
                    // A team not decided yet (ID 0) shows as "TBD".
                    _NextMatchBetween.Text = (Teams.GetMyInstance().All.Where(a => a.ID == match.TeamID1).FirstOrDefault()?.ShortName ?? "TBD") + " V " + (Teams.GetMyInstance().All.Where(a => a.ID == match.TeamID2).FirstOrDefault()?.ShortName ?? "TBD");
                    _NextMatchTime.Text = match.Start.ToLocalTime().ToString("hh:mm tt dddd dd MM yyyy");
                    _NextMatchVenue.Text =match.Venue;
                }
                else //No favourite team matches present then select next upcoming match
                {
                    match = Matches.GetMyInstance().All.Where(a=>a.ID==Matches.GetMyInstance().NextMatch()).FirstOrDefault();
                    _UserHasNoFavouriteTeam(match);
                }
            }
            else
            {
                // Without a favourite team, the heading and flag are hidden. Next-match text is
                // written only when both teams of the next match are decided; otherwise those
                // three labels keep what they last showed.
                _FtHeading.Visibility = ViewStates.Gone;
                match = Matches.GetMyInstance().All.Where(a => a.ID == Matches.GetMyInstance().NextMatch()).FirstOrDefault();
                if (match != null && match.TeamID1 != 0 && match.TeamID2 != 0)
                    _UserHasNoFavouriteTeam(match);
                _UserFavouriteTeamFlag.Visibility = ViewStates.Gone;
            }

            var CurrentTime = System.DateTime.Now;

            if (match != null)
            {
                // Both sides are local time. For a match 1 day, 2 hours, 3 minutes and 4 seconds
                // away, the labels read 1, 2, 3 and 4, without zero padding. For a match that
                // started 90 seconds ago, the span is negative and the labels read 0, 0, -1 and
                // -30 until the next tick clamps them to 00.
                var difference = match.Start.ToLocalTime() - CurrentTime;
                _Difference = difference;
                _Days.Text = difference.Days.ToString();
                _Hours.Text = difference.Hours.ToString();
                _Minutes.Text = difference.Minutes.ToString();
                _Seconds.Text = difference.Seconds.ToString();
            }
            else
            {
                _Days.Text = "00";
                _Hours.Text = "00";
                _Minutes.Text = "00";
                _Seconds.Text = "00";
            }

            _Score.Text = _User.Score.ToString();
            _Rank.Text = _User.Rank.ToString();
        }

        /// <summary>
        /// Called from both branches of Reload: with the fallback match when the favourite team has
        /// no upcoming match, and with the next match when no favourite is set.
        /// </summary>
        private void _UserHasNoFavouriteTeam(Match match)
        {
            // When TeamID1 is 0 or the match is null, placeholder text is shown; a second team not
            // decided yet shows as "TBD".
            if (match != null && match.TeamID1 != 0)
            {
                // First() throws if TeamID1 is not in Teams, unlike the null-tolerant lookup used
                // for TeamID2.
                _NextMatchBetween.Text = Teams.GetMyInstance().All.Where(a => a.ID == match.TeamID1).First().ShortName + " V " + (Teams.GetMyInstance().All.Where(a => a.ID == match.TeamID2).FirstOrDefault()?.ShortName ?? "TBD");
                _NextMatchTime.Text = match.Start.ToLocalTime().ToString("hh:mm tt dddd dd MM yyyy");
                _NextMatchVenue.Text = match.Venue;
            }
            else
            {
                _NextMatchBetween.Text = "TBD V TBD";
                _NextMatchTime.Text = "Coming Soon";
                _NextMatchVenue.Text = "Exciting venue";
            }
        }

        /// <summary>
        /// Counts by ticks rather than re-reading the clock, so the shown time re-syncs with
        /// DateTime.Now only when Reload runs. Once the span reaches zero or less, it is set to
        /// zero and the labels show 00. Later ticks keep showing 00 until Reload sets a new span.
        /// </summary>
        protected void UpdateTimer(Object sender, ElapsedEventArgs e)
        {
            // Ticks that arrive before LoadHomeLayout has bound the views do nothing and leave
            // _Difference untouched.
            if (_Days != null && _Hours != null && _Minutes != null && _Seconds != null)
            {
                TimeSpan newTimeSpan = new TimeSpan(0, 0, 1);
                _Difference = _Difference.Subtract(newTimeSpan);
                if (_Difference <= TimeSpan.Zero)
                {
                    _Context.RunOnUiThread(() =>
                    {
                        _Days.Text = "00";
                        _Hours.Text = "00";
                        _Minutes.Text = "00";
                        _Seconds.Text = "00";
                    });
                    _Difference = TimeSpan.Zero;
                }
                else
                {
                    _Context.RunOnUiThread(() =>
                    {
                        _Days.Text = _Difference.Days.ToString();
                        _Hours.Text = _Difference.Hours.ToString();
                        _Minutes.Text = _Difference.Minutes.ToString();
                        _Seconds.Text = _Difference.Seconds.ToString();
                    });
                }
            }
        }
    }
}
