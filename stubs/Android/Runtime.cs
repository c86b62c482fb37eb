// Stand-in for Xamarin's Mono.Android (Android.Runtime) and the device's side of the Android host:
// the app's resources, the UI thread, the activity stack, services and the device settings.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace Android.Runtime
{
    /// <summary>
    /// Host runs posted actions one by one on a single background thread, counts queued actions and
    /// running services so Idle can wait for both, and reads resource ids, names, strings and the
    /// package name by reflection and from files next to the app's assembly.
    /// </summary>
    public static class ResourceIdManager
    {
        static bool updated;

        /// <summary>Hands the app's resource ids to the libraries' Resource classes, once.</summary>
        public static void UpdateIdValues()
        {
            if (updated || Host.App == null) return;
            updated = true;
            var method = Host.App.GetTypes().FirstOrDefault(t => t.Name == "Resource")?.GetMethod("UpdateIdValues");
            method?.Invoke(null, null);
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    /// <summary>Names the Java class a binding type stands for; the layout inflater looks types up by it.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>The device: the loaded app, its UI thread, activities, services and settings.</summary>
    internal static class Host
    {
        internal static Assembly App;
        internal static string AppDir => Path.GetDirectoryName(App.Location);

        // Device settings
        internal static string ExternalStorage = Path.Combine(Path.GetTempPath(), "sdcard");
        internal static volatile bool Online = true;
        internal static Android.Locations.Location LastLocation;
        internal static string AccountId, AccountName;

        // What the device shows besides the activities
        internal static readonly List<string> Browser = new List<string>();
        internal static readonly List<string> Shares = new List<string>();
        internal static readonly List<string> Posts = new List<string>();
        internal static readonly List<string> Crashes = new List<string>();
        internal static readonly List<Android.App.Activity> Stack = new List<Android.App.Activity>();

        // The UI thread
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread ui;
        static int pending, services;

        internal static bool OnUiThread => Thread.CurrentThread == ui;

        internal static void Start(Assembly app)
        {
            App = app;
            ui = new Thread(Loop) { IsBackground = true, Name = "main" };
            ui.Start();
        }

        static void Loop()
        {
            foreach (var action in queue.GetConsumingEnumerable())
            {
                // An uncaught exception is logged in Crashes and the loop goes on, whereas on
                // Android it ends the app's process.
                try { action(); }
                catch (Exception e) { Crash(e); }
                finally { Interlocked.Decrement(ref pending); }
            }
        }

        internal static void Crash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            lock (Crashes) Crashes.Add(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine("FATAL EXCEPTION: " + e);
        }

        internal static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        internal static void Invoke(Action action)
        {
            if (OnUiThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                done.Wait();
            }
            if (error != null) throw error;
        }

        /// <summary>Waits until the UI thread has nothing queued and, when asked, no service runs.</summary>
        internal static void Idle(bool withServices)
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < until && (pending > 0 || (withServices && services > 0))) Thread.Sleep(20);
        }

        internal static void RunService(Android.App.Service service, Android.Content.Intent intent)
        {
            Interlocked.Increment(ref services);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                // A throw is recorded like a UI-thread crash rather than ending the process as on
                // Android.
                try { lock (service.GetType()) service.HandleIntent(intent); }
                catch (Exception e) { Crash(e); }
                finally { Interlocked.Decrement(ref services); }
            });
        }

        // Resources of the app: names from its Resource class, files beside its assembly
        static Type ResourceClass(string kind)
        {
            return App.GetTypes().FirstOrDefault(t => t.Name == kind && t.DeclaringType?.Name == "Resource");
        }

        internal static int ResourceId(string kind, string name)
        {
            var field = ResourceClass(kind)?.GetField(name);
            return field == null ? 0 : Convert.ToInt32(field.GetValue(null));
        }

        internal static string ResourceName(string kind, int id)
        {
            return ResourceClass(kind)?.GetFields().FirstOrDefault(f => f.IsLiteral && Convert.ToInt32(f.GetValue(null)) == id)?.Name;
        }

        internal static string ResourceFile(string folder, string name)
        {
            var dir = Path.Combine(AppDir, "Resources", folder);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
        }

        static Dictionary<string, string> strings;
        internal static Dictionary<string, string> Strings => strings ?? (strings =
            XDocument.Load(Path.Combine(AppDir, "Resources", "values", "Strings.xml")).Root.Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value));

        static string package;
        internal static string PackageName => package ?? (package = (string)XDocument.Load(
            Path.Combine(AppDir, "Properties", "AndroidManifest.xml")).Root.Attribute("package"));

        /// <summary>Binding types by the Java class name in their Register attribute.</summary>
        static Dictionary<string, Type> registered;
        internal static Type JavaType(string name)
        {
            if (registered == null)
            {
                var assemblies = new[] { App }.Concat(App.GetReferencedAssemblies().Select(Assembly.Load)).Distinct();
                registered = assemblies.SelectMany(a => a.GetTypes())
                    .Select(t => new { t, r = t.GetCustomAttribute<RegisterAttribute>(false) })
                    .Where(x => x.r != null).ToDictionary(x => x.r.Name, x => x.t);
            }
            registered.TryGetValue(name, out var type);
            return type;
        }
    }
}
