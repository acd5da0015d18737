// Stands in for Android's Android.Content, Android.Content.PM and Android.Net: the context of the
// app's one process, intents, broadcast receivers, the package manager and content URIs, over
// Android.Host's package.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Host;

namespace Android.Content
{
    /// <summary>
    /// Every context of the app (application, activity, service) reaches the same package,
    /// folders and system services.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string NotificationService = "notification";

        public Context ApplicationContext => Application.Context;

        public string PackageName => Package.Name;

        public PackageManager PackageManager { get; } = new PackageManager();

        public ApplicationInfo ApplicationInfo => new ApplicationInfo(Package.DataDir, Package.Name);

        public Java.IO.File FilesDir => Package.Folder(Path.Combine(Package.DataDir, "files"));

        public Java.IO.File CacheDir => Package.Folder(Path.Combine(Package.DataDir, "cache"));

        public Java.IO.File GetExternalFilesDir(string type)
        {
            return Package.Folder(Path.Combine(Package.ExternalDir, "files", type ?? ""));
        }

        public string GetString(int resId)
        {
            return Package.GetString(resId);
        }

        /// <summary>
        /// The ActivityManager, AlarmManager or NotificationManager; null for any other name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            return name switch
            {
                ActivityService => ActivityManager.Instance,
                AlarmService => AlarmManager.Instance,
                NotificationService => NotificationManager.Instance,
                _ => null
            };
        }

        /// <summary>
        /// Outside an activity, as on Android, the intent must ask for a new task.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            if (!(this is Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
            {
                // Android throws AndroidRuntimeException with this message here, while this stub
                // throws InvalidOperationException, so code that catches the Android exception
                // type will not catch this one.
                throw new InvalidOperationException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            }
            ActivityThread.StartActivity(intent);
        }

        public void StartService(Intent service)
        {
            ActivityThread.StartService(service);
        }

        public void StartForegroundService(Intent service)
        {
            // In this stub this only starts the service. Android also requires the started service
            // to call StartForeground within a few seconds, or it stops the app; nothing here
            // enforces that.
            ActivityThread.StartService(service);
        }

        public bool StopService(Intent name)
        {
            return ActivityThread.StopService(name);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionLockedBootCompleted = "android.intent.action.LOCKED_BOOT_COMPLETED";
        public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryLeanbackLauncher = "android.intent.category.LEANBACK_LAUNCHER";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        /// <summary>
        /// An explicit intent: it names the class of the app that takes it.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            // In this stub the context is ignored, and the component's package is always the app's
            // own. Android takes the package from the context.
            Component = type;
        }

        public string Action { get; internal set; }

        internal Type Component { get; }

        internal ActivityFlags Flags { get; private set; }

        internal string Type { get; private set; }

        internal List<string> Categories { get; } = new List<string>();

        /// <summary>
        /// Action, component and categories, which Android compares to match two intents.
        /// </summary>
        internal string FilterKey => $"{Action}|{Component?.FullName}|{string.Join(",", Categories)}";

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, Android.OS.IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add($"act={Action}");
            if (Categories.Count > 0) parts.Add($"cat=[{string.Join(",", Categories)}]");
            if (Type != null) parts.Add($"typ={Type}");
            if (Flags != 0) parts.Add($"flg=0x{(int)Flags:x}");
            if (Component != null) parts.Add($"cmp={Package.Name}/{Component.FullName}");
            if (extras.Count > 0) parts.Add($"extras={{{string.Join(", ", extras.Select(e => $"{e.Key}={(e.Value is string[] a ? $"[{string.Join(", ", a)}]" : e.Value)}"))}}}");
            return $"Intent {{ {string.Join(" ", parts)} }}";
        }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        internal ComponentName(Type type)
        {
            ClassName = type.FullName;
        }

        public string ClassName { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }

    public enum IntentFilterPriority
    {
        HighPriority = 1000
    }

    public enum TrimMemory
    {
        Complete = 80
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        /// <summary>
        /// The intent that starts the package's MainLauncher activity in a new task; null for a
        /// package that is not installed or has none.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            // Only the app's own package is installed in this stub, so any other name gives null.
            // Android looks up every installed package.
            var launcher = packageName == Package.Name ? Package.LauncherActivity() : null;
            if (launcher == null)
            {
                return null;
            }
            var intent = new Intent(null, launcher) { Action = Intent.ActionMain };
            intent.Categories.Add("android.intent.category.LAUNCHER");
            return intent.AddFlags(ActivityFlags.NewTask);
        }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal ApplicationInfo(string dataDir, string processName)
        {
            DataDir = dataDir;
            ProcessName = processName;
        }

        public string DataDir { get; }

        public string ProcessName { get; }
    }
}

namespace Android.Net
{
    /// <summary>
    /// A content: URI, as a content provider hands it out.
    /// </summary>
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        readonly string uri;

        internal Uri(string uri)
        {
            this.uri = uri;
        }

        public override string ToString()
        {
            return uri;
        }
    }
}
