// Stand-in for the Android device: the host's part and no more. It loads the app, starts its MainLauncher
// activity, runs the UI thread and takes typed commands, one a line, printing the screen on `screen`.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

namespace Device
{
    /// <summary>
    /// Drives the app from text commands, one per line. Main boots the device, launches the
    /// activity marked MainLauncher, then passes each input line to Run until quit or end of input.
    /// Commands other than quit, screen and log call Host.Idle(true) afterwards, and a failure
    /// returns "error: " with the message. View commands name a view by its id among the visible
    /// ones, where a ViewPager shows only its current page. Console output is copied into a log,
    /// which the log command reads, and is also echoed to standard error.
    /// </summary>
    public class Phone : MarshalByRefObject
    {
        /// <summary>The device's log: what the app writes to the console goes here and to standard error.</summary>
        readonly StringWriter log = new StringWriter();

        public static int Main(string[] args)
        {
            var sdcard = args.SkipWhile(a => a != "--sdcard").Skip(1).FirstOrDefault();
            var screen = Console.Out;
            var phone = new Phone();
            phone.Boot(sdcard);
            phone.Run("start");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var output = phone.Run(line);
                if (output == null) break;
                screen.Write(output);
                screen.Flush();
            }
            Host.Idle(true);
            return 0;
        }

        /// <summary>Boots the device with its external storage in that folder and the app installed.</summary>
        public void Boot(string sdcard)
        {
            if (sdcard != null) Host.ExternalStorage = Path.GetFullPath(sdcard);
            Console.SetOut(TextWriter.Synchronized(new Logcat(log)));
            Host.Start(Assembly.Load("Play4TheGAME"));
        }

        public override object InitializeLifetimeService() { return null; }

