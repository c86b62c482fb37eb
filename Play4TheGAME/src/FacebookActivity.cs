/*
 * Runs the app's entry screen. A returning user with a stored ID gets a server refresh when online
 * and goes straight to the tabbed app, while a new user signs in with Facebook. After sign-in, the
 * Facebook session status callback requests the user's profile, and OnCompleted receives it. The
 * profile is then registered with the server along with a location, stored locally, and followed
 * by scheduling of repeating background services and opening of the tutorial. Question-for-me
 * responses from the server are copied into the Question1 or Question2 singletons, saved to the
 * database and turned into local notifications that open a chosen tab. The Facebook lifecycle
 * helper exists only when the login screen was set up, so every lifecycle override checks it for
 * null before forwarding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BLL_Play4TheGAME;
using Java.Lang;
using Xamarin.Facebook;
using Xamarin.Facebook.Widget;
using Xamarin.Facebook.Model;
using Android.Locations;
using Xamarin.Facebook.AppEvents;
using Android.Graphics;
using Android.Text;
using Android.Util;

namespace Play4TheGAME
{
    /// <summary>
    /// The activity is also the callback for the Facebook "me" request, and OnCompleted is where
    /// the fetched profile enters the login flow.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Icon = "@drawable/ic_launcher")]
    public class FacebookActivity : Activity, Request.IGraphUserCallback
    {
        //For Alarm Services
        Android.App.AlarmManager _Alarm;

        //Facebook
        readonly string PENDING_ACTION_BUNDLE_KEY = "com.facebook.samples.hellofacebook:PendingAction";
        /// <summary>
        /// Forwards lifecycle events to the Facebook SDK; null unless _FacebookLogin ran while
        /// internet was available.
        /// </summary>
        UiLifecycleHelper _UIHelper;
        /// <summary>
        /// Set by OnSessionStateChange once a session is open; doAfterFaceBookLogin registers the
        /// user only while this is non-null.
        /// </summary>
        public Session MyFacebookSession;
        IGraphUser _FacebookUser;
        LoginButton _LoginButton;
        FacebookClass _FacebookClass;
        /// <summary>
        /// Built in the constructor so it already exists when _FacebookLogin hands it to the
        /// lifecycle helper.
        /// </summary>
        Session.IStatusCallback _Callback;
        /// <summary>
        /// Saved as its enum name and parsed back when the activity is recreated; NONE unless a
        /// saved bundle holds another name.
        /// </summary>
        private PendingAction _PendingAction = PendingAction.NONE;
        TextView ErrorTextView;
        /// <summary>
        /// Local user singleton, where a null ID means nobody has signed in on this device yet.
        /// Some methods fetch it again from User.GetMyInstance, while Question2ForMeWebService uses
        /// whatever this field already holds.
        /// </summary>
        User _UserObj;

        //Notifications
        NotificationGenerator _NotificationGenerator;


        /// <summary>
        /// Written by UserLoggedInCallBack when the login button has fetched the profile.
        /// </summary>
        public IGraphUser FacebookUser
        {
            get
            {
                return _FacebookUser;
            }

            set
            {
                _FacebookUser = value;
            }
        }

        public FacebookActivity()
        {
            _Callback = new MyStatusCallback(this);
        }

        /// <summary>
        /// Chooses between the login screen and the app by whether a user ID is stored. For a
        /// stored user the server refresh runs only when online, but the app opens either way with
        /// whatever is already stored locally.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FacebookLogin); //Custom View Layout

            _UserObj = User.GetMyInstance();

            if (_UserObj.ID == null)
            {
                ActionBar.Hide();
                _FacebookLogin(bundle);
            }
            else
            {
                if (InternetConnectionCheck.InternetIsAvailable(this))
                {
                    Question2ForMeWebService();
                    UserScoreAndFavouriteTeam();
                }

                gotoTheApp();
            }
        }
        /// <summary>
        /// Pulls the user's score, rank and favourite team from the server into the local User. The
        /// favourite team is written only when the server sends one that differs from the local
        /// team's ID, so a null from the server never clears the local choice.
        /// </summary>
        private void UserScoreAndFavouriteTeam()
        {
            WebServices_Play4TheGAME.UserScoreCardWebService web = new WebServices_Play4TheGAME.UserScoreCardWebService(this);
            _UserObj = User.GetMyInstance();
            if (_UserObj.ID != null)
            {
                WebServices_Play4TheGAME.UserScoreDataContract response = web.GetUserScore(_UserObj.ID);
                if (response != null && response.UserID != null)
                {

                    _UserObj.UpdateScore(response.UserID, response.Score, response.Rank);

                    if (response.FavoriteTeam != null)
                    {
                        if (response.FavoriteTeam != _UserObj.FavTeam.ID)
                        {
                            _UserObj.UpdateFavTeam(_UserObj.ID, (int)response.FavoriteTeam);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the Facebook login views. Without internet only the error text is shown, so the
        /// helper, FacebookClass and the button callback stay unset, and the lifecycle overrides
        /// skip the helper.
        /// </summary>
        private void _FacebookLogin(Bundle bundle)
        {
            ErrorTextView = FindViewById<TextView>(Resource.Id.facebook_error_message);
            if (InternetConnectionCheck.InternetIsAvailable(this))
            {
                ErrorTextView.Visibility = ViewStates.Gone;
                _FacebookClass = new FacebookClass(this);

                _UIHelper = new UiLifecycleHelper(this, _Callback);
                _UIHelper.OnCreate(bundle);

                // On recreation the pending action is restored from the name written by
                // OnSaveInstanceState.
                if (bundle != null)
                {
                    string value = bundle.GetString(PENDING_ACTION_BUNDLE_KEY);
                    _PendingAction = (PendingAction)System.Enum.Parse(typeof(PendingAction), value);
                }

                _LoginButton = FindViewById<LoginButton>(Resource.Id.btnFacebookLogin);
                // The sign-in asks for the email and public profile read permissions.
                _LoginButton.SetReadPermissions("email", "public_profile");

                // The profile fetched by the button is stored on this activity, and FacebookClass
                // then handles its pending action.
                _LoginButton.UserInfoChangedCallback = new UserLoggedInCallBack(this, _FacebookClass);
            }
            else
            {
                ErrorTextView.Text = this.Resources.GetString(Resource.String.NoInternet);
                ErrorTextView.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Picks coordinates for registration in three steps: the last fix from the network
        /// provider, then a web service lookup of the device's time zone ID, then fixed default
        /// coordinates if that lookup throws. The doubles are narrowed to float, which keeps about
        /// seven significant digits.
        /// </summary>
        public void GetLocation(out float latitude, out float longitude)
        {
            LocationManager _LocationManager = (LocationManager)GetSystemService(Context.LocationService);
            Location location = _LocationManager.GetLastKnownLocation(LocationManager.NetworkProvider);

            if (location != null)
            {
                latitude = System.Convert.ToSingle(location.Latitude);
                longitude = System.Convert.ToSingle(location.Longitude);
            }
            else
            { //find location from Time zone
                try
                {
                    // If the service returns null, the property reads below throw, and that case
                    // also ends in the fixed default.
                    Location locationFromString = GetLocationFromString(System.TimeZoneInfo.Local.Id);
                    latitude = System.Convert.ToSingle(locationFromString.Latitude);
                    longitude = System.Convert.ToSingle(locationFromString.Longitude);
                }
                catch(System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // Fixed default used when neither location source produced coordinates.
                    latitude = 31.592787f;
                    longitude = 74.3097f;
                }

            }

        }

        /// <summary>
        /// Asks the web service to turn a text, here a time zone ID, into a location.
        /// </summary>
        public Location GetLocationFromString(string address)
        {
                WebServices_Play4TheGAME.LocationFromStringWebService web = new WebServices_Play4TheGAME.LocationFromStringWebService(this);
                return web.GetLocationFromString(address);
        }


        /// <summary>
        /// Keeps the session only when both the reported state and the session itself are open; any
        /// other state leaves the earlier session in place.
        /// </summary>
        public void OnSessionStateChange(Session session, SessionState state, System.Exception exception)
        {
            if (state.IsOpened && session != null)
            {
                if (session.IsOpened)
                {
                    MyFacebookSession = session;
                }
            }

        }

        /// <summary>
        /// Forwards to the Facebook helper only if the login screen built it; returning users never
        /// create one.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (_UIHelper != null)
            {
                _UIHelper.OnResume();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (_UIHelper != null)
            {
                _UIHelper.OnPause();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_UIHelper != null)
            {
                _UIHelper.OnDestroy();
            }
        }

        /// <summary>
        /// The pending action is written even when no helper exists, so the key is present on every
        /// recreation.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            if (_UIHelper != null)
            {
                _UIHelper.OnSaveInstanceState(outState);
            }

            outState.PutString(PENDING_ACTION_BUNDLE_KEY, _PendingAction.ToString());
        }

        /// <summary>
        /// Runs when the Facebook login screen returns. The button is hidden and a loading text
        /// shown before the helper passes the result on to the session. Any exception in this block
        /// is only written to the console.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try{
            base.OnActivityResult(requestCode, resultCode, data);
            _LoginButton.Visibility = ViewStates.Gone;
            ErrorTextView.Visibility = ViewStates.Visible;
            ErrorTextView.Text = "Loading...";

            if (_UIHelper != null)
            {
                _UIHelper.OnActivityResult(requestCode, (int)resultCode, data);
            }
            }catch(System.Exception ex)
            {
                System.Console.WriteLine("Exception Facebookl Activity Result" + ex.Message);
            }
        }


        /// <summary>
        /// Callback of the "me" request started in MyStatusCallback; the profile goes straight into
        /// the login flow.
        /// </summary>
        public void OnCompleted(IGraphUser graphUser, Response graphResponse)
        {
            doAfterFaceBookLogin(graphUser);
        }

        /// <summary>
        /// Registers a first-time Facebook user, and only when a profile and an open session exist
        /// and no user is stored yet. Whether the server registration succeeds or not, the user is
        /// inserted locally and the services are scheduled. A successful registration fetches
        /// question 1, a failed one fetches question 2 instead. A failed local insert brings the
        /// login button back with an error.
        /// </summary>
        public void doAfterFaceBookLogin(IGraphUser graphUser)
        {
            if (InternetConnectionCheck.InternetIsAvailable(this))
            {
                _UserObj = User.GetMyInstance();
                if (graphUser != null && MyFacebookSession != null && _UserObj.ID == null)
                {
                    _FacebookUser = graphUser;

                    WebServices_Play4TheGAME.RegisterMeService web = new WebServices_Play4TheGAME.RegisterMeService(this);
                    float lat, lng;
                    // The location is read just before the call because the server receives it
                    // with the registration.
                    GetLocation(out lat, out lng);

                    if (web.RegisterMe(_FacebookUser.Id, _FacebookUser.Name, lat, lng))
                    {
                        if (_UserObj.InsertUser(_FacebookUser.Id, _FacebookUser.Name))
                        {
                            _RegisterServices();
                            Question1ForMeWebService();
                            gotoTheTutorial();
                        }
                        else
                        {
                            _LoginButton.Visibility = ViewStates.Visible;
                            ErrorTextView.Text = this.Resources.GetString(Resource.String.Error_Login);
                            ErrorTextView.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        if (_UserObj.InsertUser(_FacebookUser.Id, _FacebookUser.Name))
                        {
                            _RegisterServices();
                            Question2ForMeWebService();
                            gotoTheTutorial();
                        }
                        else
                        {
                            _LoginButton.Visibility = ViewStates.Visible;
                            ErrorTextView.Text = this.Resources.GetString(Resource.String.Error_Login);
                            ErrorTextView.Visibility = ViewStates.Visible;
                        }
                    }
                }
                else
                {
                    // A repeated callback after a user was already stored just opens the app.
                    if (_UserObj.ID != null)
                    {
                        gotoTheApp();
                    }
                    else if (graphUser == null)
                    {
                        // The login failed or was cancelled: the button comes back for another try.
                        _LoginButton.Visibility = ViewStates.Visible;
                        ErrorTextView.Visibility = ViewStates.Gone;
                    }
                }

            }
            else
            {
                ErrorTextView.Text = this.Resources.GetString(Resource.String.NoInternet);
                ErrorTextView.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Redirects to Tutorial Screens, after Facebook Login
        /// </summary>
        private void gotoTheTutorial()
        {
            // Loading the team and match singletons here puts them in place before the next screen
            // starts.
            BLL_Play4TheGAME.Teams.GetMyInstance();
            BLL_Play4TheGAME.Matches.GetMyInstance();
            var intent = new Intent(this, typeof(TutorialActivity));
            StartActivity(intent);
            // Finishing removes the login screen, so Back from the tutorial does not return to it.
            Finish();
        }

        /// <summary>
        /// Redirects to App, after Facebook Login
        /// </summary>
        private void gotoTheApp()
        {
            // Same preloading as in gotoTheTutorial, but the tabs screen is opened instead.
            BLL_Play4TheGAME.Teams.GetMyInstance();
            BLL_Play4TheGAME.Matches.GetMyInstance();
            var intent = new Intent(this, typeof(TabActivity));
            StartActivity(intent);
            // Finishing keeps the login screen off the back stack.
            Finish();
        }


        /// <summary>
        /// Updates Teams Percentage in Database
        /// </summary>
        private void TeamsPercentageWebService()
        {
            // Runs only for a stored user; a null or empty list from the server leaves the stored
            // percentages unchanged.
            _UserObj = User.GetMyInstance();
            if (_UserObj.ID != null)
            {
                WebServices_Play4TheGAME.TeamsPercentageWebService web = new WebServices_Play4TheGAME.TeamsPercentageWebService(this);
                List<WebServices_Play4TheGAME.TeamsPercentageDataContract> response = web.GetTeamPercentage();

                if (response != null && response.Count > 0)
                {
                    BLL_Play4TheGAME.Teams _Teams = BLL_Play4TheGAME.Teams.GetMyInstance();
                    _Teams.UpdatePercentages(response);
                }

            }
        }

        /// <summary>
        /// Updates Team Beat results in Database
        /// </summary>
        private void MatchResultWebService()
        {
            WebServices_Play4TheGAME.MatchResultsWebService web = new WebServices_Play4TheGAME.MatchResultsWebService(this);
            _UserObj = User.GetMyInstance();
            if (_UserObj.ID != null)
            {
                // Current UTC time, compared with each match's Start so that matches not yet begun
                // are skipped.
                DateTime currentTime = DateTime.UtcNow;

                // The newest match ID whose status is not -1 marks where known results end. Max
                // over int? gives null when no match qualifies, and then nothing is fetched.
                // Example: for matches 1 to 5 where only 4 and 5 have status -1, this gives 3, so
                // results for 4 and 5 are requested if they have started.
                int? lastMatchResultId = Matches.GetMyInstance().All.Where(a => a.MatchStatus != -1 || a.MatchStatus == null).Max(a => (int?)a.ID);
                if (lastMatchResultId != null)
                {
                    List<int> _MatchIDs = Matches.GetMyInstance().All.Where(
                        a => a.ID > lastMatchResultId && lastMatchResultId != null && a.Start < currentTime).Select(b => b.ID).ToList();

                    if (_MatchIDs.Count > 0 && _MatchIDs != null)
                    {
                        foreach (int i in _MatchIDs)
                        {
                            // One request per match; a null answer leaves that match's status as
                            // it was.
                            WebServices_Play4TheGAME.MatchResultDataContract response = web.GetMatchResult(i);
                            if (response != null)
                            {
                                Matches.GetMyInstance().UpdateMatchStatus(i, response.WinningTeam);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates Cup live timer using this endpoint and generates notification using response from server
        /// </summary>
        private void Question2ForMeWebService()
        {
            // Reads _UserObj as it stands, so the field must be set first, as OnCreate and
            // doAfterFaceBookLogin do before calling this.
            if (_UserObj.ID != null)
            {
                WebServices_Play4TheGAME.QuestionForMeWebService web = new WebServices_Play4TheGAME.QuestionForMeWebService(this);

                    _NotificationGenerator = new NotificationGenerator(this);

                    WebServices_Play4TheGAME.QuestionDataContract response = web.QuestionForMe(_UserObj.ID);

                    bool isInserted = false;

                    // An epoch of -1 means nothing is stored, logged or notified.
                    if (response != null && response.Epoch != -1)
                    {
                            // Only question 2 responses are stored here; any other question ID
                            // leaves isInserted false and reaches the log line.
                            if (response.QuestionID == 2)
                            {
                                // For epoch 7, a response repeating the stored epoch and match is
                                // skipped, so its notification is posted once per match. Example:
                                // the first epoch 7 for match 12 is stored and notifies; a later
                                // poll with the same pair finds it stored and only logs.
                                if (response.Epoch == 7)
                                {
                                    if (Question2.GetMyInstance().Epoch == response.Epoch && Question2.GetMyInstance().MatchID == response.MatchID)
                                    {
                                        isInserted = false;
                                    }
                                    else
                                    {
                                        {
                                            Question2 _Question2 = Question2.GetMyInstance();
                                            _Question2.MatchID = response.MatchID;
                                            _Question2.Epoch = response.Epoch;
                                            _Question2.Text = response.QuestionText;
                                            _Question2.NotificationText = response.NotificationText;
                                            _Question2.Timer = response.Timer;
                                            // Timestamp is the device's local time at storing, not
                                            // a server value.
                                            _Question2.Timestamp = DateTime.Now;

                                            isInserted = _Question2.UpdateQuestion2InDB();
                                        }
                                    }
                                }
                                else
                                {
                                    // Epochs other than 7 are stored on every call, even when
                                    // unchanged.
                                    Question2 _Question2 = Question2.GetMyInstance();
                                    _Question2.MatchID = response.MatchID;
                                    _Question2.Epoch = response.Epoch;
                                    _Question2.Text = response.QuestionText;
                                    _Question2.NotificationText = response.NotificationText;
                                    _Question2.Timer = response.Timer;
                                    _Question2.Timestamp = DateTime.Now;

                                    isInserted = _Question2.UpdateQuestion2InDB();
                                }
                            }

                        if (isInserted)
                        {
                            if (response.QuestionID == 2 && response.Epoch != -1)
                            {
                                // Epochs below 7 notify with a link to the live match tab; epochs
                                // above 7 are stored but post nothing.
                                if (response.QuestionID == 2 && response.Epoch != -1 && response.Epoch < 7)
                                {
                                    TakeAction(response, "LiveMatchTabView");
                                }
                                else if (response.QuestionID == 2 && response.Epoch != -1 && response.Epoch == 7)
                                {
                                    // At epoch 7 the match result and the user's score are fetched
                                    // first, so the home tab opened from the notification can show
                                    // them. The notification is posted even if the result request
                                    // returns null.
                                    WebServices_Play4TheGAME.MatchResultsWebService matchResultWeb = new WebServices_Play4TheGAME.MatchResultsWebService(this);
                                    WebServices_Play4TheGAME.MatchResultDataContract matchResultResponse = matchResultWeb.GetMatchResult(response.MatchID);
                                    if (matchResultResponse != null)
                                    {
                                        Matches.GetMyInstance().UpdateMatchStatus(response.MatchID, matchResultResponse.WinningTeam);

                                        //Get User Score and Update User
                                        WebServices_Play4TheGAME.UserScoreCardWebService userScoreWeb = new WebServices_Play4TheGAME.UserScoreCardWebService(this);

                                        WebServices_Play4TheGAME.UserScoreDataContract userScoreResponse = userScoreWeb.GetUserScore(User.GetMyInstance().ID);

                                        if (userScoreResponse != null && userScoreResponse.UserID != null)
                                        {
                                            _UserObj.UpdateScore(userScoreResponse.UserID, userScoreResponse.Score, userScoreResponse.Rank);
                                        }

                                    }
                                    TakeAction(response, "HomeTabView");
                                }
                            }
                        }
                        else
                        {
                            System.Console.WriteLine("FROM BACKGROUND SERVICE: QuestionForMe's response could not be inserted in database.");
                        }
                    }
            }
        }

        /// <summary>
        /// Updates Favorite country timer using this endpoint and generates notification using response from server
        /// </summary>
        private void Question1ForMeWebService()
        {
            // Same shape as Question2ForMeWebService but for question 1 and without any duplicate
            // check. Every question 1 response with an epoch other than -1 is stored and notifies
            // with a link to the favourite country tab.
            _UserObj = User.GetMyInstance();
            if (_UserObj.ID != null)
            {
                WebServices_Play4TheGAME.QuestionForMeWebService web = new WebServices_Play4TheGAME.QuestionForMeWebService(this);

                    _NotificationGenerator = new NotificationGenerator(this);

                    WebServices_Play4TheGAME.QuestionDataContract response = web.QuestionForMe(_UserObj.ID);

                    bool isInserted = false;

                    if (response != null && response.Epoch != -1)
                    {
                            // A response for another question ID is not stored and is logged as a
                            // failed insert.
                            if (response.QuestionID == 1)
                            {
                                Question1 _Question1 = Question1.GetMyInstance();
                                _Question1.MatchID = response.MatchID;
                                _Question1.Epoch = response.Epoch;
                                _Question1.Text = response.QuestionText;
                                _Question1.NotificationText = response.NotificationText;
                                _Question1.Timer = response.Timer;
                                _Question1.Timestamp = DateTime.Now;

                                isInserted = _Question1.UpdateQuestion1InDB();
                            }

                        if (isInserted)
                        {
                            if (response.QuestionID == 1 && response.Epoch != -1)
                            {
                                TakeAction(response, "FavouriteCountryTabView");
                            }
                        }
                        else
                        {
                            System.Console.WriteLine("FROM BACKGROUND SERVICE: QuestionForMe's response could not be inserted in database.");
                        }
                    }
            }
        }


        /// <summary>
        /// Generated local notification with appropiate icons in notification drawer and toast messages
        /// </summary>
        private void TakeAction(WebServices_Play4TheGAME.QuestionDataContract response, string gotoTab)
        {

            // The notification opens TabActivity, with a redirectTo extra naming the tab to show.
            string title = "Play4TheGAME";

            string Text = response.NotificationText; 

            Intent newintent = new Intent(this, typeof(TabActivity));
            newintent.PutExtra("redirectTo", gotoTab);
            // The question ID is the request code, so CancelCurrent replaces only the PendingIntent
            // of the same question's notification.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, response.QuestionID, newintent, PendingIntentFlags.CancelCurrent);

            // Question 1 uses the first notification type, and every other ID uses the second.
            if (response.QuestionID == 1)
            {
                _NotificationGenerator.GenerateNotificationWithBigText(title, Text, pendingIntent, NotificationType.NOTIFICATION_TYPE_1);
            }
            else
            {
                _NotificationGenerator.GenerateNotificationWithBigText(title, Text, pendingIntent, NotificationType.NOTIFICATION_TYPE_2);
            }

        }


        private void _RegisterServices()
        {

            // Schedules six background services. Each alarm's trigger time of 0 on the
            // elapsed-realtime clock is already past, so it fires at once and then repeats, and
            // the wakeup type wakes the device. Request code 0 is shared, but each intent names a
            // different service, so the PendingIntents stay separate and CancelCurrent replaces
            // only an earlier one for the same service.
            _Alarm = (Android.App.AlarmManager)GetSystemService(Context.AlarmService);

            Intent intent = new Intent(this, typeof(QuestionForMeService));
            PendingIntent pintent = PendingIntent.GetService(this, 0, intent, PendingIntentFlags.CancelCurrent);
            // Repeats every 9000 ms, that is 9 seconds.
            _Alarm.SetRepeating(AlarmType.ElapsedRealtimeWakeup, 0, 9000, pintent);

            Intent intent2 = new Intent(this, typeof(LiveScoreCardService));
            PendingIntent pintent2 = PendingIntent.GetService(this, 0, intent2, PendingIntentFlags.CancelCurrent);
            // Repeats every 15 seconds.
            _Alarm.SetRepeating(AlarmType.ElapsedRealtimeWakeup, 0, 15000, pintent2);

            Intent intent3 = new Intent(this, typeof(TeamsGetPercentageService));
            PendingIntent pintent3 = PendingIntent.GetService(this, 0, intent3, PendingIntentFlags.CancelCurrent);
            // Repeats every hour (3,600,000 ms).
            _Alarm.SetRepeating(AlarmType.ElapsedRealtimeWakeup, 0, 3600000, pintent3);

            Intent intent4 = new Intent(this, typeof(MatchResultService));
            PendingIntent pintent4 = PendingIntent.GetService(this, 0, intent4, PendingIntentFlags.CancelCurrent);
            // Also repeats hourly.
            _Alarm.SetRepeating(AlarmType.ElapsedRealtimeWakeup, 0, 3600000, pintent4);

            Intent intent5 = new Intent(this, typeof(KnockOutService));
            PendingIntent pintent5 = PendingIntent.GetService(this, 0, intent5, PendingIntentFlags.CancelCurrent);
            // Repeats every 12 hours (43,200,000 ms).
            _Alarm.SetRepeating(AlarmType.ElapsedRealtimeWakeup, 0, 43200000, pintent5);

            Intent intent6 = new Intent(this, typeof(UserScoreCardService));
            PendingIntent pintent6 = PendingIntent.GetService(this, 0, intent6, PendingIntentFlags.CancelCurrent);
            // Repeats every 30 minutes (1,800,000 ms).
            _Alarm.SetRepeating(AlarmType.ElapsedRealtimeWakeup, 0, 1800000, pintent6);

        }

        /// <summary>
        /// Session status callback created in the activity's constructor and bound to that
        /// activity.
        /// </summary>
        private class MyStatusCallback : Java.Lang.Object, Session.IStatusCallback
        {
            FacebookActivity _Owner;
            public MyStatusCallback(FacebookActivity owner)
            {
                _Owner = owner;
            }

            /// <summary>
            /// Each status change starts an asynchronous "me" request whose answer comes back to
            /// OnCompleted, then records the session. doAfterFaceBookLogin checks
            /// MyFacebookSession, so the profile leads to registration only if an open session has
            /// been stored by then.
            /// </summary>
            public void Call(Session session, SessionState state, Java.Lang.Exception exception)
            {
                // Request user data and show the results 
                Request.ExecuteMeRequestAsync(session, _Owner);
                _Owner.OnSessionStateChange(session, state, exception);
            }

        }

        /// <summary>
        /// Stored as its name string in the saved bundle and read back with Enum.Parse, so renaming
        /// a member breaks restoring a state saved under the old name.
        /// </summary>
        enum PendingAction
        {
            NONE,
            POST_PHOTO,
            POST_STATUS_UPDATE
        }

        /// <summary>
        /// Login button callback that keeps the fetched profile on the activity and has
        /// FacebookClass handle its pending action with a fixed message.
        /// </summary>
        class UserLoggedInCallBack : Java.Lang.Object, LoginButton.IUserInfoChangedCallback
        {
            FacebookActivity _ThisActivity;
            FacebookClass _FacebookClass;
            public UserLoggedInCallBack(FacebookActivity owner, FacebookClass myfacebookclass)
            {
                _ThisActivity = owner;
                _FacebookClass = myfacebookclass;
            }
            public void OnUserInfoFetched(IGraphUser user)
            {
                _ThisActivity.FacebookUser = user;

                //From FacebookClass
                _FacebookClass.HandlePendingAction("No message");
            }
        }

    }


}
