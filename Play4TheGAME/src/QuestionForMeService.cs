/*
 * Fetches the user's pending question from a web service in the background, saves it into the
 * Question1 or Question2 singleton and its database record, and posts a notification once the save
 * succeeds. The notification opens the tab activity on a tab chosen by question ID and epoch. On
 * the second question, epoch 7 also pulls the match result and the user's score into local storage
 * before notifying. The fields are set per call in OnHandleIntent, and TakeAction needs
 * _NotificationGenerator to have been created there first.
 */
using System;
using Android.App;
using Android.Content;
using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;
using Android.OS;

namespace Play4TheGAME
{
    /// <summary>
    /// As an IntentService, each start intent is handled in turn on a worker thread, so the
    /// blocking web calls below stay off the UI thread.
    /// </summary>
    [Service]
    public class QuestionForMeService : IntentService
    {
        QuestionForMeWebService _QuestionForMeWebServiceHelper;
        NotificationGenerator _NotificationGenerator;
        User _User;
        Question1 _Question1;
        Question2 _Question2;

        public QuestionForMeService() { }

        protected override void OnHandleIntent(Intent intent)
        {
            if (!InternetConnectionCheck.InternetIsAvailable(this))
                return;

            // Without a stored user ID there is nothing to ask for, so the run ends silently.
            _User = User.GetMyInstance();

            if (_User.ID != null)
            {
                _QuestionForMeWebServiceHelper = new QuestionForMeWebService(this);

                _NotificationGenerator = new NotificationGenerator(this);

                QuestionDataContract _Response =
                _QuestionForMeWebServiceHelper.QuestionForMe(_User.ID);

                bool _Result = false;

                // A null response or an epoch of -1 ends the run with no save and no notification.
                if (_Response != null && _Response.Epoch != -1)
                {
                    // Any question ID other than 1, not only 2, is written into Question2.
                    if (_Response.QuestionID == 1)
                    { 
                        _Question1 = Question1.GetMyInstance();
                        _Question1.MatchID = _Response.MatchID;
                        _Question1.Epoch = _Response.Epoch;
                        _Question1.Text = _Response.QuestionText;
                        _Question1.NotificationText = _Response.NotificationText;
                        _Question1.Timer = _Response.Timer;
                        // The timestamp is the device's receipt time, not a server value.
                        _Question1.Timestamp = DateTime.Now;

                        _Result = _Question1.UpdateQuestion1InDB();
                    }
                    else
                    {
                        // This skips a repeat epoch-7 response for a match already stored at epoch
                        // 7, so its final result is not handled twice. For example, with match 12
                        // stored at epoch 7, another epoch-7 response for 12 is skipped, but one
                        // for 13 is saved. A skip leaves _Result false and reaches the log line
                        // below.
                        if (_Response.Epoch == 7 && Question2.GetMyInstance().Epoch == 7 && Question2.GetMyInstance().MatchID == _Response.MatchID)
                        {
                            _Result = false;
                        }
                        else
                        {
                            _Question2 = Question2.GetMyInstance();
                            _Question2.MatchID = _Response.MatchID;
                            _Question2.Epoch = _Response.Epoch;
                            _Question2.Text = _Response.QuestionText;
                            _Question2.NotificationText = _Response.NotificationText;
                            _Question2.Timer = _Response.Timer;
                            _Question2.Timestamp = DateTime.Now;

                            _Result = _Question2.UpdateQuestion2InDB();
                        }
                    }

                    if (_Result)
                    {
                        // With question 2, epochs 0 to 6 go to the live tab, 7 goes to results,
                        // and anything above 7 is saved but posts no notification. A saved
                        // question ID other than 1 or 2 also posts nothing.
                        if (_Response.QuestionID == 1 && _Response.Epoch != -1)
                        {
                            TakeAction(_Response, "FavouriteCountryTabView");
                        }
                        else if (_Response.QuestionID == 2 && _Response.Epoch != -1 && _Response.Epoch < 7)
                        {
                            TakeAction(_Response, "LiveMatchTabView");
                        }
                        else if (_Response.QuestionID == 2 && _Response.Epoch != -1 && _Response.Epoch == 7)
                        {
                            MatchResultsWebService _MatchResultWebService = new MatchResultsWebService(this);
                            MatchResultDataContract _MatchResultResponse = _MatchResultWebService.GetMatchResult(_Response.MatchID);
                            // If the result lookup fails, the match status and score stay
                            // unchanged, but the home-tab notification is still posted.
                            if (_MatchResultResponse != null)
                            {
                                Matches _Matches = Matches.GetMyInstance();

                                _Matches.UpdateMatchStatus(_Response.MatchID, _MatchResultResponse.WinningTeam);

                                UserScoreCardWebService _UserScoreCardWebService = new UserScoreCardWebService(this);
                                UserScoreDataContract _UserScoreDataContract = _UserScoreCardWebService.GetUserScore(User.GetMyInstance().ID);

                                // A score reply without a user ID is ignored, so stored score and
                                // rank are kept.
                                if (_UserScoreDataContract != null && _UserScoreDataContract.UserID != null)
                                {
                                    _User.UpdateScore(_UserScoreDataContract.UserID, _UserScoreDataContract.Score, _UserScoreDataContract.Rank);
                                }
                            }
                            TakeAction(_Response, "HomeTabView");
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
        /// Builds an intent that opens TabActivity with the tab name in the "redirectTo" extra and
        /// posts it as a big-text notification.
        /// </summary>
        void TakeAction(QuestionDataContract response, string gotoTab)
        {
            string _Title = "Play4TheGAME";
            string _Text = response.NotificationText;

            Intent _Intent = new Intent(this, typeof(TabActivity));
            _Intent.PutExtra("redirectTo", gotoTab);
            // The question ID is the request code, so CancelCurrent replaces only the pending intent
            // of the same question's notification and the other notification's tap still works.
            PendingIntent _PendingIntent = PendingIntent.GetActivity(this, response.QuestionID, _Intent, PendingIntentFlags.CancelCurrent);

            // Question 1 uses the first notification type and every other ID uses the second.
            if (response.QuestionID == 1)
            {
                _NotificationGenerator.GenerateNotificationWithBigText(_Title, _Text, _PendingIntent, NotificationType.NOTIFICATION_TYPE_1);
            }
            else
            {
                _NotificationGenerator.GenerateNotificationWithBigText(_Title, _Text, _PendingIntent, NotificationType.NOTIFICATION_TYPE_2);
            }
        }
    }
}