        /// <summary>Runs one command; returns what it prints, or null for quit.</summary>
        public string Run(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            try
            {
                switch (words[0])
                {
                    case "quit": return null;
                    case "screen": return Screen();
                    case "start":
                        var main = Host.App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                        Host.Post(() => Activity.Launch(new Intent(new Context(), main)));
                        break;
                    case "log": lock (log) return log.ToString();
                    case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture))); break;
                    case "online": Host.Online = words[1] == "on"; break;
                    case "location":
                        Host.LastLocation = words[1] == "none" ? null : new Android.Locations.Location("network")
                        {
                            Latitude = double.Parse(words[1], CultureInfo.InvariantCulture),
                            Longitude = double.Parse(words[2], CultureInfo.InvariantCulture)
                        };
                        break;
                    case "account":
                        Host.AccountId = words[1];
                        Host.AccountName = string.Join(" ", words.Skip(2));
                        break;
                    case "alarms": AlarmManager.FireAll(); break;
                    case "notification": NotificationManager.Tap(int.Parse(words[1])); break;
                    case "back": Host.Invoke(() => Top().OnBackPressed()); break;
                    case "tab": Host.Invoke(() => Top().ActionBar.SetSelectedNavigationItem(int.Parse(words[1]))); break;
                    case "dialog":
                        var text = line.Trim().Substring(7);
                        Host.Invoke(() =>
                        {
                            Dialog dialog;
                            lock (Dialog.Showing) dialog = Dialog.Showing.Last(d => d.Buttons.Any(b => b.Item1 == text));
                            dialog.Press(text);
                        });
                        break;
                    default: Host.Invoke(() => Act(words)); break;
                }
                Host.Idle(true);
                return "";
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                return "error: " + e.Message + "\n";
            }
        }

        class Logcat : TextWriter
        {
            readonly StringWriter log;
            public Logcat(StringWriter log) { this.log = log; }
            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                lock (log) log.Write(value);
                Console.Error.Write(value);
            }
        }

        static T Invoke<T>(Func<T> f)
        {
            T result = default(T);
            Host.Invoke(() => result = f());
            return result;
        }

        static Activity Top()
        {
            return Host.Stack.LastOrDefault() ?? throw new InvalidOperationException("no activity");
        }

        /// <summary>Commands on a view of the screen, found by its id name.</summary>
        static void Act(string[] words)
        {
            var view = Visible(Top().Content).FirstOrDefault(v => v.Id != 0 && Host.ResourceName("Id", v.Id) == words[1])
                ?? throw new ArgumentException("no view " + words[1] + " on the screen");
            switch (words[0])
            {
                case "tap": case "check": view.PerformClick(); break;
                case "touch": view.DispatchTouch(); break;
                case "seek": ((SeekBar)view).Drag(int.Parse(words[2])); break;
                case "page": ((ViewPager)view).CurrentItem = int.Parse(words[2]); break;
                case "row":
                    var list = (ListView)view;
                    int position = int.Parse(words[2]);
                    list.PerformItemClick(list.Children[position], position, list.Adapter.GetItemId(position));
                    break;
                default: throw new ArgumentException("unknown command " + words[0]);
            }
        }

        static System.Collections.Generic.IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            var children = view is ViewPager pager ? new[] { pager.CurrentPage }.Where(p => p != null).ToList()
                : (view as ViewGroup)?.Children.ToList();
            foreach (var child in children ?? Enumerable.Empty<View>())
                foreach (var v in Visible(child)) yield return v;
        }

        static string Screen()
        {
            return Invoke(() =>
            {
                var s = new StringBuilder();
                var top = Host.Stack.LastOrDefault();
                s.AppendLine("activity " + (top == null ? "(none)" : top.GetType().Name));
                if (top != null && top.ActionBar.Showing && top.ActionBar.Tabs.Count > 0)
                    s.AppendLine("tabs " + string.Join(" ", top.ActionBar.Tabs.Select(t => t == top.ActionBar.Selected ? "[" + t.Icon + "]" : t.Icon)));
                if (top != null) Print(s, top.Content, 0);
                lock (Dialog.Showing)
                    foreach (var d in Dialog.Showing)
                        s.AppendLine("dialog \"" + d.Title + "\" \"" + d.Message + "\" " + string.Join(" ", d.Buttons.Select(b => "[" + b.Item1 + "]")));
                lock (NotificationManager.Posted)
                    foreach (var n in NotificationManager.Posted)
                        s.AppendLine("notification " + n.Key + " \"" + n.Value.Title + "\" \"" + n.Value.Text + "\"");
                lock (Host.Browser) foreach (var url in Host.Browser) s.AppendLine("browser " + url);
                lock (Host.Shares) foreach (var share in Host.Shares) s.AppendLine("share " + share);
                lock (Host.Posts) foreach (var post in Host.Posts) s.AppendLine("post " + post);
                lock (Host.Crashes) foreach (var crash in Host.Crashes) s.AppendLine("crash " + crash);
                return s.ToString();
            });
        }

        static void Print(StringBuilder s, View view, int depth)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            if (view.Id != 0)
            {
                s.Append(' ', depth * 2).Append(Host.ResourceName("Id", view.Id)).Append(' ').Append(view.GetType().Name);
                if (view is TextView text && text.Text != null) s.Append(" \"").Append(text.Text).Append('"');
                if (view is TextView icon && icon.Icon != null) s.Append(" icon=").Append(icon.Icon);
                if (view is ImageView image && image.Image != null) s.Append(" image=").Append(image.Image);
                if (view is CompoundButton button && button.Checked) s.Append(" checked");
                if (view is SeekBar seek) s.Append(" progress=").Append(seek.Progress);
                if (view is ListView list) s.Append(" selection=").Append(list.Selection);
                if (view is ViewPager pager) s.Append(" page=").Append(pager.CurrentItem);
                s.AppendLine();
                depth++;
            }
            if (view is ViewPager p) { Print(s, p.CurrentPage, depth); return; }
            if (!(view is ViewGroup group)) return;
            for (int i = 0; i < group.Children.Count; i++)
            {
                if (view is ListView) s.Append(' ', depth * 2).AppendLine("row " + i);
                Print(s, group.Children[i], view is ListView ? depth + 1 : depth);
            }
        }
    }
}
