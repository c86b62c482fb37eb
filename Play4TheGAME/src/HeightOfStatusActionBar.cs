/*
 * Measures the action bar height and the status bar height in pixels from the given context's
 * theme and resources.
 */
using System; 
using Android.App; 
using Android.Content; 
using Android.Content.Res; 
using Android.OS; 
using Android.Runtime; 
using Android.Views; 
using Android.Widget; 

namespace Play4TheGAME
{
	public class HeightOfStatusActionBar
	{
		public static int ActionBarHeight(Context context) 
		{ 
		
			var styleAttrs = new int[] { Android.Resource.Attribute.ActionBarSize }; 
			TypedArray values = context.Theme.ObtainStyledAttributes(styleAttrs); 
			// Falls back to 0 when the theme does not define the size; the cast truncates the
			// float pixel value.
			int result = (int)values.GetDimension(0, 0f); 
			// Hands the typed array back for reuse, which must come after the value has been read.
			values.Recycle();
			return result; 
		
		} 
		
		public static int StatusBarHeight(Context context) 
		{ 
			int result = 0; 
			// GetIdentifier returns 0 when the platform has no such dimension, and the result then
			// stays 0.
			int resourceId = context.Resources.GetIdentifier("status_bar_height", "dimen", "android");
			if (resourceId > 0) 
			result = context.Resources.GetDimensionPixelSize(resourceId);
			
			return result; 
		
		
		}
	}
}
