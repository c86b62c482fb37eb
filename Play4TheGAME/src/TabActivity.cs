/*
 * Main tabbed screen. Four action-bar tabs are kept in step with a ViewPager, whose pages are
 * inflated by the nested MainAdapter and filled by four tab layout objects created once in
 * OnCreate. The optional "redirectTo" extra picks the start page: any value other than
 * "HomeTabView" opens the question page (1), and a missing value or "HomeTabView" opens home (0).
 * The adapter is rebuilt on every resume and dropped on pause, so pages are inflated again each
 * time the screen returns. Facebook's UiLifecycleHelper receives the lifecycle and activity-result
 * calls, and the activity is the share-dialog callback.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;
using Xamarin.Facebook;
using Xamarin.Facebook.Widget;
using Xamarin.Facebook.Model;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Support.V4.App;
using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;

namespace Play4TheGAME
{
    /// <summary>
    /// With SingleTop, relaunching while this activity is on top goes to OnNewIntent instead of
    /// creating a new instance.
    /// </summary>
    [Activity(Label = "@string/app_name", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class TabActivity : Activity, ActionBar.ITabListener, ViewPager.IOnPageChangeListener, FacebookDialog.ICallback
    {
        #region Variables

        /// <summary>
        /// Page count returned by MainAdapter.Count; it must match the four AddTab calls and the
        /// four InstantiateItem branches.
        /// </summary>
        private const int MAIN_TABS = 4;
        private const int QUESTION_TABS = 2;

        private String _RedirectTo;
        
        public static Session _Session;

        private ViewPager _MainViewPager;
        private ActionBar _ActionBar;
        
        private HomeScreenTabViewLayoutClass _Home;
        private FixturesTabViewLayoutClass _Fixture;
        private MapTabViewLayoutClass _Map;
        private QuestionsTabViewLayoutClass _Questions;

        private UiLifecycleHelper _UIHelper;

        #endregion

        #region OnEvents

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Window features must be requested before SetContentView, or Android throws.
            RequestWindowFeature(WindowFeatures.NoTitle | WindowFeatures.ActionBar);
            SetContentView(Resource.Layout.Tabs);

            _RedirectTo = Intent.GetStringExtra("redirectTo");

            _UIHelper = new UiLifecycleHelper(this, null);
            _UIHelper.OnCreate(bundle);

            // The page objects are created once and outlive each adapter, so their state survives
            // pause and resume; OnDestroy stops the home timer.
            _Home = new HomeScreenTabViewLayoutClass(this, _UIHelper);
            _Fixture = new FixturesTabViewLayoutClass(this);
            _Map = new MapTabViewLayoutClass(this);
            _Questions = new QuestionsTabViewLayoutClass(this, _RedirectTo);

            _MainViewPager = FindViewById<ViewPager>(Resource.Id.MainViewPager);
            _ActionBar = ActionBar;

            _ActionBar.SetDisplayShowHomeEnabled(true);
            _ActionBar.SetDisplayShowTitleEnabled(true);
            _ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#cd1d2e")));
            _ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            // The tab order must match the page positions: 0 home, 1 questions, 2 map, 3 fixtures;
            // OnTabSelected relies on that.
            _ActionBar.AddTab(_ActionBar.NewTab().SetIcon(Resource.Drawable.Home).SetTabListener(this));
            _ActionBar.AddTab(_ActionBar.NewTab().SetIcon(Resource.Drawable.question).SetTabListener(this));
            _ActionBar.AddTab(_ActionBar.NewTab().SetIcon(Resource.Drawable.location).SetTabListener(this));
            _ActionBar.AddTab(_ActionBar.NewTab().SetIcon(Resource.Drawable.calendar).SetTabListener(this));
            _ActionBar.SetStackedBackgroundDrawable(new ColorDrawable(Color.ParseColor("#99000000")));

            LinearLayout.LayoutParams LP = (LinearLayout.LayoutParams)_MainViewPager.LayoutParameters;
            // The pager is pushed down by two action-bar heights to leave room for the bar and its
            // stacked tab row.
            LP.TopMargin = (HeightOfStatusActionBar.ActionBarHeight(this) * 2);
            _MainViewPager.LayoutParameters = LP;
            
            if (_RedirectTo != null && _RedirectTo != "HomeTabView")
            {
                _MainViewPager.CurrentItem = 1;
            }
            else if (_RedirectTo == "HomeTabView")
            {
                _MainViewPager.CurrentItem = 0;
            }
            else
            {
                _MainViewPager.CurrentItem = 0;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            _UIHelper.OnResume();
            // A new adapter makes the pager inflate its pages again and passes the current
            // redirect to the questions page.
            _MainViewPager.Adapter = new MainAdapter(this, _RedirectTo, _Home, _Questions, _Map, _Fixture);
            _MainViewPager.SetOnPageChangeListener(this);

            // Uses _RedirectTo as updated by OnNewIntent, which Android calls before OnResume, so
            // a redirect sent while the activity is on top takes effect here.
            if (_RedirectTo != null && _RedirectTo != "HomeTabView")
            {
                _MainViewPager.CurrentItem = 1;
            }
            else if (_RedirectTo == "HomeTabView")
            {
                _MainViewPager.CurrentItem = 0;
            }
            else
            {
                _MainViewPager.CurrentItem = 0;
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            _UIHelper.OnPause();
            // Removing the adapter makes the pager destroy its pages, and DestroyItem stops the
            // question timers.
            _MainViewPager.Adapter = null;            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _UIHelper.OnDestroy();           
            // The home page object owns a timer that would otherwise keep running after the
            // activity is gone.
            _Home.StopTimer();
        }

        public override void OnBackPressed()
        {
            // Back first returns to the home page and only leaves the activity from there.
            if (_MainViewPager.CurrentItem != 0)
            {
                _MainViewPager.CurrentItem = 0;
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Only records the redirect; the page switch happens in OnResume.
            _RedirectTo = intent.GetStringExtra("redirectTo");
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only Ok and Canceled are forwarded to the Facebook helper; other result codes are
            // ignored.
            switch (resultCode)
            {
                case Result.Ok:
                    _UIHelper.OnActivityResult(requestCode, (int)Result.Ok, data, this);
                    break;
                case Result.Canceled:
                    _UIHelper.OnActivityResult(requestCode, (int)Result.Canceled, data, this);
                    break;
            }
        }

        #endregion

        #region Overridden Methods from ITabListener

        public void OnTabReselected(ActionBar.Tab tab, Android.App.FragmentTransaction ft)
        {

        }

        public void OnTabSelected(ActionBar.Tab tab, Android.App.FragmentTransaction ft)
        {
            // Changing Page When Selected
            _MainViewPager.CurrentItem = tab.Position;
        }

        public void OnTabUnselected(ActionBar.Tab tab, Android.App.FragmentTransaction ft)
        {

        }

        #endregion
         
        #region Overridden Methods from IOnPageChangeListener

        public void OnPageScrollStateChanged(int state)
        {
            
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            
        }

        /// <summary>
        /// Keeps the selected tab in step with swipes; the resulting OnTabSelected sets CurrentItem
        /// to the same position. Home and fixtures reload on every selection, while questions and
        /// map do not.
        /// </summary>
        public void OnPageSelected(int position)
        {
            _ActionBar.SetSelectedNavigationItem(position);
            
            if (position == 0)
            {
                _Home.Reload();
            }
            else if (position == 1)
            {
            }
            else if (position == 3)
            {
                _Fixture.Reload();
            }
        }

        #endregion

        #region Overridden Methods from ICallback

        public void OnComplete(FacebookDialog.PendingCall pendingCall, Bundle data)
        {
            System.Console.WriteLine("Facebook share success");
        }

        public void OnError(FacebookDialog.PendingCall pendingCall, Java.Lang.Exception error, Bundle data)
        {
            System.Console.WriteLine("Facebook share failed: " + error.ToString());
        }

        #endregion

        #region ViewPage Adapter

        /// <summary>
        /// Builds the four pages on demand; each page's root view is also the object the pager
        /// tracks.
        /// </summary>
        private class MainAdapter : Android.Support.V4.View.PagerAdapter, ViewPager.IOnPageChangeListener
        {
            #region Variables

            private Activity _Context;
            private int _DeviceWidth;
            private int _DeviceHeight;
            private string _RedirectTo;

            private HomeScreenTabViewLayoutClass _Home;
            private FixturesTabViewLayoutClass _Fixture;
            private MapTabViewLayoutClass _Map;
            private QuestionsTabViewLayoutClass _Questions;

            #endregion

            #region Constructor

            /// <summary>
            /// Also pushes the redirect into the questions page object so that LoadQuestion sees
            /// the latest value.
            /// </summary>
            public MainAdapter(Activity context, string redirect, HomeScreenTabViewLayoutClass home, QuestionsTabViewLayoutClass question, MapTabViewLayoutClass map, FixturesTabViewLayoutClass fixture)
            {
                _Context = context;
                _RedirectTo = redirect;
                _DeviceWidth = _Context.Resources.DisplayMetrics.WidthPixels;
                _DeviceHeight = _Context.Resources.DisplayMetrics.HeightPixels;
                _Home = home;
                _Questions = question;
                _Questions._RedirectTo = redirect;
                _Map = map;
                _Fixture = fixture;
            }

            ~MainAdapter()
            {
                _Context = null;
            }

            #endregion

            #region Overridden Methods

            public override bool IsViewFromObject(View view, Java.Lang.Object @object)
            {
                // Pages are matched by reference; the cast assumes every page root is a
                // RelativeLayout.
                return view == (RelativeLayout)@object;
            }

            public override int Count
            {
                get { return MAIN_TABS; }
            }

            /// <summary>
            /// The position selects both the layout and the object that fills it; any position
            /// above 2 falls to the fixtures page.
            /// </summary>
            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                LayoutInflater layoutInflater = LayoutInflater.From(_Context);
                View itemView;
                if (position == 0)  // Home Tab
                {
                    itemView = layoutInflater.Inflate(Resource.Layout.HomeTabView, container, false);
                    _Home.LoadHomeLayout(itemView);
                }
                else if (position == 1)  // Question Tab
                {
                    itemView = layoutInflater.Inflate(Resource.Layout.QuestionTabView, container, false);
                    _Questions.LoadQuestion(itemView);
                }
                else if (position == 2) // Map Tab
                {
                    itemView = layoutInflater.Inflate(Resource.Layout.MapTabView, container, false);
                    _Map.LoadMapsLayout(itemView);
                }
                else    // Fixtures Tab
                {
                    itemView = layoutInflater.Inflate(Resource.Layout.FixturePageView, container, false);
                    _Fixture.LoadFixtureLayout(itemView);
                }

                // The view must be added to the container and returned, because IsViewFromObject
                // compares against it.
                container.AddView(itemView);
                return itemView;
            }

            public override void DestroyItem(ViewGroup collection, int position, Java.Lang.Object view)
            {
                // The pager destroys pages that fall outside its kept range; for example, on page
                // 3 the question page is released, and this stops its timers.
                collection.RemoveView((RelativeLayout)view);
                if (position == 1)
                    _Questions.StopTimers();
            }
            #endregion

            #region Overridden Methods from ViewPager.IOnPageChangeListener

            void ViewPager.IOnPageChangeListener.OnPageScrollStateChanged(int state)
            {
            }

            void ViewPager.IOnPageChangeListener.OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            void ViewPager.IOnPageChangeListener.OnPageSelected(int position)
            {
            }
            #endregion
        }
        #endregion
    }
}
