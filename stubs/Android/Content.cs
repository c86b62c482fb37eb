// Stand-in for Xamarin's Mono.Android: Android.Content, its resources, and the small namespaces beside it
// (OS, Util, Net, Locations, Media, Graphics). Resources come from the files beside the app's assembly;
// connectivity, location and external storage are the device's settings (Android.Runtime.Host).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Runtime;

namespace Android
{
    /// <summary>
    /// Context shares one Resources object and one set of system services across every instance,
    /// and Resources resolves ids by asking Host for names in the app's Resource class and for
    /// files beside its assembly.
    /// </summary>
    public static class Resource
    {
        public static class Attribute
        {
            public const int ActionBarSize = 16843499;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        static readonly Res.Resources resources = new Res.Resources();
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>
        {
            { AlarmService, new App.AlarmManager() },
            { ConnectivityService, new Net.ConnectivityManager() },
            { LocationService, new Locations.LocationManager() },
            { NotificationService, new App.NotificationManager() },
        };

        public Res.Resources Resources => resources;
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
        public string PackageName => Host.PackageName;
        public Res.Resources.Theme Theme { get; } = new Res.Resources.Theme();

        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) return Views.LayoutInflater.From(this);
            services.TryGetValue(name, out var service);
            return service;
        }

        public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

        public virtual void StartActivity(Intent intent) { Host.Post(() => App.Activity.Launch(intent)); }

        /// <summary>
        /// Each call makes a new service instance, whereas Android keeps one running instance that
        /// receives each further intent.
        /// </summary>
        public ComponentName StartService(Intent service)
        {
            Host.Post(() => Host.RunService((App.Service)Activator.CreateInstance(service.Component), service));
            return new ComponentName(service.Component);
        }
    }

    public class ContextWrapper : Context { }

    public class ComponentName : Java.Lang.Object
    {
        internal ComponentName(Type type) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }

        internal Type Component { get; }
        public string Action { get; }
        public Net.Uri Data { get; }

        /// <summary>
        /// Only string extras can be stored, so GetIntExtra and GetFloatExtra always return their
        /// default; Android's Intent also has int and float overloads.
        /// </summary>
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) { return extras.TryGetValue(name, out var v) ? v as string : null; }
        public float GetFloatExtra(string name, float defaultValue) { return extras.TryGetValue(name, out var v) && v is float f ? f : defaultValue; }
        public int GetIntExtra(string name, int defaultValue) { return extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// A fixed 720 by 1280 screen, not the device's real size.
        /// </summary>
        public Util.DisplayMetrics DisplayMetrics { get; } = new Util.DisplayMetrics { WidthPixels = 720, HeightPixels = 1280 };

        public string GetString(int id)
        {
            var name = Host.ResourceName("String", id);
            if (name == null || !Host.Strings.TryGetValue(name, out var value)) throw NotFound(id);
            return value;
        }

        /// <summary>0 when the app has no such resource, or no file for a drawable.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // A fully qualified name such as package:type/entry with null type and package, which
            // Android accepts, gives 0 here.
            if (name == null || defPackage != Host.PackageName) return 0;
            var kind = defType == "dimen" ? "Dimension" : char.ToUpper(defType[0]) + defType.Substring(1);
            var id = Host.ResourceId(kind, name);
            return defType == "drawable" && Host.ResourceFile("drawable", name) == null ? 0 : id;
        }

        public Graphics.Drawables.Drawable GetDrawable(int id)
        {
            var name = Host.ResourceName("Drawable", id);
            if (name == null || Host.ResourceFile("drawable", name) == null) throw NotFound(id);
            return new Graphics.Drawables.Drawable(name);
        }

        public int GetDimensionPixelSize(int id)
        {
            // Always throws NotFoundException, even for a dimension the app defines; Android
            // returns its size in pixels.
            throw NotFound(id);
        }

        public Stream OpenRawResource(int id)
        {
            var name = Host.ResourceName("Raw", id);
            var file = name == null ? null : Host.ResourceFile("raw", name);
            if (file == null) throw NotFound(id);
            return File.OpenRead(file);
        }

        static NotFoundException NotFound(int id)
        {
            return new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public class Theme : Java.Lang.Object
        {
            public TypedArray ObtainStyledAttributes(int[] attrs) { return new TypedArray(attrs); }
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly int[] attrs;
        internal TypedArray(int[] attrs) { this.attrs = attrs; }

        /// <summary>The theme's action bar is 56dp at the device's density of 2.</summary>
        public float GetDimension(int index, float defValue)
        {
            return attrs[index] == Android.Resource.Attribute.ActionBarSize ? 112f : defValue;
        }

        /// <summary>
        /// Does nothing; Android throws a RuntimeException when an array is recycled twice.
        /// </summary>
        public void Recycle() { }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal string PathOf(string name) { return Path.Combine(Host.AppDir, "Assets", name); }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public string GetString(string key) { return values.TryGetValue(key, out var v) ? v : null; }
        public void PutString(string key, string value) { values[key] = value; }
    }

    public static class Environment
    {
        /// <summary>The device's external storage folder.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Host.ExternalStorage);
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uri;
        Uri(string uri) { this.uri = uri; }
        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public override string ToString() { return uri; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo ActiveNetworkInfo => Host.Online ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Always true: being offline shows only as ActiveNetworkInfo being null.
        /// </summary>
        public bool IsConnected => true;
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string NetworkProvider = "network";
        /// <summary>
        /// The provider is ignored, and Host.LastLocation is returned for any name.
        /// </summary>
        public Location GetLastKnownLocation(string provider) { return Host.LastLocation; }
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public static class RingtoneManager
    {
        public static Net.Uri GetDefaultUri(RingtoneType type)
        {
            return Net.Uri.Parse("content://settings/system/" + type.ToString().ToLower() + "_sound");
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public static Color White => new Color(unchecked((int)0xffffffff));
        public static Color Black => new Color(unchecked((int)0xff000000));
        public static Color DarkGray => new Color(unchecked((int)0xff444444));
        public int ToArgb() { return argb; }

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var value = Convert.ToUInt32(colorString.Substring(1), 16);
            return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xff000000 : value)));
        }
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface() { }

        public static Typeface CreateFromAsset(Content.Res.AssetManager mgr, string path)
        {
            if (!File.Exists(mgr.PathOf(path))) throw new Java.Lang.RuntimeException("native typeface cannot be made");
            return new Typeface();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(string name) { Name = name; }
        internal string Name { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) : base("#" + color.ToArgb().ToString("x8")) { }
    }
}

// Namespaces the app imports without using any of their members
namespace Android.Telephony { public class TelephonyManager : Java.Lang.Object { } }
namespace Android.Text { public class TextUtils : Java.Lang.Object { } }
namespace Android.Database.Sqlite { public class SQLiteDatabase : Java.Lang.Object { } }
namespace Android.Animation { public class ValueAnimator : Java.Lang.Object { } }
namespace Android.Views.Animations { public class Animation : Java.Lang.Object { } }
namespace Android.Views.InputMethods { public class InputMethodManager : Java.Lang.Object { } }
namespace Android.Support.V4.App { public class NotificationCompat : Java.Lang.Object { } }
namespace Android.Support.V4.Widget { public class DrawerLayout : Java.Lang.Object { } }
