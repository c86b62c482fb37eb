/*
 * Runs a tutorial screen that changes a single instruction text each time the main layout is
 * tapped, then opens TabActivity and closes itself. OnCreate shows an intro text and wires the tap
 * handler. The handler calls showNextInstruction first and increments count afterwards, so each
 * tap shows the text for the current count.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.PM;

namespace Play4TheGAME
{
    [Activity(Label = "TutorialActivity")]
    public class TutorialActivity : Activity
    {
        /// <summary>
        /// Counts the taps handled so far; showNextInstruction reads it before the handler
        /// increments it.
        /// </summary>
        private int count = 0;
        private TextView _Instructions = null;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Tutorial);
            ActionBar.Hide();
            TextView textSkip = FindViewById<TextView>(Resource.Id.textSkip);
            _Instructions = FindViewById<TextView>(Resource.Id.txtInstructions);
            ViewGroup layoutMain = FindViewById<ViewGroup>(Resource.Id.layoutMain);
            // Both text views load their own typeface object from the same asset file.
            _Instructions.Typeface = Android.Graphics.Typeface.CreateFromAsset(Assets, "OpenSans_Regular.ttf");
            textSkip.Typeface = Android.Graphics.Typeface.CreateFromAsset(Assets, "OpenSans_Regular.ttf");
            _Instructions.Text = "A game where you get to test your vast knowledge of cricket while watching a live match.\n";
            // Order matters here: the first tap runs with count 0, so it replaces the OnCreate
            // intro with the count 0 text, and only then is count raised to 1.
            layoutMain.Click += delegate
            {
                showNextInstruction();
                count++;
            };
        }

        /// <summary>
        /// Counts 0 through 6 each pick one of seven texts. The eighth tap arrives with count 7 and
        /// reaches the else branch.
        /// </summary>
        private void showNextInstruction()
        {
            if (count == 0)
            {
                _Instructions.Text = "It’s simple. \nYou have to predict two these things really…";
            }
            else if (count == 1)
            {
                _Instructions.Text = "1. Who will win the World Cup this year?\n2. Who will win the current live match?\n";
            }
            else if (count == 2)
            {
                _Instructions.Text = "You will get these questions at various times throughout the world cup series.";
            }
            else if (count == 3)
            {
                _Instructions.Text = "But remember these questions come with a time limit… so answer quickly!";
            }
            else if (count == 4)
            {
                _Instructions.Text = "How to get more scores?\nWell the better your predictions are & the more consistent your answers are, the more score you have & the better world ranking you get!\n";
            }
            else if (count == 5)
            {
                _Instructions.Text = "So Keep Calm\nEnjoy Cricket\n& Make Your Predictions Come Alive!";
            }
            else if (count == 6)
            {
                _Instructions.Text = "Oh one last thing… to see what others think go to predictions.example & see the live poll results.";
            }
            else
            {
                Intent main = new Intent(this, typeof(TabActivity));
                StartActivity(main);
                // Finish removes this activity, so Back from TabActivity does not return to the
                // tutorial.
                Finish();
            }

        }
    }

}
