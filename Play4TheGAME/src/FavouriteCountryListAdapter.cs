/*
 * Supplies one row per team from the shared Teams list to a list view, showing each team's flag,
 * name and likes percentage and marking the user's favourite team. Every call reads the Teams and
 * User singletons afresh, so each row reflects their state at the moment it is drawn.
 */
using System; 
using Android.App; 
using Android.Content; 
using Android.OS; 
using Android.Runtime; 
using Android.Views; 
using Android.Widget; 

using BLL_Play4TheGAME;

namespace Play4TheGAME
{
	public class FavouriteCountryListAdapter : BaseAdapter 
	{
		Context _Context;
		int _DeviceWidth;
		int _DeviceHeight;
		
		public FavouriteCountryListAdapter(Context context)
		{
			_Context = context;
			_DeviceWidth = context.Resources.DisplayMetrics.WidthPixels;
			_DeviceHeight= context.Resources.DisplayMetrics.HeightPixels;
		}
		
		~FavouriteCountryListAdapter()
		{
			_Context = null;
		}
		
	    public override int Count 
		{
	        get 
			{ 
				return Teams.GetMyInstance().All.Count;
			}
	    }
	
	    public override Java.Lang.Object GetItem(int position) 
	    {
	    	
	    	return null;
	    }
	
	    /// <summary>
	    /// Returns the team's own ID rather than the row position.
	    /// </summary>
	    public override long GetItemId(int position) 
	    {
	    	return Teams.GetMyInstance().All[position].ID;
	    }
		
		public override View GetView(int position, View convertView, ViewGroup parent) 
		{
			
			// reuse views
			if (convertView == null) 
			{
				convertView = LayoutInflater.From(_Context).Inflate(Resource.Layout.FavouriteCountryListItem , parent, false);
			}
			
			var teamFlag = convertView.FindViewById<ImageView>(Resource.Id.iv_teamFlag);
			var teamName = convertView.FindViewById<TextView>(Resource.Id.tv_teamName);
			var teamLikes = convertView.FindViewById<TextView>(Resource.Id.tv_teamLike);
			var teamFavCheck = convertView.FindViewById<ImageView>(Resource.Id.iv_favTeam);
			
			// The flag is the drawable in this app's package whose name equals the team's Flag
			// string.
			teamFlag.SetImageResource(_Context.Resources.GetIdentifier(Teams.GetMyInstance().All[position].Flag, "drawable", _Context.PackageName));
			teamName.Text = Teams.GetMyInstance().All[position].Name;
			teamLikes.Text = Teams.GetMyInstance().All[position].LikesPercentage.ToString()+ "%";
			
			// The marker is set only when the user has a favourite with an ID above 0: that team's
			// row gets the check icon and every other row the favourite-team icon. Otherwise the
			// marker image is left as it was.
			if(User.GetMyInstance().FavTeam != null)
			{
				if(User.GetMyInstance().FavTeam.ID > 0)
				{
					if(Teams.GetMyInstance().All[position].ID == User.GetMyInstance().FavTeam.ID)
					{
						teamFavCheck.SetImageResource(Resource.Drawable.icn_checkg);
					}
					else
					{
						teamFavCheck.SetImageResource(Resource.Drawable.icn_favteamw);
					}
				}
			}
			return convertView;
		}
	}
}
