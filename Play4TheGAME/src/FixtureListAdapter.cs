/*
 * Feeds a ListView with one row per match, reading every value straight from the shared Matches
 * and Teams singletons each time a row is bound, so the adapter keeps no copy of the data. Count
 * and GetItemId index Matches.GetMyInstance().All by position. GetView fills a recycled or newly
 * inflated FixtureListItem row with result markers, a live badge, alternating light and dark
 * styling, the match number, the local start time, and both teams' flags and short names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using BLL_Play4TheGAME;

namespace Play4TheGAME
{
    public class FixtureListAdapter : BaseAdapter
    {
        Context _Context;
        int _DeviceWidth;
        int _DeviceHeight;

        public FixtureListAdapter(Context context)
        {
            _Context = context;

            _DeviceWidth = _Context.Resources.DisplayMetrics.WidthPixels;
            _DeviceHeight = _Context.Resources.DisplayMetrics.HeightPixels;
        }

        ~FixtureListAdapter()
        {
            _Context = null;
        }

        /// <summary>
        /// Always returns null; a row is identified through GetItemId, which gives the match ID
        /// rather than the position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // Position is an index into the same list that Count measures, so any position from 0
            // to Count-1 maps to that match's ID.
            return Matches.GetMyInstance().All[position].ID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Any exception while binding is swallowed by the empty catch at the end, and the row
            // is returned as filled so far. A failed lookup therefore leaves a partly bound view
            // instead of ending the list.
            try
            {
                // Android passes a previously used row in convertView when one can be recycled. A
                // new row is inflated only when none is given, with attachToRoot false because the
                // ListView adds the row itself.
                if (convertView == null)
                {
                    convertView = LayoutInflater.From(_Context).Inflate(Resource.Layout.FixtureListItem, parent, false);
                }

                var relLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.rel);
                var img1 = convertView.FindViewById<ImageView>(Resource.Id.image);
                var team1 = convertView.FindViewById<TextView>(Resource.Id.Team1Name);
                var team2 = convertView.FindViewById<TextView>(Resource.Id.Team2Name);
                var venue = convertView.FindViewById<TextView>(Resource.Id.Venue);
                var teamVs = convertView.FindViewById<TextView>(Resource.Id.TeamVS);
                var matchNo = convertView.FindViewById<TextView>(Resource.Id.NoText);
                var img2 = convertView.FindViewById<ImageView>(Resource.Id.image2);
                var imgTeam1Status = convertView.FindViewById<ImageView>(Resource.Id.imageTeam1Status);
                var imgTeam2Status = convertView.FindViewById<ImageView>(Resource.Id.imageTeam2Status);
                var imgLive = convertView.FindViewById<ImageView>(Resource.Id.imageLive);

                // A MatchStatus of -1 hides both markers, and 0 shows both. Any other value is
                // taken as the ID of the team to mark, TeamID1 on the team 1 marker and TeamID2 on
                // the team 2 marker.
                switch (Matches.GetMyInstance().All[position].MatchStatus)
                {
                    case -1:
                        imgTeam1Status.Visibility = ViewStates.Gone;
                        imgTeam2Status.Visibility = ViewStates.Gone;
                        break;
                    case 0:
                        imgTeam1Status.Visibility = ViewStates.Visible;
                        imgTeam2Status.Visibility = ViewStates.Visible;
                        break;
                    default:
                        if (Matches.GetMyInstance().All[position].MatchStatus == Matches.GetMyInstance().All[position].TeamID1 && Matches.GetMyInstance().All[position].TeamID1 != 0)
                        {
                            imgTeam1Status.Visibility = ViewStates.Visible;
                            imgTeam2Status.Visibility = ViewStates.Gone;
                        }
                        else  if (Matches.GetMyInstance().All[position].MatchStatus == Matches.GetMyInstance().All[position].TeamID2 && Matches.GetMyInstance().All[position].TeamID2 != 0)
                        {
                            imgTeam1Status.Visibility = ViewStates.Gone;
                            imgTeam2Status.Visibility = ViewStates.Visible;
                        }
                        break;
                }


                List<int> matchIds = Matches.GetMyInstance ().LiveMatch ();
                // Reset first because a recycled row may still show the badge from the match it
                // held before. It becomes visible only if this match's ID is among the IDs that
                // LiveMatch returns.
                imgLive.Visibility = ViewStates.Gone;
                foreach (int matchid in matchIds) {
                    if(Matches.GetMyInstance ().All[position].ID==matchid)
                        imgLive.Visibility = ViewStates.Visible;
                }


                // Rows alternate by index. Positions 0, 2 and 4 get the translucent white
                // background with black text and white-variant icons, and positions 1, 3 and 5 get
                // the translucent black background with white text. Every colour and image is set
                // in both branches, so a recycled row never keeps the other style.
                if (position % 2 == 0)//Odd - white
                {
                    relLayout.Background = new ColorDrawable(Color.ParseColor("#88ffffff"));
                    team1.SetTextColor(Color.Black);
                    team2.SetTextColor(Color.Black);
                    venue.SetTextColor(Color.Black);
                    teamVs.SetTextColor(Color.Black);
                    matchNo.SetTextColor(Color.Black);
                    imgTeam1Status.SetImageResource(Resource.Drawable.whiterightTriangle);
                    imgTeam2Status.SetImageResource(Resource.Drawable.whiterightTriangle);
                    imgLive.SetImageResource(Resource.Drawable.live);
                }
                else//Even - dark
                {
                    relLayout.Background = new ColorDrawable(Color.ParseColor("#88000000"));
                    team1.SetTextColor(Color.White);
                    team2.SetTextColor(Color.White);
                    venue.SetTextColor(Color.White);
                    teamVs.SetTextColor(Color.White);
                    matchNo.SetTextColor(Color.White);
                    imgTeam1Status.SetImageResource(Resource.Drawable.blackrightTriangle);
                    imgTeam2Status.SetImageResource(Resource.Drawable.blackrightTriangle);
                    imgLive.SetImageResource(Resource.Drawable.Live1);
                }

                //Match No
                matchNo.Text = Matches.GetMyInstance().All[position].MatchNo;

                //Time
                venue.Text = Matches.GetMyInstance().All[position].Start.ToLocalTime().ToString("dd-MM-yyyy hh:mm tt");

                //Flag1
                if (Matches.GetMyInstance().All[position].TeamID1 != 0)
                {
                    // Team 1's ID decides both sides. When it is set, each team's Flag is resolved
                    // as a drawable resource name in this package and its ShortName is shown. When
                    // it is 0, both sides show the torch image and "TBD", whatever TeamID2 holds.
                    // A team ID missing from Teams makes FirstOrDefault return null, and the
                    // exception from the property access ends binding in the catch below.
                    img1.SetImageResource(_Context.Resources.GetIdentifier(Teams.GetMyInstance().All.Where(a => a.ID == Matches.GetMyInstance().All[position].TeamID1).FirstOrDefault().Flag, "drawable", _Context.PackageName));
                    team1.Text = Teams.GetMyInstance().All.Where(a => a.ID == Matches.GetMyInstance().All[position].TeamID1).FirstOrDefault().ShortName;

                    team2.Text = Teams.GetMyInstance().All.Where(a => a.ID == Matches.GetMyInstance().All[position].TeamID2).FirstOrDefault().ShortName;
                    img2.SetImageResource(_Context.Resources.GetIdentifier(Teams.GetMyInstance().All.Where(a => a.ID == Matches.GetMyInstance().All[position].TeamID2).FirstOrDefault().Flag, "drawable", _Context.PackageName));
                }
                else
                {
                    img1.SetImageResource(Resource.Drawable.Play4TheGame_Torch);
                    img2.SetImageResource(Resource.Drawable.Play4TheGame_Torch);
                    team1.Text = "TBD";
                    team2.Text = "TBD";
                }
            }
            catch { }
            // Returned whether or not binding finished.
            return convertView;
        }

        public override int Count
        {
            get
            {
                // Read live on each call, so the row count follows the Matches list whenever the
                // ListView next asks for it.
                return Matches.GetMyInstance().All.Count;
            }
        }
    }
}
