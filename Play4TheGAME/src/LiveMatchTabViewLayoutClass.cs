/*
 * Drives one tab of the live-match screen. It shows the scorecard of one or two live matches, or
 * the next fixture when there are no scorecards, and a timed "who will win" question that the user
 * answers with a seek bar. The constructor starts two System.Timers timers: a 15-second one that
 * re-runs _UpdateScoreCard and a 1-second one that counts _Difference down. _UpdateScoreCard sets
 * _BatFirst and _BatSecond through SetScoreCardFlags, and the seek-bar text, the submitted answer
 * and the question flags all read those two fields. Timer callbacks run off the UI thread, so view
 * changes are posted through _Context.RunOnUiThread, and views exist only after LoadLayout has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.OS;
using Java.IO;
using System.Timers;
using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;
using Android.Graphics.Drawables;

namespace Play4TheGAME
{
    /// <summary>
    /// Acts as the seek bar's change listener, which is why it derives from Java.Lang.Object.
    /// Reload registers the instance with SetOnSeekBarChangeListener.
    /// </summary>
    public class LiveMatchTabViewLayoutClass : Java.Lang.Object, SeekBar.IOnSeekBarChangeListener
    {
         #region Fields

        /// <summary>
        /// Activity used to post work to the UI thread, to resolve flag drawables by name, to build
        /// dialogs and to create the web service clients. The finalizer clears it.
        /// </summary>
        private Activity _Context;

        /// <summary>
        /// The two match selectors are shown only when the scorecards hold more than one match id.
        /// _UpdateScoreCard shows matchIds[0] when this one is checked and matchIds[1] in every
        /// other case.
        /// </summary>
        private RadioButton _Match1RadioButton;
        private RadioButton _Match2RadioButton;

        private TextView _Heading;

        private RelativeLayout _MatchTeams;
        private TextView _Team1NameTextView;
        private TextView _Team2NameTextView;

        private TableLayout _ScoreTableLayout;
        private TableRow _FirstRowOfScoreCardTable;
        private ImageView _Team1Flag;
        private ImageView _Team2Flag;
        private TextView _VsTextView;

        private TextView _Team1Wickets;
        private TextView _Team2Wickets;

        private TextView _Team1Overs;
        private TextView _Team2Overs;

        private TextView _Team1Runs ;
        private TextView _Team2Runs ;

        private TextView _Team1RunRate;
        private TextView _Team2RunRate;

        private RelativeLayout _MatchStatusRelativeLayout;
        private TextView _Toss;
        private RelativeLayout _MatchRRRandTargetRelativeLayout;
        private TextView _Team2Target;
        private TextView _Team2RRunRate;

        private TextView _ScorecardErrorMessage;

        // Question - Yes / No
        private LinearLayout _QuestionTwoLayout;
        private TextView _WhoWillWinText;
        private ImageView _TimerIcon;
        private TextView _TimeQuestionTwoUI;

        // Seek bar and buttons
        private Button _LockMyAnswerSeek;
        private RelativeLayout _QuestionPercentageLayout;

        //Seek bar
        private ImageView _Team1FlagSeekBar;
        private ImageView _Team2FlagSeekBar;

        private SeekBar _SeekBar;

        //ChancesText to user
        private TextView _ChancesText;

        //Question - Answer layout
        private RelativeLayout _AnswerPercentageLayout;
        private TextView _AnswerChances;
        private TextView _AnswerVoteText;
        private ImageView _AnswerTeamFlag;

        private RadioGroup _RadioMatches;

        private Button _LockedButton;

        

        /// <summary>
        /// Seek bar position as last reported by OnProgressChanged. Below 50 leans towards
        /// _BatFirst, above 50 towards _BatSecond, and exactly 50 means undecided. It starts at 50
        /// and goes back to 50 after an answer is locked.
        /// </summary>
        private int _SeekBarValue;

        // Timers
        System.Timers.Timer _UILiveScoreTimer;

        // Question Two Timer
        System.Timers.Timer _QuestionTwoTimer;
        /// <summary>
        /// Time left to answer the open question. TimerCalculation sets it, each 1-second tick
        /// lowers it, and zero or less means the window is closed. LockMyAnswerForMatch only sends
        /// an answer while it is above zero.
        /// </summary>
        TimeSpan _Difference;

        // Teams 
        Team _BatFirst ;
        /// <summary>
        /// Together with _BatFirst, the teams batting first and second. SetScoreCardFlags sets them
        /// for a live match, and Reload sets them for the next fixture. The seek bar's left side
        /// maps to _BatFirst and its right side to _BatSecond.
        /// </summary>
        Team _BatSecond;

        // Match Ids
        List<int> matchIds;

        /// <summary>
        /// Sentence shown under the seek bar. It is kept in a field so Reload and
        /// _QuestionTwoDisplay can put it back after the views are rebound or refreshed.
        /// </summary>
        private string _SeekBarText;

#endregion

#region Methods

        /// <summary>
        /// Sets up state and timers only; no view is touched here. Both timers are enabled at once,
        /// so their callbacks can fire before LoadLayout has bound the widgets.
        /// </summary>
        public LiveMatchTabViewLayoutClass(Activity context)
        {
            _Context = context;
            _Difference = TimeSpan.Zero;
            // Score card timer calls for score card update
            _UILiveScoreTimer = new System.Timers.Timer();
            // 15000 ms, so the scorecard and question area are redrawn every 15 seconds.
            _UILiveScoreTimer.Interval = 15000; // This is every  15 seconds

            _UILiveScoreTimer.Elapsed += new ElapsedEventHandler(UpdateLiveScoreCard);
            _UILiveScoreTimer.Enabled = true;

           


            _SeekBarValue = 50;

            // The initial hint is shown only when scorecards already exist; otherwise the text
            // stays empty.
            if((ScoreCards.GetMyInstance().All != null) && (ScoreCards.GetMyInstance().All.Count >0))
            {
                _SeekBarText = "It's 50-50% chance.";
            }
            else
            {
                _SeekBarText = "";
            }


            _QuestionTwoTimer = new System.Timers.Timer();
            // Ticks once a second, matching the one second that UpdateQuestionForMatchTimer
            // subtracts. With _Difference at zero, the first tick takes it to minus one second,
            // which stops this timer and resets it to zero until _QuestionTwoDisplay starts it
            // again.
            _QuestionTwoTimer.Interval = 1000; // This needs to run every 1 second

            _QuestionTwoTimer.Elapsed += new ElapsedEventHandler(UpdateQuestionForMatchTimer);
            _QuestionTwoTimer.Enabled = true;



        }
       
        /// <summary>
        /// The finalizer only drops the activity reference; StopTimers stops the timers when the
        /// page is discarded.
        /// </summary>
        ~LiveMatchTabViewLayoutClass()
        {
            _Context = null;
        }

        /// <summary>
        /// Stops both timers without detaching their handlers. A later Start on either timer
        /// resumes its callbacks.
        /// </summary>
        public void StopTimers()
        {
            _UILiveScoreTimer.Stop();
            _QuestionTwoTimer.Stop();
        }

        /// <summary>
        /// Looks up every widget in the inflated item view by resource id and then calls Reload. It
        /// must run before any method that touches these views.
        /// </summary>
        public void LoadLayout(View itemView)
        {
            _RadioMatches = itemView.FindViewById<RadioGroup>(Resource.Id.RadioMatches);
            _Match1RadioButton = itemView.FindViewById<RadioButton>(Resource.Id.Match1RadioButton);
            _Match2RadioButton = itemView.FindViewById<RadioButton>(Resource.Id.Match2RadioButton);

            _Heading = itemView.FindViewById<TextView>(Resource.Id.TabHeading);

            _MatchTeams = itemView.FindViewById<RelativeLayout>(Resource.Id.MatchTeams);

            _Team1NameTextView = itemView.FindViewById<TextView>(Resource.Id.Team1NameTextView);
            _Team2NameTextView = itemView.FindViewById<TextView>(Resource.Id.Team2NameTextView);
            _VsTextView = itemView.FindViewById<TextView>(Resource.Id.VsTextView);

            _ScoreTableLayout = itemView.FindViewById<TableLayout>(Resource.Id.ScoreCardLayout);
            _FirstRowOfScoreCardTable = itemView.FindViewById<TableRow>(Resource.Id.FirstRow);
            _Team1Flag = itemView.FindViewById<ImageView>(Resource.Id.Team1Flag);
            _Team2Flag = itemView.FindViewById<ImageView>(Resource.Id.Team2Flag);

            _Team1Wickets = itemView.FindViewById<TextView>(Resource.Id.Team1Wickets);
            _Team2Wickets = itemView.FindViewById<TextView>(Resource.Id.Team2Wickets);

            _Team1Overs = itemView.FindViewById<TextView>(Resource.Id.Team1Overs);
            _Team2Overs = itemView.FindViewById<TextView>(Resource.Id.Team2Overs);

            _Team1Runs = itemView.FindViewById<TextView>(Resource.Id.Team1Runs);
            _Team2Runs = itemView.FindViewById<TextView>(Resource.Id.Team2Runs);

            _Team1RunRate = itemView.FindViewById<TextView>(Resource.Id.Team1RunRate);
            _Team2RunRate = itemView.FindViewById<TextView>(Resource.Id.Team2RunRate);

            _MatchRRRandTargetRelativeLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.MatchRRRandTargetRelativeLayout);
            _Team2RRunRate = itemView.FindViewById<TextView>(Resource.Id.Team2RRunRate);
            _Team2Target = itemView.FindViewById<TextView>(Resource.Id.Team2Target);

            _MatchStatusRelativeLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.MatchStatusRelativeLayout);
            _Toss = itemView.FindViewById<TextView>(Resource.Id.Toss);

            _ScorecardErrorMessage = itemView.FindViewById<TextView>(Resource.Id.ScorecardErrorMessage);

            // Question Two yes / no type
            _QuestionTwoLayout = itemView.FindViewById<LinearLayout>(Resource.Id.QuestionTwoLayout);

            _WhoWillWinText = itemView.FindViewById<TextView>(Resource.Id.WhoWillWinText);
            _TimeQuestionTwoUI = itemView.FindViewById<TextView>(Resource.Id.TimeQuestionTwoUI);
            _TimerIcon = itemView.FindViewById<ImageView>(Resource.Id.TimerIcon);


            _QuestionPercentageLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.QuestionPercentageLayout);

            _Team1FlagSeekBar = itemView.FindViewById<ImageView>(Resource.Id.Team1FlagSeekBar);
            _Team2FlagSeekBar = itemView.FindViewById<ImageView>(Resource.Id.Team2FlagSeekBar);

            _SeekBar = itemView.FindViewById<SeekBar>(Resource.Id.SeekBar);

            _LockMyAnswerSeek = itemView.FindViewById<Button>(Resource.Id.LockMyAnswerSeek);

            _ChancesText = itemView.FindViewById<TextView>(Resource.Id.ChancesText);

            // percent sign

            _AnswerPercentageLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.AnswerPercentageLayout);

            _AnswerChances = itemView.FindViewById<TextView>(Resource.Id.AnswerChances);
            _AnswerVoteText = itemView.FindViewById<TextView>(Resource.Id.AnswerVoteText);
            _AnswerTeamFlag = itemView.FindViewById<ImageView>(Resource.Id.AnswerTeamFlag);

            _LockedButton = itemView.FindViewById<Button>(Resource.Id.LockedButton);

            Reload();
        }

        /// <summary>
        /// Attaches the listeners and picks one of three displays: live scorecard(s), next fixture,
        /// or a message. Click handlers are added with +=, so each call adds one more subscription
        /// to the lock button and both radio buttons.
        /// </summary>
        public void Reload()
        {

            // With the empty catch below, a failing lookup (such as First() finding no match or
            // team) ends Reload silently and leaves the views partly updated.
            try
            {
                _SeekBar.SetOnSeekBarChangeListener(this);

                this._LockMyAnswerSeek.Click += new EventHandler(LockMyAnswerForMatch);

                this._Match1RadioButton.Click += MatchRadioButtonClick;
                this._Match2RadioButton.Click += MatchRadioButtonClick;
                DoNotShowQuestion();
                // Puts back the last seek position and hint. Setting Progress to a different value
                // also fires OnProgressChanged, which rewrites _SeekBarText.
                _SeekBar.Progress = _SeekBarValue;
                _ChancesText.Text = _SeekBarText;
                

                // Scorecards exist, so the question, message and table are hidden until
                // _UpdateScoreCard fills and shows them.
                if((ScoreCards.GetMyInstance().All != null) && (ScoreCards.GetMyInstance().All.Count >0))
                {
                    _QuestionTwoLayout.Visibility = ViewStates.Gone;
                    _ScorecardErrorMessage.Visibility = ViewStates.Gone;
                    _ChancesText.Visibility = ViewStates.Gone;
                    _ScoreTableLayout.Visibility = ViewStates.Gone;

                    // Builds the distinct match ids in ascending order. For example, scorecard
                    // rows for matches 12, 12, 7, 7 give [7, 12], so button 1 shows match 7 and
                    // button 2 shows match 12.
                    matchIds = ScoreCards.GetMyInstance().All.OrderBy(s => s.MatchID).Select(s => s.MatchID).Distinct().ToList();

                    // Only two selectors exist, so with more than two live matches only the two
                    // lowest ids can be chosen.
                    if(matchIds.Count > 1 )
                    {

                        // Each label is TeamID1's ShortName, then " v ", then TeamID2's ShortName,
                        // looked up through Matches and Teams for that match id.
                        _Match1RadioButton.Text = Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchIds[0]).First().TeamID1).First().ShortName + " v " + Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchIds[0]).First().TeamID2).First().ShortName;
                        _Match2RadioButton.Text = Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchIds[1]).First().TeamID1).First().ShortName + " v " + Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchIds[1]).First().TeamID2).First().ShortName;

                        _Match1RadioButton.Visibility = ViewStates.Visible;
                        _Match2RadioButton.Visibility = ViewStates.Visible;

                        this._RadioMatches.Visibility = ViewStates.Visible;

                        _UpdateScoreCard();
                        
                        
                    }
                    else
                    {

                        // With a single match there is nothing to choose, and _UpdateScoreCard
                        // uses matchIds[0].
                        _Match1RadioButton.Visibility = ViewStates.Gone;
                        _Match2RadioButton.Visibility = ViewStates.Gone;

                        this._RadioMatches.Visibility = ViewStates.Gone;

                        this._UpdateScoreCard();
                    }
                }
                else
                {

                    _Match1RadioButton.Visibility = ViewStates.Gone;
                    _Match2RadioButton.Visibility = ViewStates.Gone;

                    this._RadioMatches.Visibility = ViewStates.Gone;

                    // No scorecards yet, so the upcoming fixture is shown instead. A NextMatch()
                    // result of 0 is treated as no next match.
                    int nextMatchID = Matches.GetMyInstance().NextMatch();
                    if(nextMatchID != 0)
                    {
                        var match = Matches.GetMyInstance().All.Where(a => a.ID == Matches.GetMyInstance().NextMatch()).First();
                        // A team id of 0 marks a fixture whose teams are not known yet;
                        // CallToKnockOutService treats TeamID1 == 0 the same way.
                        if(match.TeamID1 != 0 && match.TeamID2 != 0)
                        {
                    
                            _Heading.Text = "Next Match";

                            _VsTextView.Visibility = ViewStates.Visible;
                            // For a fixture, TeamID1 is shown on the left and TeamID2 on the
                            // right. These assignments also give the seek bar its team names if it
                            // is used before a scorecard arrives.
                            _BatFirst = Teams.GetMyInstance().All.Where(a => a.ID == match.TeamID1).First();
                            _BatSecond = Teams.GetMyInstance().All.Where(a => a.ID == match.TeamID2).First();
                            _Team1NameTextView.Text = _BatFirst.ShortName;
                            _Team2NameTextView.Text = _BatSecond.ShortName;
                            // Shows the start time in local time: 12-hour time with an AM/PM
                            // designator, then the day name, day, month and year.
                            _ScorecardErrorMessage.Text =  match.Start.ToLocalTime().ToString("hh:mm tt dddd dd MM yyyy");
                            _ScorecardErrorMessage.Visibility = ViewStates.Visible;
                            
                            _ScoreTableLayout.Visibility = ViewStates.Gone;
                            _MatchStatusRelativeLayout.Visibility = ViewStates.Gone;
                            _MatchRRRandTargetRelativeLayout.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            // The fixture exists but its teams are unset, so only a message is
                            // shown and the "vs" label is hidden.
                            _ScorecardErrorMessage.Text = "Next match information not available.";
                            _ScorecardErrorMessage.Visibility = ViewStates.Visible;

                            _ScoreTableLayout.Visibility = ViewStates.Gone;
                            _MatchStatusRelativeLayout.Visibility = ViewStates.Gone;
                            _MatchRRRandTargetRelativeLayout.Visibility = ViewStates.Gone;
                            _VsTextView.Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        _ScorecardErrorMessage.Text = "No Next Match";
                        _ScorecardErrorMessage.Visibility = ViewStates.Visible;

                        _ScoreTableLayout.Visibility = ViewStates.Gone;
                        _MatchStatusRelativeLayout.Visibility = ViewStates.Gone;
                        _MatchRRRandTargetRelativeLayout.Visibility = ViewStates.Gone;
                        _VsTextView.Visibility = ViewStates.Gone;
                    }
                }
                
                
                

                
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Hides the question and answer areas before redrawing, so the other match's question or
        /// vote does not stay on screen. _UpdateScoreCard then shows the right one through
        /// _QuestionTwoDisplay.
        /// </summary>
        private void MatchRadioButtonClick(object sender, EventArgs e)
        {
            DoNotShowQuestion();
            DoNotShowAnswer();
            this._UpdateScoreCard();
        }

        /// <summary>
        /// Hides the prompt, countdown, hint and seek bar, but leaves _QuestionTwoLayout itself
        /// visible so the answer area or a message can still show.
        /// </summary>
        public void DoNotShowQuestion()
        {
           _Context.RunOnUiThread(()=>
               {
                  _WhoWillWinText.Visibility = ViewStates.Gone;
                  _TimeQuestionTwoUI.Visibility = ViewStates.Gone;
                  _TimerIcon.Visibility = ViewStates.Gone;
                  _ChancesText.Visibility = ViewStates.Gone;
                  _QuestionPercentageLayout.Visibility = ViewStates.Gone;
               });
           
        }

        /// <summary>
        /// Shows the question container with only a text line in the answer area. It is used for
        /// "no question yet" and for the expired-timer message.
        /// </summary>
        public void DoNotShowAnswer(string message)
        {
           _Context.RunOnUiThread(()=>
               {
                      _QuestionTwoLayout.Visibility = ViewStates.Visible;
                      _LockMyAnswerSeek.RequestFocus(FocusSearchDirection.Down);
                      _AnswerPercentageLayout.Visibility = ViewStates.Visible;
                      _AnswerChances.Visibility = ViewStates.Gone;
                      _AnswerTeamFlag.Visibility = ViewStates.Gone;
                      _LockedButton.Visibility = ViewStates.Gone;
                      _AnswerVoteText.Visibility = ViewStates.Visible;
                      _AnswerVoteText.Text = message;
               });
           
        }
        /// <summary>
        /// Keeps the answer container visible but hides everything inside it, leaving an empty slot
        /// under the question.
        /// </summary>
        public void DoNotShowAnswer()
        {
           _Context.RunOnUiThread(()=>
               {
                  _AnswerPercentageLayout.Visibility = ViewStates.Visible;
                  _AnswerChances.Visibility = ViewStates.Gone;
                  _AnswerTeamFlag.Visibility = ViewStates.Gone;
                  _LockedButton.Visibility = ViewStates.Gone;
                  _AnswerVoteText.Visibility = ViewStates.Gone;
               });
           
        }

        

        /// <summary>
        /// Makes the whole question area visible. Callers fill the question text, countdown and
        /// flags before or alongside this call.
        /// </summary>
        public void ShowQuestion()
        {
           _Context.RunOnUiThread(()=>
               {
                  _QuestionTwoLayout.Visibility = ViewStates.Visible;
                  _WhoWillWinText.Visibility = ViewStates.Visible;
                  _TimeQuestionTwoUI.Visibility = ViewStates.Visible;
                  _TimerIcon.Visibility = ViewStates.Visible;
                  _ChancesText.Visibility = ViewStates.Visible;
                  _QuestionPercentageLayout.Visibility = ViewStates.Visible;
               });
            
        }
        /// <summary>
        /// Only changes visibility; the percentage, vote text and flag must already have been
        /// filled by the caller.
        /// </summary>
        public void ShowAnswer()
        {
            _Context.RunOnUiThread(()=>
                {
                   _AnswerPercentageLayout.Visibility = ViewStates.Visible;
                   _AnswerChances.Visibility = ViewStates.Visible;
                   _AnswerTeamFlag.Visibility = ViewStates.Visible;
                   _AnswerVoteText.Visibility = ViewStates.Visible;
                   _LockedButton.Visibility = ViewStates.Visible;
                });
        }

        

        /// <summary>
        /// Works out the batting order from the first scorecard row of the match, using the toss
        /// winner and DecidedToBat. For example, with TeamID1=5, TeamID2=9 and toss winner 9
        /// choosing to bowl, _BatFirst is team 5 and _BatSecond is team 9. A toss winner matching
        /// neither id falls to the last branch: TeamID1 bats first.
        /// </summary>
        private void SetScoreCardFlags(int matchId)
        {
            // A TeamID1 of 0 means the fixture's teams are still unknown, so the knock-out lookup
            // tries to fill them in before the team lookups below.
            if(Matches.GetMyInstance().All.Where(a => a.ID == matchId).FirstOrDefault().TeamID1 == 0)
            {
                CallToKnockOutService();
            }
            //Get Tosswinningteam and bat first information from Scorecards table
            var listScoreCard = ScoreCards.GetMyInstance().All.Where(a => a.MatchID == matchId).ToList();


            if(listScoreCard[0].TossWinningTeam == Matches.GetMyInstance().All.Where(a => a.ID == matchId).First().TeamID1)
            {
                // using score cards
                if(listScoreCard[0].DecidedToBat == true)
                {
                    _BatFirst = Teams.GetMyInstance().All.Where(b => b.ID == listScoreCard[0].TossWinningTeam).First();
                    _BatSecond = Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchId).FirstOrDefault().TeamID2).FirstOrDefault();
                    _Context.RunOnUiThread(() => { _Toss.Text = _BatFirst.ShortName + " has won the toss and decided to bat first."; });
                }
                else
                {
                    _BatFirst = Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchId).First().TeamID2).First();
                    _BatSecond = Teams.GetMyInstance().All.Where(b => b.ID == listScoreCard[0].TossWinningTeam).First();
                    _Context.RunOnUiThread(() => { _Toss.Text = _BatSecond.ShortName + " has won the toss and decided to bowl first."; });
                }
            }
            else if (listScoreCard[0].TossWinningTeam == Matches.GetMyInstance().All.Where(a => a.ID == matchId).First().TeamID2)
            {
                if (listScoreCard[0].DecidedToBat == true)
                {
                    _BatFirst = Teams.GetMyInstance().All.Where(b => b.ID == listScoreCard[0].TossWinningTeam).First();
                    _BatSecond = Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchId).First().TeamID1).First();
                    _Context.RunOnUiThread(() => { _Toss.Text = _BatFirst.ShortName + " has won the toss and decided to bat first."; });
                }
                else
                {
                    _BatFirst = Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchId).First().TeamID1).First();
                    _BatSecond = Teams.GetMyInstance().All.Where(b => b.ID == listScoreCard[0].TossWinningTeam).First();
                    _Context.RunOnUiThread(() => { _Toss.Text = _BatSecond.ShortName + " has won the toss and decided to bowl first."; });
                }
            }
            else
            {
                _BatFirst = Teams.GetMyInstance().All.Where(b => b.ID == Matches.GetMyInstance().All.Where(a => a.ID == matchId).First().TeamID1).First();
                _BatSecond = Teams.GetMyInstance().All.Where(b => b.ID == listScoreCard[0].TossWinningTeam).First();
                _Context.RunOnUiThread(() => { _Toss.Text = _BatSecond.ShortName + " has won the toss and decided to bowl first."; });
            }

            // Flags are found by treating each team's Flag value as a drawable resource name in
            // this app's package.
            _Context.RunOnUiThread(() =>
            {
               _Heading.Text = "Live Match ScoreCard";
               _Team1NameTextView.Text = _BatFirst.ShortName;
               _Team2NameTextView.Text = _BatSecond.ShortName;
               _Team1Flag.SetImageResource(_Context.Resources.GetIdentifier(_BatFirst.Flag, "drawable", _Context.PackageName));
               _Team2Flag.SetImageResource(_Context.Resources.GetIdentifier(_BatSecond.Flag, "drawable", _Context.PackageName));
            });

            
        }


        /// <summary>
        /// Lock-button handler. Without internet it shows a dialog and changes nothing. With
        /// internet, an open window sends the seek-bar choice to the server; a closed window marks
        /// the question expired locally.
        /// </summary>
        private void LockMyAnswerForMatch(object sender, EventArgs e)
        {
             if (!InternetConnectionCheck.InternetIsAvailable(_Context))
             {
            //// alert here
                 var builder = new AlertDialog.Builder(_Context);
                 builder.SetTitle("Oops")
                  .SetMessage("Please connect to the internet to answer.")
                  .SetCancelable(true)
                  .SetNeutralButton("Ok", (s, c) => { builder.Dispose(); });

                 builder.Create().Show();

             }
             else
             {

                 // Once the server takes the answer, the question's Timer is set to "00:00:00"
                 // and saved, and _QuestionTwoDisplay stops offering this question again.
                 if(_Difference > TimeSpan.Zero)
                 {
                   _Difference = TimeSpan.Zero;
                   _QuestionTwoTimer.Stop();

                   Answer2 answer2 = Answer2.GetMyInstance();
                   
                   answer2.MatchID = Question2.GetMyInstance().MatchID;
                   answer2.Epoch = Question2.GetMyInstance().Epoch;
                   // Maps the seek bar to a team and a percentage. For example, 20 gives _BatFirst
                   // with 100 - 20 = 80, and 70 gives _BatSecond with 70. Exactly 50 gives
                   // _BatSecond with 50, which is then shown as the undecided answer.
                   if (this._SeekBarValue < 50)
                   {
                        answer2.AnswerTeamID = _BatFirst.ID;
                        answer2.Chances = Convert.ToSingle((100 - this._SeekBarValue));

                   }
                   else
                   {
                        answer2.AnswerTeamID = _BatSecond.ID;
                        answer2.Chances = Convert.ToSingle(this._SeekBarValue);
                   }

                  

                   // A value of 50 means undecided, so that branch shows no team flag even though
                   // AnswerTeamID holds _BatSecond.
                   if (answer2.Chances != 50)
                   {
                     _Context.RunOnUiThread(()=>
                         {
                           _TimeQuestionTwoUI.Text = "00:00:00";
                         _QuestionPercentageLayout.Visibility = ViewStates.Gone;
                         _ChancesText.Visibility = ViewStates.Gone;


                         _AnswerPercentageLayout.Visibility = ViewStates.Visible;
                         _AnswerChances.Visibility = ViewStates.Visible;
                         _AnswerVoteText.Visibility = ViewStates.Visible;
                         _AnswerTeamFlag.Visibility = ViewStates.Visible;
                         _AnswerChances.Text = (answer2.Chances).ToString() + " %";
                          _AnswerVoteText.Text = "You voted for " + Teams.GetMyInstance().All.Where(a => a.ID == answer2.AnswerTeamID).FirstOrDefault().Name.ToString();
                          _AnswerTeamFlag.SetImageResource(_Context.Resources.GetIdentifier(Teams.GetMyInstance().All.Where(a => a.ID == answer2.AnswerTeamID).FirstOrDefault().Flag, "drawable", _Context.PackageName));
                          _LockedButton.Visibility = ViewStates.Visible;

                         // The seek state is reset to the middle so the next question starts
                         // undecided. This happens inside the posted UI action, after the answer
                         // values above were already taken.
                         _SeekBarValue = 50;
                         _SeekBarText = "It's a 50-50% chance.";
                         _ChancesText.Text = _SeekBarText;
                         _ChancesText.Visibility = ViewStates.Gone;
                         });
                       
                   }
                   else
                   {
                       _Context.RunOnUiThread(()=>
                           {
                               _TimeQuestionTwoUI.Text = "00:00:00";
                            _QuestionPercentageLayout.Visibility = ViewStates.Gone;
                            _ChancesText.Visibility = ViewStates.Gone;

                            _AnswerPercentageLayout.Visibility = ViewStates.Visible;
                            _AnswerChances.Visibility = ViewStates.Visible;
                            _AnswerVoteText.Visibility = ViewStates.Visible;
                            _AnswerTeamFlag.Visibility = ViewStates.Visible;
                            _AnswerChances.Text = answer2.Chances.ToString() + " %";
                            _AnswerVoteText.Text = "You think any team can win.";
                            _AnswerTeamFlag.Visibility = ViewStates.Gone;
                            _LockedButton.Visibility = ViewStates.Visible;


                            _SeekBarValue = 50;
                            _SeekBarText = "It's a 50-50% chance.";
                            _ChancesText.Text = _SeekBarText;
                            _ChancesText.Visibility = ViewStates.Gone;
                           });
                      
                   }

                  
                   // Builds the request from the shared Answer2 instance plus the current user's
                   // id.
                   var requestBody = new ResponseDataContract
                   {
                            MatchID = answer2.MatchID,
                            UserID = User.GetMyInstance().ID,
                            QuestionID = answer2.QuestionID,
                            Response = answer2.AnswerTeamID,
                            Epoch = answer2.Epoch,
                            Chances = answer2.Chances
                   };

                   // TakemyAnswer returns its result directly, so the click handler waits for it
                   // before the local save below.
                   var ws = new TakeMyAnswerWebService(_Context);

                   // The answer is only written to the local DB after the server accepts it. If
                   // sending fails, nothing is saved and the question stays open, so the next
                   // refresh offers it again.
                   if (ws.TakemyAnswer(requestBody) == true)
                   {
                            Question2.GetMyInstance().Timer = "00:00:00";
                            Question2.GetMyInstance().UpdateQuestion2InDB();
                            if (answer2.UpdateAnswer2InDB() == true)
                            {
                                _Difference = TimeSpan.Zero;
                            }
                   }

                   
                   
                 }
                 else
                 {
                     // The window has already closed (_Difference is zero), so the question is
                     // closed locally without contacting the server and the expiry message is
                     // shown.
                     Question2.GetMyInstance().Timer = "00:00:00";

                     Question2.GetMyInstance().UpdateQuestion2InDB();
                     _Difference = TimeSpan.Zero;
                     _QuestionTwoTimer.Stop();
                     this.DoNotShowQuestion();
                     this.DoNotShowAnswer("Oops! Your timer has expired. Wait untill we ask you again.");
                 }
             }
        }

        /// <summary>
        /// Elapsed handler of the 15-second timer. It runs on a thread-pool thread, which is why
        /// the view changes in _UpdateScoreCard are posted to the UI thread.
        /// </summary>
        public void UpdateLiveScoreCard(object sender, ElapsedEventArgs e)
        {
            _UpdateScoreCard();
        }

        /// <summary>
        /// Reads the live scorecards, fills in the score table for the selected match, and then
        /// refreshes the question area. It uses the matchIds Reload filled, or fills them when
        /// the scorecards arrived after Reload.
        /// </summary>
        private void _UpdateScoreCard()
        {
            // Both innings are assigned on every path through the branches below, before the
            // posted UI code reads them.
            ScoreCard firstInnings;
            ScoreCard secondInnings;

            if (((ScoreCards.GetMyInstance().All != null) && (ScoreCards.GetMyInstance().All.Count > 0)))
            {
                // matchIds is still null only when Reload found no scorecards, meaning they
                // arrived after the tab was first shown.
                if (matchIds == null)
                {
                    matchIds = ScoreCards.GetMyInstance().All.OrderBy(s => s.MatchID).Select(s => s.MatchID).Distinct().ToList();
                    // The next-match message Reload showed gives way to the scorecard.
                    _Context.RunOnUiThread(() =>
                    {
                        _ScorecardErrorMessage.Visibility = ViewStates.Gone;
                        _VsTextView.Visibility = ViewStates.Visible;
                    });
                }
                // With two or more matches, the checked selector decides which one is drawn. If
                // neither button is checked, the second id is used.
                if (matchIds.Count > 1)
                {

                    if (this._Match1RadioButton.Checked == true)
                    {
                        
                        SetScoreCardFlags(matchIds[0]);
                       
                        // Each innings is the scorecard row of the given batting team within the
                        // selected match; if no such row exists, the result is null.
                        firstInnings = ScoreCards.GetMyInstance().All.Where(a => a.TeamId == _BatFirst.ID && a.MatchID == matchIds[0]).FirstOrDefault();
                        secondInnings = ScoreCards.GetMyInstance().All.Where(a => a.TeamId == _BatSecond.ID && a.MatchID == matchIds[0]).FirstOrDefault();


                         _QuestionTwoDisplay(matchIds[0]);

                        
                    }
                    else
                    {

                        SetScoreCardFlags(matchIds[1]);

                        
                        firstInnings = ScoreCards.GetMyInstance().All.Where(a => a.TeamId == _BatFirst.ID && a.MatchID == matchIds[1]).FirstOrDefault();
                        secondInnings = ScoreCards.GetMyInstance().All.Where(a => a.TeamId == _BatSecond.ID && a.MatchID == matchIds[1]).FirstOrDefault();

                        _QuestionTwoDisplay(matchIds[1]);
                        
                    }

                }
                else
                {
                    SetScoreCardFlags(matchIds[0]);

                    
                    // With a single match, rows are matched by team id only, without filtering on
                    // the match id.
                    firstInnings = ScoreCards.GetMyInstance().All.Where(a => a.TeamId == _BatFirst.ID).FirstOrDefault();
                    secondInnings = ScoreCards.GetMyInstance().All.Where(a => a.TeamId == _BatSecond.ID).FirstOrDefault();

                    _QuestionTwoDisplay(matchIds[0]);

                }

                // The first batting side's values are written directly. The second side's cells
                // stay empty until a scorecard row exists for it.
                _Context.RunOnUiThread(() =>
                    {
                        _ScoreTableLayout.Visibility = ViewStates.Visible;
                        _MatchStatusRelativeLayout.Visibility = ViewStates.Visible;

                        _Team1Wickets.Text = firstInnings.Out.ToString();
                        _Team2Wickets.Text = (secondInnings != null) ? secondInnings.Out.ToString() : string.Empty;

                        _Team1Overs.Text = firstInnings.Overs.ToString();
                        _Team2Overs.Text = (secondInnings != null) ? secondInnings.Overs.ToString() : string.Empty;

                        _Team1Runs.Text = firstInnings.Runs.ToString();
                        _Team2Runs.Text = (secondInnings != null) ? secondInnings.Runs.ToString() : string.Empty;

                        _Team1RunRate.Text = firstInnings.RunRate.ToString();
                        _Team2RunRate.Text = (secondInnings != null) ? secondInnings.RunRate.ToString() : string.Empty;

                    });

                _Context.RunOnUiThread(() =>
                {
                    _ScoreTableLayout.Visibility = ViewStates.Visible;
                });

                // Target and required run rate are shown only once the side batting second has a
                // scorecard row; otherwise their row is hidden.
                if (secondInnings != null)
                {
                    _Context.RunOnUiThread(() =>
                            {

                                _Team2Target.Text = "Target: " + secondInnings.Target.ToString();
                                _Team2RRunRate.Text = "RRR: " + secondInnings.RRR.ToString();
                                _MatchRRRandTargetRelativeLayout.Visibility = ViewStates.Visible;
                            });
                }
                else
                {
                    _Context.RunOnUiThread(() =>
                         {
                             _MatchRRRandTargetRelativeLayout.Visibility = ViewStates.Gone;
                         });
                }

            }
            
        }

       

        /// <summary>
        /// Picks one of three question states for the match. An open question (Timer not
        /// "00:00:00") recomputes the time left, starts the countdown and shows the seek bar.
        /// Otherwise a stored answer for this match is shown. Otherwise a "no question yet" message
        /// appears.
        /// </summary>
        private void _QuestionTwoDisplay(int matchId)
        {

            // The 15-second timer thread calls this too, so the change goes through RunOnUiThread.
            _Context.RunOnUiThread(() => { _QuestionTwoLayout.Visibility = ViewStates.Visible; });

            // "00:00:00" in Question2.Timer marks a question that is closed, either answered or
            // expired.
            if (Question2.GetMyInstance().MatchID == matchId && Question2.GetMyInstance().Timer != "00:00:00")
            {


                // Each 15-second refresh recomputes the time left from the stored deadline, which
                // corrects any drift in the 1-second countdown. If the deadline has passed the
                // value is negative; the next tick then zeroes it and stops the timer, and the
                // lock button treats it as expired.
                _Difference = TimerCalculation(Question2.GetMyInstance().Timer, Question2.GetMyInstance().Timestamp).Value;
                
                _QuestionTwoTimer.Start();

                _Context.RunOnUiThread(()=>
                    {
                      // Puts back the user's seek position and hint, so a refresh keeps the
                      // position the user dragged to.
                      _ChancesText.Text = _SeekBarText;
                      _SeekBar.Progress = _SeekBarValue;
                      _WhoWillWinText.Text = Question2.GetMyInstance().Text;
                      _TimeQuestionTwoUI.Text = _Difference.ToString(@"hh\:mm\:ss");
                      // Seek-bar flags come from _BatFirst (left) and _BatSecond (right), which
                      // SetScoreCardFlags has just set for this match.
                      _Team1FlagSeekBar.SetImageResource(_Context.Resources.GetIdentifier(_BatFirst.Flag, "drawable", _Context.PackageName));
                      _Team2FlagSeekBar.SetImageResource(_Context.Resources.GetIdentifier(_BatSecond.Flag, "drawable", _Context.PackageName));
                    });
                
                this.ShowQuestion();
                DoNotShowAnswer();


            }
            else if (Answer2.GetMyInstance().MatchID == matchId)
            {

                
                // Chances of 50 is the stored form of "any team can win", so in that case no team
                // is named and the flag is hidden.
                if (Answer2.GetMyInstance().Chances != 50)
                {

                    _Context.RunOnUiThread(()=>
                        {
                              _ChancesText.Text = "";

                              _TimeQuestionTwoUI.Text = "00:00:00";
                              _AnswerChances.Text = (Answer2.GetMyInstance().Chances).ToString() + " %";
                              _AnswerVoteText.Text = "You voted for " + Teams.GetMyInstance().All.Where(a => a.ID == Answer2.GetMyInstance().AnswerTeamID).FirstOrDefault().Name.ToString();
                              _AnswerTeamFlag.SetImageResource(_Context.Resources.GetIdentifier(Teams.GetMyInstance().All.Where(a => a.ID == Answer2.GetMyInstance().AnswerTeamID).FirstOrDefault().Flag, "drawable", _Context.PackageName));
                              _AnswerTeamFlag.Visibility = ViewStates.Visible;
                        });
                  
                }
                else
                {
                    _Context.RunOnUiThread(()=>
                        {
                             _ChancesText.Text = "";
                             _TimeQuestionTwoUI.Text = "00:00:00";

                             _AnswerChances.Text = Answer2.GetMyInstance().Chances.ToString() + " %";
                             _AnswerVoteText.Text = "You think any team can win";
                             _AnswerTeamFlag.Visibility = ViewStates.Gone;
                        });
                    
                }
                ShowAnswer();
                DoNotShowQuestion();
            }
            else
            {
                // No question and no answer exist for this match, so only the message line is
                // shown.
                DoNotShowAnswer("Oops! You have no question yet.");
                
            }

           
        }

        // Timer
        public void UpdateQuestionForMatchTimer(object sender, ElapsedEventArgs e)
        {

            // One tick equals one second, matching the 1000 ms interval set in the constructor.
            TimeSpan oneSecond = new TimeSpan(0, 0, 1);

            // For example, at 00:00:02 one tick shows 00:00:01. The next tick reaches zero, stops
            // the timer, shows 00:00:00 and leaves _Difference at zero.
            _Difference = _Difference.Subtract(oneSecond);

            if (_Difference <= TimeSpan.Zero)
            {
                // Runs on a thread-pool thread. Resetting _Difference to zero here is what makes
                // LockMyAnswerForMatch take its expired branch.
                if (_QuestionTwoTimer != null)
                {
                    _QuestionTwoTimer.Stop();
                }
                // The view is null until LoadLayout runs, and this timer is already enabled by the
                // constructor.
                if (_TimeQuestionTwoUI != null)
                    _Context.RunOnUiThread(() => { _TimeQuestionTwoUI.Text = "00:00:00"; });

                _Difference = TimeSpan.Zero;
                return;
            }

            if (_TimeQuestionTwoUI != null)
                _Context.RunOnUiThread(() => { _TimeQuestionTwoUI.Text = _Difference.ToString(@"hh\:mm\:ss"); });

        }


        /// <summary>
        /// Returns the deadline (timeStamp plus the "hh:mm:ss" duration) minus the local
        /// DateTime.Now. For example, "00:10:00" with a timestamp three minutes ago gives seven
        /// minutes. timeStamp must have a value, and the string needs at least three numeric parts.
        /// </summary>
        public TimeSpan? TimerCalculation(string timerString, DateTime? timeStamp)
        {

            // Split timer string to get respective timings in hours, minutes and seconds
            string[] timings = timerString.Split(":".ToCharArray(), timerString.Length);

            // Hours, minutes and seconds are the first three parts of the split string;
            // Convert.ToInt32 throws on parts that are not numbers.
            TimeSpan questionTimerValue = new TimeSpan(Convert.ToInt32(timings[0]), Convert.ToInt32(timings[1]), Convert.ToInt32(timings[2]));

            return timeStamp.Value.Add(questionTimerValue) - DateTime.Now;
        }

        // SeekBar Listener

        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // Runs for both user drags and programmatic Progress changes, so the value and text
            // always follow the bar. For example, 30 gives "70% chances <BatFirst name> will win."
            // and 80 gives "80% chances <BatSecond name> will win."
            _SeekBarValue = progress;
            this._ChancesText.Visibility = ViewStates.Visible;
            if (this._SeekBarValue < 50)
            {
                // Negating the value and adding 100 is 100 - value, the first batting team's
                // share; the team name requires _BatFirst to be set.
                this._SeekBarText = ((this._SeekBarValue * (-1)) + 100).ToString() + "% chances " + this._BatFirst.Name + " will win.";


            }
            else if (this._SeekBarValue > 50)
            {
                this._SeekBarText = this._SeekBarValue.ToString() + "% chances " + this._BatSecond.Name + " will win.";
            }
            else
            {
                this._SeekBarText = "Not sure. It's a 50-50% chance.";
            }
            this._ChancesText.Text = this._SeekBarText;
        }

        /// <summary>
        /// Required by SeekBar.IOnSeekBarChangeListener; touch start needs no handling because
        /// OnProgressChanged does the work.
        /// </summary>
        public void OnStartTrackingTouch(SeekBar seekBar)
        {

        }

        /// <summary>
        /// Required by the listener interface; nothing is done when the drag ends.
        /// </summary>
        public void OnStopTrackingTouch(SeekBar seekBar)
        {
        }

        /// <summary>
        /// Checks three fixed match ids in Matches; each one counts when it is present with a
        /// MatchStatus other than -1. If any counts, it asks the server for every match whose
        /// TeamID1 is still 0. Returned teams are written into those matches and reported to Teams
        /// as moving on, and all other teams as not moving on.
        /// </summary>
        private void CallToKnockOutService()
        {
            var ws = new KnockOutMatchesWebService(_Context);

            Match knockOutMatch = Matches.GetMyInstance().All.Where(a => (a.MatchStatus !=-1 || a.MatchStatus == null) && a.ID == 186878).FirstOrDefault();

            bool isLeagueStageFinished = false;

            if(knockOutMatch != null)
            {
                isLeagueStageFinished = true;
            }

            knockOutMatch = Matches.GetMyInstance().All.Where(a => (a.MatchStatus !=-1 || a.MatchStatus == null) && a.ID == 186882).FirstOrDefault();

            bool isQuarterFinalsFinished = false;

            if(knockOutMatch != null)
            {
                isQuarterFinalsFinished = true;
            }

            knockOutMatch = Matches.GetMyInstance().All.Where(a => (a.MatchStatus !=-1 || a.MatchStatus == null) && a.ID == 186884).FirstOrDefault();

            bool isSemiFinalsFinished = false;

            if(knockOutMatch != null)
            {
                isSemiFinalsFinished = true;
            }



            List<MatchDataContract> matchContractList = new List<MatchDataContract>();
            // The request carries a comma-joined id list such as "301,302". It is skipped when no
            // match has TeamID1 == 0, so matchContractList stays empty and nothing changes.
            if (isLeagueStageFinished || isQuarterFinalsFinished || isSemiFinalsFinished)
            {
                
                var matchIds = string.Join(",",Matches.GetMyInstance().All.Where(a => a.TeamID1 == 0).Select(a => a.ID).ToList());
                if(!string.IsNullOrEmpty(matchIds))
                {
                    matchContractList =  ws.GetMatches(matchIds);
                }
            }

            List<int> teamWon = new List<int>();
            List<int> teamLoss = new List<int>();
            // A null or empty server result leaves Matches and Teams untouched.
            if(matchContractList != null && matchContractList.Count > 0)
            {
                // Any team placed into a returned fixture counts as going through. Every other
                // team in Teams is recorded as not going through, once some fixture is filled.
                foreach (var matchObj in Matches.GetMyInstance().All)
                {
                    var matchContract = matchContractList.Where(a => a.MatchID == matchObj.ID).FirstOrDefault();

                    // A fixture with either team still undecided is skipped, as in KnockOutService.
                    if(matchContract != null && matchContract.Team1 != null && matchContract.Team2 != null)
                    {
                        // Writes the server's team ids onto the Match objects held by Matches, so
                        // later lookups in this class see the filled fixture.
                        matchObj.TeamID1 = matchContract.Team1.Value;
                        matchObj.TeamID2 = matchContract.Team2.Value;
                        teamWon.Add(matchObj.TeamID1);
                        teamWon.Add(matchObj.TeamID2);
                    }
                }

                foreach(var team in Teams.GetMyInstance().All)
                {
                    // The Count check means teams are marked as not going through only when at
                    // least one fixture was filled.
                    if(teamWon.Count > 0 && !teamWon.Contains(team.ID))
                    {
                        teamLoss.Add(team.ID);
                    }
                    
                }

                // Both lists go to Teams, where any team in teamWon is passed to MovedToNextRound
                // and every other team to NotMovedToNextRound.
                Teams.GetMyInstance().MovedToNextRound(teamWon);
                Teams.GetMyInstance().NotMovedToNextRound(teamLoss);
            }
           
            
        }
                

#endregion
    }
}
