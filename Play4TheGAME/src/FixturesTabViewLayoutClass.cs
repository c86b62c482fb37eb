/*
 * Hosts the fixtures tab. LoadFixtureLayout finds the FixtureList ListView in the inflated tab
 * view and then calls Reload. Reload attaches a fresh FixtureListAdapter and scrolls to the first
 * live match. Reload uses the ListView that LoadFixtureLayout stores, so that method must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Media;
using Android.Views;
using Android.OS;
using Android.Animation;
using Android.Views.Animations;
using Android.Runtime;

using Xamarin.Facebook;
using Xamarin.Facebook.Model;
using Xamarin.Facebook.Widget;

using Task = System.Threading.Tasks.Task;
using Environment = System.Environment;
using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;

namespace Play4TheGAME
{
    public class FixturesTabViewLayoutClass
    {
        Activity _Context;
        ListView _ListView;
        public FixturesTabViewLayoutClass(Activity context)
        {
            _Context = context;
        }


        ~FixturesTabViewLayoutClass()
        {
            _Context = null;

            if (_ListView != null)
                _ListView.Adapter = null;

            _ListView = null;
        }

        public void LoadFixtureLayout(View itemView)
        {
            _ListView = itemView.FindViewById<ListView>(Resource.Id.FixtureList);

            Reload();
        }

        public void Reload()
        {
            try
            {
                // A new adapter each time makes the list rebuild every row from the current
                // Matches data.
                _ListView.Adapter = new FixtureListAdapter(_Context);
                //Scroll the list view to Live Match
                List<int> matchIds = Matches.GetMyInstance().LiveMatch();
                // Only the first live match ID is used. Its index in Matches.All is the same index
                // the adapter binds, so SetSelection moves the list to that match's row.
                if (matchIds.Count > 0) 
                {
                    var matchObj =Matches.GetMyInstance().All.Where(a=>a.ID==matchIds[0]).FirstOrDefault();
                    if(matchObj!=null)
                        _ListView.SetSelection(BLL_Play4TheGAME.Matches.GetMyInstance().All.IndexOf(matchObj));
                }
            }
            catch (Exception ex)
            { Console.WriteLine("Fixtures:"+ex.Message); }
        }
    }
}
