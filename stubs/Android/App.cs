// Stands in for Android's Android.App: the application, activities and fragments with their
// lifecycle in Android's order, dialogs, pending intents, alarms, services with their notification
// and the activity manager, all in this process and on the main thread of Android.Host.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Application : Context
    {
        /// <summary>
        /// Creating the Application starts the app's process: its package is loaded.
        /// </summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Package.Load(GetType().Assembly);
            Context = this;
        }

        public static Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }

        public virtual void OnLowMemory()
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }
    }

    public class Activity : ContextThemeWrapper
    {
        // 0 initialized or destroyed, 1 created, 2 started, 3 resumed.
        internal int Level;
        internal ViewGroup Content;

        public Activity()
        {
            FragmentManager = new FragmentManager(this);
        }

        public FragmentManager FragmentManager { get; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public void SetContentView(int layoutResID)
        {
            Content = new FrameLayout(this);
            new LayoutInflater(this).Inflate(layoutResID, Content, true);
        }

        public View FindViewById(int id)
        {
            return Content?.FindViewById(id);
        }

        /// <summary>
        /// Runs the action now when called on the main thread, else queues it there.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            if (Device.OnMainThread)
            {
                action();
            }
            else
            {
                Device.Post(action);
            }
        }

        public void Finish()
        {
            Device.Post(() => ActivityThread.Finish(this));
        }

        /// <summary>
        /// Moves through the lifecycle to the level, calling OnCreate on the way up and taking the
        /// fragments along; a stop (not a destroy) saves the fragments' state, after OnStop.
        /// </summary>
        internal void MoveTo(int target)
        {
            while (Level < target)
            {
                if (Level++ == 0)
                {
                    OnCreate(null);
                }
                FragmentManager.MoveAll();
            }
            while (Level > target)
            {
                Level--;
                FragmentManager.MoveAll();
                if (Level == 1 && target == 1)
                {
                    FragmentManager.SaveState();
                }
            }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        // 0 detached, 1 created, 2 view created, 3 started, 4 resumed.
        internal int Level;
        internal int ContainerId;

        public Activity Activity { get; private set; }

        public View View { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnDestroy()
        {
        }

        public string GetString(int resId)
        {
            return Package.GetString(resId);
        }

        public string GetText(int resId)
        {
            return Package.GetString(resId);
        }

        internal void MoveTo(int target, Activity activity)
        {
            while (Level < target)
            {
                switch (Level++)
                {
                    case 0:
                        Activity = activity;
                        OnCreate(null);
                        break;
                    case 1:
                        // The view goes into its container before OnViewCreated, as Android does.
                        var container = activity.FindViewById(ContainerId) as ViewGroup;
                        View = OnCreateView(new LayoutInflater(activity), container, null);
                        if (View != null)
                        {
                            container?.AddView(View);
                            OnViewCreated(View, null);
                        }
                        break;
                    case 2:
                        OnStart();
                        break;
                    case 3:
                        OnResume();
                        break;
                }
            }
            while (Level > target)
            {
                switch (Level--)
                {
                    case 4:
                        OnPause();
                        break;
                    case 3:
                        OnStop();
                        break;
                    case 2:
                        View?.Parent?.RemoveView(View);
                        View = null;
                        break;
                    case 1:
                        OnDestroy();
                        Activity = null;
                        break;
                }
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        public Fragment FindFragmentById(int id)
        {
            return added.LastOrDefault(f => f.ContainerId == id);
        }

        // A fragment goes one level past its activity: created means the view is created too.
        int FragmentLevel => activity.Level == 0 ? 0 : activity.Level + 1;

        internal void Add(int containerViewId, Fragment fragment)
        {
            fragment.ContainerId = containerViewId;
            added.Add(fragment);
            fragment.MoveTo(FragmentLevel, activity);
        }

        internal void Remove(Fragment fragment)
        {
            added.Remove(fragment);
            fragment.MoveTo(0, activity);
        }

        internal void MoveAll()
        {
            foreach (var fragment in added.ToList())
            {
                fragment.MoveTo(FragmentLevel, activity);
            }
        }

        internal void SaveState()
        {
            foreach (var fragment in added)
            {
                fragment.OnSaveInstanceState(new Bundle());
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            operations.Add(() => manager.Add(containerViewId, fragment));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            operations.Add(() => manager.Remove(fragment));
            return this;
        }

        /// <summary>
        /// The operations run in order on the main thread's next turn, as Android runs a commit.
        /// </summary>
        public void Commit()
        {
            Device.Post(() => operations.ForEach(operation => operation()));
        }
    }

    /// <summary>
    /// A dialog is printed to standard output when shown; Device.AnswerDialog presses a button.
    /// </summary>
    public class AlertDialog : Java.Lang.Object
    {
        internal static readonly List<AlertDialog> Showing = new List<AlertDialog>();

        readonly Dictionary<bool?, (string Text, EventHandler Handler)> buttons;

        AlertDialog(Dictionary<bool?, (string, EventHandler)> buttons)
        {
            this.buttons = buttons;
        }

        /// <summary>
        /// The button's handler runs and the dialog is dismissed.
        /// </summary>
        internal bool Answer(bool? answer)
        {
            if (!buttons.TryGetValue(answer, out var button))
            {
                return false;
            }
            Showing.Remove(this);
            button.Handler?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Dictionary<bool?, (string, EventHandler)> buttons = new Dictionary<bool?, (string, EventHandler)>();
            string title;
            string message;

            public Builder(Context context, int themeResId)
            {
                // An id that is not one of the app's styles fails, as on Android.
                Package.ResourceName("Style", themeResId);
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler handler)
            {
                buttons[true] = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler handler)
            {
                buttons[false] = (text, handler);
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler handler)
            {
                buttons[null] = (text, handler);
                return this;
            }

            public AlertDialog Show()
            {
                var dialog = new AlertDialog(new Dictionary<bool?, (string, EventHandler)>(buttons));
                Showing.Add(dialog);
                var labels = buttons.Select(b => $"[{(b.Key == null ? "neutral" : b.Key == true ? "yes" : "no")}: {b.Value.Item1}]");
                Console.WriteLine($"Dialog: {title}{Environment.NewLine}  {message}{Environment.NewLine}  {string.Join(" ", labels)}");
                return dialog;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly bool activity;
        readonly int requestCode;
        readonly Intent intent;

        PendingIntent(bool activity, int requestCode, Intent intent)
        {
            this.activity = activity;
            this.requestCode = requestCode;
            this.intent = intent;
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(false, requestCode, intent);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(true, requestCode, intent);
        }

        /// <summary>
        /// Kind, request code and the intent's action, component and categories: Android takes two
        /// PendingIntents with these equal as the same one.
        /// </summary>
        internal string Key => $"{activity}|{requestCode}|{intent.FilterKey}";

        internal bool IsActivity => activity;

        internal Intent Intent => intent;

        public override string ToString()
        {
            return $"PendingIntent{{{(activity ? "activity" : "broadcast")} {intent}}}";
        }

        internal void Send()
        {
            if (activity)
            {
                ActivityThread.StartActivity(intent);
            }
            else
            {
                Device.Post(() => ActivityThread.SendBroadcast(intent));
            }
        }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1
    }

    public sealed class AlarmManager : Java.Lang.Object
    {
        internal static readonly AlarmManager Instance = new AlarmManager();

        readonly Dictionary<string, Timer> alarms = new Dictionary<string, Timer>();
        readonly Dictionary<Timer, (PendingIntent Operation, long TriggerAtMillis)> pending = new Dictionary<Timer, (PendingIntent, long)>();

        /// <summary>
        /// Sends the operation at the wall-clock time (ms since 1970) on a timer; an alarm set
        /// with the same PendingIntent replaces the earlier one. Each set is logged.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            var key = operation.Key;
            var delay = Math.Max(0, triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis());
            Android.Util.Log.Debug("AlarmManager", $"set {type} in {delay} ms: {operation}");
            lock (alarms)
            {
                if (alarms.Remove(key, out var earlier))
                {
                    pending.Remove(earlier);
                    earlier.Dispose();
                }
                Timer timer = null;
                timer = new Timer(_ =>
                {
                    lock (alarms)
                    {
                        if (!alarms.TryGetValue(key, out var current) || current != timer)
                        {
                            return;
                        }
                        alarms.Remove(key);
                        pending.Remove(timer);
                    }
                    timer.Dispose();
                    operation.Send();
                }, null, delay, Timeout.Infinite);
                alarms[key] = timer;
                pending[timer] = (operation, triggerAtMillis);
            }
        }

        /// <summary>
        /// The alarms not gone off yet that start an activity, with the time each is due.
        /// </summary>
        internal List<(Intent Intent, long TriggerAtMillis)> PendingActivities()
        {
            lock (alarms)
            {
                return pending.Values.Where(p => p.Operation.IsActivity).Select(p => (p.Operation.Intent, p.TriggerAtMillis)).ToList();
            }
        }
    }

    public sealed class ActivityManager : Java.Lang.Object
    {
        internal static readonly ActivityManager Instance = new ActivityManager();

        public static ActivityManager FromContext(Context context)
        {
            return (ActivityManager)context.GetSystemService(Context.ActivityService);
        }

        /// <summary>
        /// The app's one process, named after its package.
        /// </summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo>
        {
            new RunningAppProcessInfo(Package.Name, Android.OS.Process.MyPid())
        };

        public IList<RunningServiceInfo> GetRunningServices(int maxNum)
        {
            return ActivityThread.RunningServices().Take(maxNum).Select(t => new RunningServiceInfo(Package.Name, new ComponentName(t))).ToList();
        }

        public class RunningAppProcessInfo : Java.Lang.Object
        {
            internal RunningAppProcessInfo(string processName, int pid)
            {
                ProcessName = processName;
                Pid = pid;
            }

            public string ProcessName { get; }

            public int Pid { get; }
        }

        public class RunningServiceInfo : Java.Lang.Object
        {
            internal RunningServiceInfo(string process, ComponentName service)
            {
                Process = process;
                Service = service;
            }

            public string Process { get; }

            public ComponentName Service { get; }
        }
    }

    public enum StartCommandResult
    {
        Sticky = 1
    }

    public enum StartCommandFlags
    {
    }

    /// <summary>
    /// A service runs in this process: started by Context.StartService or StartForegroundService
    /// (created once, then OnStartCommand), ended by Context.StopService (OnDestroy).
    /// </summary>
    public abstract class Service : Context
    {
        bool foreground;

        public abstract IBinder OnBind(Intent intent);

        /// <summary>
        /// The service's notification, whose channel the app must have created, is shown (printed)
        /// when the service first goes foreground.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            if (!NotificationManager.Instance.Channels.Contains(notification.ChannelId))
            {
                throw new ArgumentException($"Bad notification for startForeground: invalid channel {notification.ChannelId}");
            }
            if (!foreground)
            {
                foreground = true;
                Console.WriteLine($"Notification: {notification.Title}: {notification.Text}");
            }
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }
    }

    public enum NotificationImportance
    {
        Low = 2
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        internal string Id { get; }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        internal HashSet<string> Channels { get; } = new HashSet<string>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            Channels.Add(channel.Id);
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string ChannelId { get; private set; }
        internal string Title { get; private set; }
        internal string Text { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                // An id that is not one of the app's drawables fails, as on Android.
                Package.ResourceName("Drawable", icon);
                return this;
            }

            public Notification Build()
            {
                return notification;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Process { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Banner { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public bool DirectBootAware { get; set; }
        public string Permission { get; set; }
    }

    /// <summary>
    /// The system's side of activities, services and broadcasts for the app's process.
    /// </summary>
    internal static class ActivityThread
    {
        static readonly List<Activity> activities = new List<Activity>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static int startId;

        internal static Activity Top => activities.LastOrDefault();

        /// <summary>
        /// An intent naming one of the app's activities starts it on the main thread's next turn;
        /// any other belongs to another app (home screen, share sheet) and is printed.
        /// </summary>
        internal static void StartActivity(Intent intent)
        {
            if (intent.Component == null)
            {
                Console.WriteLine($"Activity: {intent}");
                return;
            }
            Device.Post(() => Launch(intent));
        }

        /// <summary>
        /// The top activity pauses, the new one is created, started and resumed, then the one
        /// below stops; ClearTask ends every earlier activity.
        /// </summary>
        static void Launch(Intent intent)
        {
            var top = Top;
            var cleared = (intent.Flags & ActivityFlags.ClearTask) != 0 ? activities.ToList() : new List<Activity>();
            top?.MoveTo(2);
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activities.Add(activity);
            activity.MoveTo(3);
            foreach (var done in cleared)
            {
                activities.Remove(done);
                done.MoveTo(0);
            }
            if (top != null && !cleared.Contains(top))
            {
                top.MoveTo(1);
            }
        }

        internal static void Finish(Activity activity)
        {
            var wasTop = activity == Top;
            if (!activities.Remove(activity))
            {
                return;
            }
            if (wasTop)
            {
                activity.MoveTo(2);
                Top?.MoveTo(3);
            }
            activity.MoveTo(0);
        }

        /// <summary>
        /// Runs the user's answer to a runtime permission request: the system's dialog pauses the
        /// activity, the answer comes to OnRequestPermissionsResult, then it resumes.
        /// </summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Device.Post(() =>
            {
                activity.MoveTo(2);
                var results = permissions.Select(p => Package.Grant(p) ? Permission.Granted : Permission.Denied).ToArray();
                activity.OnRequestPermissionsResult(requestCode, permissions, results);
                activity.MoveTo(3);
            });
        }

        /// <summary>
        /// The service counts as running at once; it is created (first start) and started on the
        /// main thread's next turn.
        /// </summary>
        internal static void StartService(Intent intent)
        {
            var type = intent.Component ?? throw new ArgumentException($"Service Intent must be explicit: {intent}");
            lock (services)
            {
                services.TryAdd(type, null);
            }
            Device.Post(() =>
            {
                Service service;
                lock (services)
                {
                    if (!services.TryGetValue(type, out service))
                    {
                        return;
                    }
                    if (service == null)
                    {
                        services[type] = service = (Service)Activator.CreateInstance(type);
                    }
                }
                service.OnStartCommand(intent, 0, Interlocked.Increment(ref startId));
            });
        }

        /// <summary>
        /// True when the service was running; it stops at once and gets OnDestroy on the main thread.
        /// </summary>
        internal static bool StopService(Intent intent)
        {
            Service service;
            lock (services)
            {
                if (intent.Component == null || !services.Remove(intent.Component, out service))
                {
                    return false;
                }
            }
            if (service != null)
            {
                Device.Post(service.OnDestroy);
            }
            return true;
        }

        internal static List<Type> RunningServices()
        {
            lock (services)
            {
                return services.Keys.ToList();
            }
        }

        /// <summary>
        /// Delivers the broadcast to the receiver it names, when its [BroadcastReceiver] declares it
        /// in the manifest, else to those whose filters take it, each a new instance, on the main
        /// thread. Gives how many took it.
        /// </summary>
        internal static int SendBroadcast(Intent intent)
        {
            var receivers = (intent.Component != null ? new[] { intent.Component }.Where(Package.Declared) : Package.Receivers(intent)).ToList();
            foreach (var type in receivers)
            {
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Context, intent);
            }
            return receivers.Count;
        }
    }
}
