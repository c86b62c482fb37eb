/*
 * Runs as a background intent service that downloads the signed-in user's score and rank and
 * stores them locally. It also adopts the favourite team the server reports when that differs from
 * the local one. It does nothing without a network connection, a local user ID, or a reply
 * carrying a user ID.
 */
using System.Net.Sockets;
using System.Runtime.Serialization.Json;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.Widget;
using Xamarin.Facebook;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Java.Text;

using BLL_Play4TheGAME;
using WebServices_Play4TheGAME;

namespace Play4TheGAME
{
	[Service]
	public class UserScoreCardService: IntentService
	{
		UserScoreCardWebService _UserScoreCardWebServiceHelper;
		User _User;
        
		public UserScoreCardService () : base ()
		{
			
		}
		
		protected override void OnHandleIntent (Intent intent)
		{	
			if(!InternetConnectionCheck.InternetIsAvailable(this))
			{
				return;
			}
			
			_UserScoreCardWebServiceHelper = new UserScoreCardWebService(this);
			
			
			_User = User.GetMyInstance();
			
			if(_User.ID != null)
			{
				UserScoreDataContract userScoreObj = _UserScoreCardWebServiceHelper.GetUserScore(_User.ID);
				if(userScoreObj != null)
				{
					if(userScoreObj.UserID != null)
					{	
						 // The user ID from the reply is passed, not the local one.
						 _User.UpdateScore(userScoreObj.UserID, userScoreObj.Score, userScoreObj.Rank);
						
						if(userScoreObj.FavoriteTeam != null)
						{
							// A missing favourite in the reply keeps the local one, and an equal
							// one skips the write.
							if(userScoreObj.FavoriteTeam != _User.FavTeam.ID)
							{
								_User.UpdateFavTeam(_User.ID,(int)userScoreObj.FavoriteTeam);
							}
						}
					}
				}
			}
		}
	}
}
