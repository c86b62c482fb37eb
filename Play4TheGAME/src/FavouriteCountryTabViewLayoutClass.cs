/*
 * Runs the favourite-team question page. LoadLayout finds the views, shows the question text,
 * starts a countdown that ticks once a second from the question's stored timer and timestamp, and
 * fills the country list. The remaining time lives in _Difference: TimerCalculation seeds it,
 * UpdateQuestionOneTimer lowers it from a timer thread, and MakeItFavouriteEvent reads it to
 * decide whether an answer is still allowed. Tapping a team sends the answer to the web service,
 * saves it locally, zeroes the countdown, refreshes team percentages and rebuilds the list.
 * LoadLayout must run first, since it assigns every view field.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;
using System.Timers;
using System.Collections.Generic;
using System.Linq;

namespace Play4TheGAME
{
    /// <summary>
    /// Holds the views and countdown state for one inflated page; the Activity is used for
    /// resources, UI-thread posting, dialogs and the web-service helpers.
    /// </summary>
    public class FavouriteCountryTabViewLayoutClass
    {
        #region Variables

        private Activity _Context;
        private ListView _CountryList;
        private TextView _TimerUI;
        private ImageView _TimerIcon;
        /// <summary>
        /// Time left until the answer deadline; zero or less means answering is closed. Written on
        /// the timer thread and read on the UI thread.
        /// </summary>
        private TimeSpan _Difference;
        /// <summary>
        /// Shown when a tap arrives after the deadline; a touch on it hides it again.
        /// </summary>
        private ViewGroup _ImageCoachingOverlay;
        /// <summary>
        /// Shown when the tapped team has not gone to the next round; a touch on it hides it again.
        /// </summary>
        private ViewGroup _ImageCoachingOverlay2;
        private TextView _InstructionsText;
        /// <summary>
        /// Created only when a non-negative remaining time is computed and stays null otherwise,
        /// hence the null checks before Stop.
        /// </summary>
        private System.Timers.Timer _QuestionOneTimer;

        #endregion

        #region Constructor

        public FavouriteCountryTabViewLayoutClass(Activity context)
        {
            _Context = context;
            _Difference = TimeSpan.Zero;
        }

        ~FavouriteCountryTabViewLayoutClass()
        {
            _Context = null;
        }

        #endregion

        #region Methods

        public void LoadLayout(View itemView)
        {
            _ImageCoachingOverlay = itemView.FindViewById<ViewGroup>(Resource.Id.ImageCoachingOverLay);
            _ImageCoachingOverlay2 = itemView.FindViewById<ViewGroup>(Resource.Id.ImageCoachingOverLay2);
            _InstructionsText = itemView.FindViewById<TextView>(Resource.Id.FavouriteCoachingOverlayInstructionsText);

            _TimerUI = itemView.FindViewById<TextView>(Resource.Id.TimerText);
            _CountryList = itemView.FindViewById<ListView>(Resource.Id.CountriesList);
            _TimerIcon = itemView.FindViewById<ImageView>(Resource.Id.TimerImg);

            TextView LoadingMsg = itemView.FindViewById<TextView>(Resource.Id.LoadingMsg);

            // Marking the touch handled keeps it from reaching the list underneath while the
            // overlay hides itself.
            _ImageCoachingOverlay.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                e.Handled = true;
                _ImageCoachingOverlay.Visibility = ViewStates.Gone;
            };

            _ImageCoachingOverlay2.Touch += delegate(object sender, View.TouchEventArgs e)
            {
                e.Handled = true;
                _ImageCoachingOverlay2.Visibility = ViewStates.Gone;
            };

            try
            {
                // An Epoch above zero is treated as a loaded question; otherwise no question text
                // is set and the timer shows zero, but the list is still filled below.
                if (Question1.GetMyInstance().Epoch > 0)
                {
                    LoadFavouriteQuestion(itemView);

                    if (InternetConnectionCheck.InternetIsAvailable(_Context))
                    {
                        LoadingMsg.Visibility = ViewStates.Gone;
                        _TimerUI.Visibility = ViewStates.Visible;
                        _TimerIcon.Visibility = ViewStates.Visible;

                        _TimerUI.Text = "00:00:00";
                        _Difference = new TimeSpan();
                        
                        // "00:00:00" is what MakeItFavouriteEvent stores once an answer is
                        // accepted, so no countdown starts for an answered question.
                        if (Question1.GetMyInstance().Timer != "00:00:00")
                        {
                            TimeSpan diff = TimerCalculation(Question1.GetMyInstance().Timer, Question1.GetMyInstance().Timestamp);
                            // A negative result means the deadline has passed: no timer is created
                            // and _Difference stays zero, so taps show the closed overlay.
                            if (diff >= TimeSpan.Zero)
                            {
                                _QuestionOneTimer = new System.Timers.Timer();
                                // Elapsed fires on a thread-pool thread, which is why
                                // UpdateQuestionOneTimer posts its text changes through
                                // RunOnUiThread.
                                _QuestionOneTimer.Interval = 1000;
                                _QuestionOneTimer.Elapsed += new System.Timers.ElapsedEventHandler(UpdateQuestionOneTimer);
                                _QuestionOneTimer.Enabled = true;
                                _Difference = diff;
                                // "hh" shows only the hours component (0–23), so a remaining 1 day
                                // 2 hours is shown as "02:00:00".
                                _TimerUI.Text = diff.ToString(@"hh\:mm\:ss");
                            }
                        }
                    }
                    else
                    {
                        // When offline, the timer and icon are hidden and the loading message is
                        // shown; _Difference stays zero, so taps report the closed state.
                        LoadingMsg.Visibility = ViewStates.Visible;
                        _TimerUI.Visibility = ViewStates.Gone;
                        _TimerIcon.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    LoadingMsg.Visibility = ViewStates.Gone;
                    _TimerUI.Text = "00:00:00";
                    _Difference = new TimeSpan();
                }

                // Reached on every branch, so the list is filled even when no question is loaded.
                SetAdapterToCountryList();
                _CountryList.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(MakeItFavouriteEvent);
            }
            catch (System.Exception ex)
            {
                // Any failure above, such as a Timer string that TimerCalculation cannot parse, is
                // only logged, and the page stays partly set up.
                System.Console.WriteLine("Favourite Team" + ex.Message);
            }
        }

        /// <summary>
        /// Splits the "hh:mm:ss" text into hours, minutes and seconds. It throws if there are fewer
        /// than three parts or if a part is not numeric.
        /// </summary>
        public TimeSpan TimerCalculation(string timerString, DateTime? timeStamp)
        {
            char[] separator = { ':' };
            String[] tokens = timerString.Split(separator, timerString.Length);
            TimeSpan time = new TimeSpan(Convert.ToInt32(tokens[0]),Convert.ToInt32(tokens[1]),Convert.ToInt32(tokens[2]));
            // Deadline = timestamp + remaining duration, e.g. a timestamp of 10:00 with "02:30:00"
            // gives 12:30, and at 11:00 now the result is 01:30:00. Throws if timeStamp has no
            // value.
            // Measured against local time, so Timestamp is assumed to be local as well. The result
            // is negative once the deadline has passed.
            return timeStamp.Value + time - DateTime.Now;
        }

        /// <summary>
        /// Keeps the countdown by subtracting one second per tick rather than re-reading the clock.
        /// At zero or below it stops the timer, shows zero and clamps _Difference to zero.
        /// </summary>
        public void UpdateQuestionOneTimer(Object sender, System.Timers.ElapsedEventArgs e)
        {
           
            TimeSpan timespan = new TimeSpan(0, 0, 1);
            _Difference = _Difference.Subtract(timespan);
            if (_Difference <= TimeSpan.Zero)
            {
                if (_QuestionOneTimer != null)
                {
                    _QuestionOneTimer.Stop();
                }
                // Views may only be changed on the UI thread, and this method runs on the timer's
                // thread.
                _Context.RunOnUiThread(() =>
                {
                    _TimerUI.Text = "00:00:00";
                });
                _Difference = TimeSpan.Zero;
            }
            else
            {
                _Context.RunOnUiThread(() =>
                {
                    // The lambda reads _Difference when it runs, not when it is posted.
                    _TimerUI.Text = _Difference.ToString(@"hh\:mm\:ss");
                });
            }
        }

        /// <summary>
        /// Sets the question text and sizes its view to 70% of the screen width; for example, a 720
        /// px wide screen gives 504 px.
        /// </summary>
        public void LoadFavouriteQuestion(View itemView)
        {
            TextView favouriteCountry = itemView.FindViewById<TextView>(Resource.Id.FavouriteCountry);
            favouriteCountry.Text = Question1.GetMyInstance().Text;

            favouriteCountry.LayoutParameters.Width = Convert.ToInt32(_Context.Resources.DisplayMetrics.WidthPixels*0.7);
        }

        /// <summary>
        /// Rebuilds the adapter, then scrolls to the user's favourite team when one is set (ID not
        /// 0). The index comes from Teams.All, so the adapter's rows must follow that same order.
        /// </summary>
        private void SetAdapterToCountryList()
        {
            _CountryList.Adapter = new FavouriteCountryListAdapter(_Context);
            if (Teams.GetMyInstance() != null && User.GetMyInstance() != null && User.GetMyInstance().FavTeam != null && User.GetMyInstance().FavTeam.ID != 0)
            {
                foreach (Team team in Teams.GetMyInstance().All)
                {
                    if (team.ID == User.GetMyInstance().FavTeam.ID)
                    {
                        _CountryList.SetSelection(Teams.GetMyInstance().All.IndexOf(team));
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in this order: a team not through to the next round shows overlay 2; an
        /// expired countdown shows overlay 1; offline shows a dialog; otherwise the answer is
        /// submitted. e.Position indexes Teams.All directly.
        /// </summary>
        private void MakeItFavouriteEvent(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (!Teams.GetMyInstance().All[e.Position].GoneToNextRound)
            {
                _ImageCoachingOverlay2.Visibility = ViewStates.Visible;
                return;
            }

            if (_Difference <= TimeSpan.Zero)
            {
                _ImageCoachingOverlay.Visibility = ViewStates.Visible;
                return;
            }

            if (InternetConnectionCheck.InternetIsAvailable(_Context))
            {
                // Answer1 is filled first because the request, the local insert and the favourite
                // update all read from it.
                Answer1.GetMyInstance().MatchID = Question1.GetMyInstance().MatchID;
                Answer1.GetMyInstance().AnswerTeamID = BLL_Play4TheGAME.Teams.GetMyInstance().All[e.Position].ID;
                Answer1.GetMyInstance().Epoch = Question1.GetMyInstance().Epoch;

                WebServices_Play4TheGAME.ResponseDataContract dataContract = new ResponseDataContract
                {
                    MatchID = Answer1.GetMyInstance().MatchID,
                    UserID = User.GetMyInstance().ID,
                    QuestionID = 1,
                    Response = Answer1.GetMyInstance().AnswerTeamID,
                    Epoch = Answer1.GetMyInstance().Epoch,
                    Chances = 0
                };

                WebServices_Play4TheGAME.TakeMyAnswerWebService takeAnsWebServiceHelper = new TakeMyAnswerWebService(_Context);
                // This is a synchronous call made inside the click handler, so it runs on the UI
                // thread.
                bool takeAnsWebServiceResult = takeAnsWebServiceHelper.TakemyAnswer(dataContract);

                // The && means the local insert runs only after the server accepts the answer. If
                // either step fails, nothing else changes and the countdown keeps running.
                if (takeAnsWebServiceResult && Answer1.GetMyInstance().InsertAnswer1InDB())
                {
                    User.GetMyInstance().UpdateFavTeam(User.GetMyInstance().ID, Answer1.GetMyInstance().AnswerTeamID);
                    // Saving "00:00:00" stops LoadLayout from starting the countdown for this
                    // question again.
                    Question1.GetMyInstance().Timer = "00:00:00";
                    Question1.GetMyInstance().UpdateQuestion1InDB();

                    if( _QuestionOneTimer != null ) { _QuestionOneTimer.Stop(); }
                    _Context.RunOnUiThread(() =>
                    {
                        _TimerUI.Text = "00:00:00";
                    });
                    // A zero remaining time makes any later tap show the closed overlay.
                    _Difference = TimeSpan.Zero;

                    // Fetching Team Percentage Statistics from Server
                    WebServices_Play4TheGAME.TeamsPercentageWebService statsWebServiceHelper = new TeamsPercentageWebService(_Context);
                    List<TeamsPercentageDataContract> dataContracts = statsWebServiceHelper.GetTeamPercentage();

                    // Percentages are replaced only when the server returns at least one entry.
                    if (dataContracts != null && dataContracts.Count > 0)
                    {
                        Teams.GetMyInstance().UpdatePercentages(dataContracts);
                    }

                    // The list is rebuilt so it reflects the new favourite and percentages.
                    SetAdapterToCountryList();
                }
            }
            else
            {
                // The neutral button disposes the builder when tapped; the dialog is cancelable,
                // so back also closes it.
                AlertDialog.Builder dialog = new AlertDialog.Builder(_Context);
                dialog.SetTitle("Oops").SetMessage("Please connect to the Internet to answer.")
                    .SetCancelable(true).SetNeutralButton("Ok", delegate
                    {
                        dialog.Dispose();
                    });
                Dialog d = dialog.Create();
                d.Show();
            }
        }

        #endregion
    }
}
