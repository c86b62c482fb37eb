/*
 * Reports whether the device has a connected active network; both background services return early
 * when it does not.
 */
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Telephony; 
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;

namespace Play4TheGAME
{
	public class InternetConnectionCheck
	{
		public InternetConnectionCheck()
		{
		}
		
		public static bool InternetIsAvailable(Context c)
		{
			// Check for internet connectivity
		    ConnectivityManager connectivityManager = (ConnectivityManager) c.GetSystemService (Context.ConnectivityService);
		    bool isConnected = false;
		  	
			// ActiveNetworkInfo is null when no network is active, for example in airplane mode,
			// and the result then stays false. A network that exists but is still connecting also
			// gives false.
			NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;
		    if (networkInfo != null && networkInfo.IsConnected) 
			{
		        isConnected = true;
		    }
		
		    return isConnected;
		}
		
		
	}
}
