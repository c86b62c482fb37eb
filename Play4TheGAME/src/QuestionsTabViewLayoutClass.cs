/*
 * Drives a two-page swipe view that holds a favourite-country question page and a live match page,
 * with two tab buttons above it. LoadQuestion must run first: it finds the views, attaches the
 * page adapter, opens the page named by the redirect string and wires the tab clicks. StopTimers
 * and the page-change events rely on the fields it sets. Swipes and tab clicks both move the view
 * pager, and its page-selected event recolours the tabs and swaps their icons.
 */
using System; 
using Android.App; 
using Android.Content; 
using Android.OS; 
using Android.Runtime; 
using Android.Views; 
using Android.Widget;
using Android.Database;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

using Android.Support.V4;
using Android.Support.V4.App;
using Android.Support.V4.View;

namespace Play4TheGAME
{
	public class QuestionsTabViewLayoutClass : Java.Lang.Object, ViewPager.IOnPageChangeListener
	{
		/// <summary>
		/// Page count: position 0 is the favourite-country page and every other position is the
		/// live match page.
		/// </summary>
		const int QUESTION_TABS = 2;
		Android.Support.V4.View.ViewPager _QuestionsViewPager;
		TextView _FavouriteCountryQuestionTab;
		TextView _LiveScoreCardTab;
		
		private Activity _Context;
    	/// <summary>
    	/// Names the page to open first: "LiveMatchTabView" opens page 1, and any other value, null
    	/// included, opens page 0.
    	/// </summary>
    	public string  _RedirectTo;

		public QuestionsTabViewLayoutClass(Activity context, string redirectTo)
		{
			_Context = context;
			_RedirectTo = redirectTo;
		}
		
		~QuestionsTabViewLayoutClass()
		{
			_Context = null;
			if(_QuestionsViewPager != null)
			{
				_QuestionsViewPager.Adapter = null;
			}
			_QuestionsViewPager = null;
		}
		
		public void LoadQuestion(View itemView)
		{
			_QuestionsViewPager = itemView.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.QuestionsViewPager);
			// The listener is registered before the adapter and the current item are set, so the
			// page change made below can reach OnPageSelected.
			_QuestionsViewPager.SetOnPageChangeListener(this);
			
			_FavouriteCountryQuestionTab = itemView.FindViewById<Button>(Resource.Id.btnFavCountryQustionTab);
			// The starting colours match page 0; the tab icons stay as the layout defines them
			// until a page is selected.
			_FavouriteCountryQuestionTab.SetTextColor(Color.White);
			_FavouriteCountryQuestionTab.Gravity = GravityFlags.Center;
	
			_LiveScoreCardTab = itemView.FindViewById<Button>(Resource.Id.btnLiveScoreCardTab);
			_LiveScoreCardTab.SetTextColor(Color.DarkGray);

			_QuestionsViewPager.Adapter = new QuestionsAdapter(_Context); 
			
			if(_RedirectTo == "FavouriteCountryTabView")
			{
				_QuestionsViewPager.CurrentItem = 0;		
			}
			else if(_RedirectTo == "LiveMatchTabView")
			{
				_QuestionsViewPager.CurrentItem = 1;			
			}
			else
			{
				_QuestionsViewPager.CurrentItem = 0;			
			}

			// Tab clicks only move the pager; the tab styling comes from OnPageSelected.
			_FavouriteCountryQuestionTab.Click += delegate 
			{	
				_QuestionsViewPager.CurrentItem = 0;
				
				
			};
			
			_LiveScoreCardTab.Click += delegate 
			{ 	
				_QuestionsViewPager.CurrentItem = 1;
				
			};
			
		}
		
		/// <summary>
		/// Stops the live page's timers when this screen's page is discarded; the next LoadQuestion
		/// builds a new live page with its own timers.
		/// </summary>
		public void StopTimers()
		{
			((QuestionsAdapter)_QuestionsViewPager.Adapter)._LiveMatchTabViewObj.StopTimers();
		}

		public void OnPageScrollStateChanged(int state)
		{
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
		}

