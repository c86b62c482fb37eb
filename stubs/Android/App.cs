// Stand-in for Xamarin's Mono.Android: Android.App. Activities run their lifecycle on the device's one
// UI thread with a back stack; dialogs, notifications, pending intents, alarms and intent services are
// kept and run for real on this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Activities are created, paused, resumed and destroyed by work posted to Host's UI thread and
    /// tracked in Host.Stack; dialogs, notifications, pending intents and alarms live in static
    /// lists.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute { }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class ContextThemeWrapper : ContextWrapper { }

    public class Activity : ContextThemeWrapper
    {
        View content;
        ActionBar actionBar;
        bool finishing, resumed, destroyed;

        public Intent Intent { get; set; }
        public ActionBar ActionBar => actionBar ?? (actionBar = new ActionBar());
        internal View Content => content;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() { Finish(); }

        /// <summary>
        /// Always returns true and never throws here; on Android, asking for a window feature after
        /// the content view is set throws AndroidRuntimeException.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) { return true; }

        public void SetContentView(int layoutResID)
        {
            content = LayoutInflater.From(this).Inflate(layoutResID, null, false);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return content?.FindViewById<T>(id);
        }

        public void RunOnUiThread(Action action)
        {
            if (Host.OnUiThread) action(); else Host.Post(action);
        }

        public void Finish()
        {
            if (finishing) return;
            finishing = true;
            Host.Post(() => Destroy(this));
        }

        internal void DispatchActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        void Pause()
        {
            if (!resumed) return;
            resumed = false;
            OnPause();
        }

        void Resume()
        {
            if (resumed || finishing) return;
            resumed = true;
            OnResume();
        }

        /// <summary>Starts the intent's activity on the UI thread, or opens a web address in the browser.</summary>
        internal static void Launch(Intent intent)
        {
            // An intent without a component is dropped unless it is ActionView, whose data is only
            // recorded in Host.Browser; Android instead throws ActivityNotFoundException when
            // nothing can handle an implicit intent.
            var type = intent.Component;
            if (type == null)
            {
                if (intent.Action == Intent.ActionView) lock (Host.Browser) Host.Browser.Add(intent.Data.ToString());
                return;
            }
            var top = Host.Stack.LastOrDefault(a => !a.finishing);
            var current = Host.Stack.LastOrDefault(a => a.resumed);
            // Only SingleTop is honoured: SingleTask and SingleInstance start a new instance like
            // Multiple, whereas Android reuses an existing instance of the activity.
            if (top != null && top.GetType() == type && type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop)
            {
                top.Pause();
                top.OnNewIntent(intent);
                top.Resume();
                return;
            }
            if (current != null)
            {
                current.Pause();
                // The saved-state bundle is thrown away, so unlike Android nothing is ever
                // restored and OnCreate always receives null.
                current.OnSaveInstanceState(new Bundle());
            }
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Host.Stack.Add(activity);
            activity.OnCreate(null);
            activity.Resume();
            if (current != null && current.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) current.Finish();
        }

        static void Destroy(Activity activity)
        {
            if (activity.destroyed) return;
            var wasTop = Host.Stack.LastOrDefault() == activity;
            activity.Pause();
            activity.destroyed = true;
            activity.OnDestroy();
            Host.Stack.Remove(activity);
            lock (Dialog.Showing) Dialog.Showing.RemoveAll(d => d.Context == activity);
            if (wasTop) Host.Stack.LastOrDefault()?.Resume();
        }
    }

    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal FragmentTransaction() { }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal readonly List<Tab> Tabs = new List<Tab>();
        internal Tab Selected;
        internal bool Showing = true;

        public ActionBarNavigationMode NavigationMode { get; set; }
        public void Hide() { Showing = false; }
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetBackgroundDrawable(Graphics.Drawables.Drawable d) { }
        public void SetStackedBackgroundDrawable(Graphics.Drawables.Drawable d) { }
        public Tab NewTab() { return new Tab(); }

        /// <summary>The first tab added is selected, as on Android.</summary>
        public void AddTab(Tab tab)
        {
            tab.Position = Tabs.Count;
            Tabs.Add(tab);
            if (Selected == null) SetSelectedNavigationItem(tab.Position);
        }

        public void SetSelectedNavigationItem(int position)
        {
            var tab = Tabs[position];
            var ft = new FragmentTransaction();
            if (tab == Selected)
            {
                tab.Listener?.OnTabReselected(tab, ft);
                return;
            }
            var old = Selected;
            Selected = tab;
            if (old != null) old.Listener?.OnTabUnselected(old, ft);
            tab.Listener?.OnTabSelected(tab, ft);
        }

        public class Tab : Java.Lang.Object
        {
            internal ITabListener Listener;
            internal string Icon;
            public int Position { get; internal set; }

            public Tab SetIcon(int resId)
            {
                Icon = new Context().Resources.GetDrawable(resId).Name;
                return this;
            }

            public Tab SetTabListener(ITabListener listener) { Listener = listener; return this; }
        }

        public interface ITabListener
        {
            void OnTabReselected(Tab tab, FragmentTransaction ft);
            void OnTabSelected(Tab tab, FragmentTransaction ft);
            void OnTabUnselected(Tab tab, FragmentTransaction ft);
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal static readonly List<Dialog> Showing = new List<Dialog>();
        internal readonly Context Context;
        internal string Title, Message;
        internal readonly List<Tuple<string, int, EventHandler<DialogClickEventArgs>>> Buttons =
            new List<Tuple<string, int, EventHandler<DialogClickEventArgs>>>();

        internal Dialog(Context context) { Context = context; }

        public void Show() { lock (Showing) if (!Showing.Contains(this)) Showing.Add(this); }
        public void Dismiss() { lock (Showing) Showing.Remove(this); }

        /// <summary>Presses the button with that text: the dialog closes and its handler runs.</summary>
        internal void Press(string text)
        {
            var button = Buttons.First(b => b.Item1 == text);
            Dismiss();
            button.Item3?.Invoke(this, new DialogClickEventArgs(button.Item2));
        }
    }

    public class AlertDialog : Dialog
    {
        AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;
            public Builder(Context context) { dialog = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            /// <summary>
            /// Cancelable is ignored; a dialog here closes only through Dismiss, Press or the
            /// destruction of its activity.
            /// </summary>
            public Builder SetCancelable(bool cancelable) { return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(text, -1, handler); }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(text, -3, handler); }
            /// <summary>
            /// Create and Show return the one dialog this builder filled; Android's builder makes a
            /// new one each call.
            /// </summary>
            public AlertDialog Create() { return dialog; }
            public AlertDialog Show() { dialog.Show(); return dialog; }

            Builder Button(string text, int which, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons.Add(Tuple.Create(text, which, handler));
                return this;
            }
        }
    }

    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        internal PendingIntent ContentIntent;
        internal bool AutoCancel;

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();
            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            /// <summary>
            /// Small icon, style, priority, sound and lights are not stored, so they have no
            /// effect, unlike on Android.
            /// </summary>
            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetStyle(Style style) { return this; }
            public Builder SetPriority(int pri) { return this; }
            public Builder SetSound(Net.Uri sound) { return this; }
            public Builder SetLights(int argb, int onMs, int offMs) { return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Notification Build() { return notification; }
        }

        public abstract class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string cs) { return this; }
            public BigTextStyle SetBigContentTitle(string title) { return this; }
            public BigTextStyle SetSummaryText(string cs) { return this; }
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly SortedDictionary<int, Notification> Posted = new SortedDictionary<int, Notification>();

        public void Notify(int id, Notification notification) { lock (Posted) Posted[id] = notification; }
        public void Cancel(int id) { lock (Posted) Posted.Remove(id); }

        /// <summary>The user taps a notification: its intent is sent, and an auto-cancel one goes away.</summary>
        internal static void Tap(int id)
        {
            Notification notification;
            lock (Posted) Posted.TryGetValue(id, out notification);
            if (notification == null) throw new ArgumentException("no notification " + id);
            if (notification.AutoCancel) lock (Posted) Posted.Remove(id);
            notification.ContentIntent?.Send();
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000 }

    public class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> live = new List<PendingIntent>();
        readonly Intent intent;
        readonly int requestCode;
        internal bool Cancelled;

        PendingIntent(int requestCode, Intent intent) { this.requestCode = requestCode; this.intent = intent; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return Get(requestCode, intent, flags); }
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return Get(requestCode, intent, flags); }

        /// <summary>CancelCurrent cancels an earlier pending intent for the same component and request code.</summary>
        static PendingIntent Get(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (live)
            {
                // Only CancelCurrent is read; Android instead returns the existing pending intent
                // for an equal intent and request code, gives null under NoCreate when none
                // exists, and honours OneShot and UpdateCurrent.
                if (flags.HasFlag(PendingIntentFlags.CancelCurrent))
                    foreach (var old in live.Where(p => p.requestCode == requestCode && p.intent.Component == intent.Component)) old.Cancelled = true;
                live.RemoveAll(p => p.Cancelled);
                var pending = new PendingIntent(requestCode, intent);
                live.Add(pending);
                return pending;
            }
        }

        public void Send()
        {
            if (Cancelled) throw new CanceledException();
            if (typeof(Service).IsAssignableFrom(intent.Component)) new Context().StartService(intent);
            else Host.Post(() => Activity.Launch(intent));
        }

        public class CanceledException : Java.Lang.Exception { }
    }

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    public class AlarmManager : Java.Lang.Object
    {
        internal static readonly List<Tuple<PendingIntent, Timer>> Alarms = new List<Tuple<PendingIntent, Timer>>();

        /// <summary>Fires at the trigger time (elapsed since boot; a past one at once), then every interval.</summary>
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            lock (Alarms)
            {
                // The alarm type is ignored and the trigger is read against Environment.TickCount,
                // though Android's Rtc types take wall-clock time; an earlier alarm for the
                // operation is kept, not replaced as on Android.
                foreach (var cancelled in Alarms.Where(a => a.Item1.Cancelled)) cancelled.Item2.Dispose();
                Alarms.RemoveAll(a => a.Item1.Cancelled);
                var due = Math.Max(0, triggerAtMillis - System.Environment.TickCount);
                Alarms.Add(Tuple.Create(operation, new Timer(_ => Fire(operation), null, due, intervalMillis)));
            }
        }

        static void Fire(PendingIntent operation)
        {
            if (!operation.Cancelled) operation.Send();
        }

        internal static void FireAll()
        {
            lock (Alarms) foreach (var alarm in Alarms) Fire(alarm.Item1);
        }
    }

    public abstract class Service : ContextWrapper
    {
        internal abstract void HandleIntent(Intent intent);
    }

    /// <summary>Runs OnHandleIntent off the UI thread, one intent at a time for each service.</summary>
    public abstract class IntentService : Service
    {
        protected IntentService() { }
        protected IntentService(string name) { }
        protected abstract void OnHandleIntent(Intent intent);
        internal override void HandleIntent(Intent intent) { OnHandleIntent(intent); }
    }
}
