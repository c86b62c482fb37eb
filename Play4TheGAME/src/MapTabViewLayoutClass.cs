/*
 * Sets up the map tab. The ground image is sized to a square whose sides equal the screen height
 * and is center-cropped. The town hall button opens the app's web page in whichever app handles
 * the link.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;

using BLL_Play4TheGAME;

namespace Play4TheGAME
{
    public class MapTabViewLayoutClass
    {
        Activity _Context;
        int _DeviceWidth;
        int _DeviceHeight;


        public MapTabViewLayoutClass(Activity context)
        {
            _Context = context;
            _DeviceWidth = _Context.Resources.DisplayMetrics.WidthPixels;
            _DeviceHeight = _Context.Resources.DisplayMetrics.HeightPixels;
        }

        ~MapTabViewLayoutClass()
        {
            _Context = null;
        }

        public void LoadMapsLayout(View itemView)
        {
            var img=itemView.FindViewById<ImageView>(Resource.Id.GroundFullview);
            var townCenter=itemView.FindViewById <Button> (Resource.Id.TownHall);
            img.SetImageResource(Resource.Drawable.grade_3_ground);
            img.SetScaleType(ImageView.ScaleType.CenterCrop);
            // Using the height for both sides gives a square. On a 1080 by 1920 portrait screen
            // the image is 1920 by 1920, wider than the display, and CenterCrop fills it without
            // stretching.
            img.LayoutParameters.Width=_DeviceHeight;
            img.LayoutParameters.Height=_DeviceHeight;
            townCenter.Click += (sender, e) =>
            {
                var appPage = Android.Net.Uri.Parse(_Context.Resources.GetString(Resource.String.appfqdn));
                var intent = new Intent(Intent.ActionView, appPage);
                _Context.StartActivity(intent);            
            };
        }
    }
}