		/// <summary>
		/// Position 0 shows the favourite-country tab in white with its white icon and greys out
		/// the live tab; any other position does the reverse.
		/// </summary>
		public void OnPageSelected(int position)
		{
			if(position == 0)
			{
				_FavouriteCountryQuestionTab.SetTextColor(Color.White);
				Drawable favouriteTeamWhiteIcon = _Context.Resources.GetDrawable(Resource.Drawable.icn_favteamw);
				_FavouriteCountryQuestionTab.SetCompoundDrawablesWithIntrinsicBounds (favouriteTeamWhiteIcon, null, null, null); 
				
				_LiveScoreCardTab.SetTextColor(Color.DarkGray);
				Drawable liveFeedGreyIcon = _Context.Resources.GetDrawable(Resource.Drawable.icn_livefeedg);
				_LiveScoreCardTab.SetCompoundDrawablesWithIntrinsicBounds (liveFeedGreyIcon, null, null, null); 
			}
			else
			{
				_FavouriteCountryQuestionTab.SetTextColor(Color.DarkGray);
				Drawable favouriteTeamGreyIcon = _Context.Resources.GetDrawable(Resource.Drawable.icn_favteamg);
				_FavouriteCountryQuestionTab.SetCompoundDrawablesWithIntrinsicBounds (favouriteTeamGreyIcon, null, null, null); 
				
				
				Drawable liveFeedWhiteIcon = _Context.Resources.GetDrawable(Resource.Drawable.icn_livefeedw);
				_LiveScoreCardTab.SetTextColor(Color.White);
				_LiveScoreCardTab.SetCompoundDrawablesWithIntrinsicBounds (liveFeedWhiteIcon, null, null, null); 
				
			}
		}
		
		/// <summary>
		/// Builds the two pages on demand. Both page objects are created once in the constructor
		/// and reused, so a page rebuilt after being destroyed is bound by the same object again,
		/// and StopTimers can reach the live page object.
		/// </summary>
		class QuestionsAdapter : PagerAdapter 
		{ 
			Activity _Context;
			
			float _Chances = 0;
			int _Response = 0;
			
			public FavouriteCountryTabViewLayoutClass _FavouriteCountryTabViewObj;
			public LiveMatchTabViewLayoutClass _LiveMatchTabViewObj;
			
			public QuestionsAdapter(Activity context) 
			{
				_Context = context;
				
				// Read from the hosting activity's intent, with 0 when the extra is missing.
				_Chances = _Context.Intent.GetFloatExtra("chances",0);
				_Response = _Context.Intent.GetIntExtra("response",0);
				
				_FavouriteCountryTabViewObj = new FavouriteCountryTabViewLayoutClass(_Context);
				_LiveMatchTabViewObj = new LiveMatchTabViewLayoutClass(_Context);
			}

			~QuestionsAdapter()
			{
				_Context = null;
			}
			
			
			public override bool IsViewFromObject(View view, Java.Lang.Object @object) 
			{ 
			    // Each page's key is the inflated view itself, as returned by InstantiateItem. The
			    // casts here and in DestroyItem expect each page layout's root to be a
			    // RelativeLayout.
			    return view == (RelativeLayout)@object; 
			} 
			
			public override int Count 
			{
      			get { return QUESTION_TABS; }
    		} 
			
			public override Java.Lang.Object InstantiateItem(ViewGroup container, int position) 
			{ 	LayoutInflater inflater = (LayoutInflater)_Context.GetSystemService (Context.LayoutInflaterService); 
			    View itemView; 
			
			    if(position == 0) 
			    { 
			  		// attachToRoot is false so that the view is added only once, by the AddView
			  		// call below.
			  		itemView = inflater.Inflate(Resource.Layout.FavouriteCountryTabView, container, false); 
			        _FavouriteCountryTabViewObj.LoadLayout(itemView);  
			    }  
			    else  
				{
					
					itemView = inflater.Inflate(Resource.Layout.LiveMatchTabView, container, false); 
					_LiveMatchTabViewObj.LoadLayout(itemView);
				}	
					
				container.AddView(itemView); 
			    return itemView; 
			
			} 
			
			public override void DestroyItem(ViewGroup collection, int position, Java.Lang.Object view) 
			{ 
			    collection.RemoveView ((RelativeLayout)view); 
			} 
		
		} 
	}
}
