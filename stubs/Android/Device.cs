// Stands in for Android's device side: the app's main thread, the start of the app's process and
// the user's input, the entry points that a launcher (stubs/AndroidHost) or a test calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    /// <summary>
    /// The device. The app's code runs on its main thread, as on Android: lifecycle calls, input,
    /// broadcasts, alarms and whatever the app posts there (RunOnUiThread, awaits on that thread).
    /// </summary>
    public static class Device
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };

        static Device()
        {
            mainThread.Start();
        }

        /// <summary>
        /// Ends the app's process (JavaSystem.Exit, `pm clear`, a crash); Environment.Exit unless
        /// the caller, such as a test, puts something else here.
        /// </summary>
        public static Action<int> Exit { get; set; } = Environment.Exit;

        internal static bool OnMainThread => Thread.CurrentThread == mainThread;

        /// <summary>
        /// The device's data root that the app's package was loaded with.
        /// </summary>
        public static string DataRoot => Package.Root;

        /// <summary>
        /// Queues the action on the main thread; an exception it throws is unhandled, as a fault
        /// of the app is: AndroidEnvironment.UnhandledExceptionRaiser, then the process ends.
        /// </summary>
        public static void Post(Action action)
        {
            queue.Add(action);
        }

        /// <summary>
        /// Runs the action on the main thread, then waits until the main thread has also run what
        /// the action queued there (a committed fragment, a started activity).
        /// </summary>
        public static void Run(Action action)
        {
            if (OnMainThread)
            {
                action();
                return;
            }
            Wait(action);
            // Checked on the main thread, where nothing else runs meanwhile: from another thread,
            // an item just taken from the queue but still running would look done.
            var idle = false;
            while (!idle)
            {
                Wait(() => idle = queue.Count == 0);
            }
        }

        /// <summary>
        /// Starts the app as Android does: its class marked [Application] is created on the main
        /// thread through the (IntPtr, JniHandleOwnership) constructor, OnCreate runs, then the
        /// activity marked MainLauncher is started.
        /// </summary>
        public static Application Launch(Assembly app)
        {
            Application application = null;
            Run(() =>
            {
                var type = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                application = (Application)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
                application.OnCreate();
                application.StartActivity(application.PackageManager.GetLaunchIntentForPackage(application.PackageName));
            });
            return application;
        }

        /// <summary>
        /// The views that have an id on the screen of the top activity, by id name (Resource.Id),
        /// in layout order.
        /// </summary>
        public static IList<KeyValuePair<string, View>> Views()
        {
            var views = new List<KeyValuePair<string, View>>();
            void Add(View view)
            {
                if (view.Id != View.NoId)
                {
                    views.Add(new KeyValuePair<string, View>(Package.ResourceName("Id", view.Id), view));
                }
                foreach (var child in (view as ViewGroup)?.Children ?? new List<View>())
                {
                    Add(child);
                }
            }
            Run(() =>
            {
                var content = ActivityThread.Top?.Content;
                if (content != null)
                {
                    Add(content);
                }
            });
            return views;
        }

        /// <summary>
        /// The encoded image (PNG or JPEG) that the ImageView shows; null when it shows none.
        /// </summary>
        public static byte[] Image(ImageView view)
        {
            return view.Drawable?.Bytes;
        }

        /// <summary>
        /// Taps the view with this id name on the top activity's screen, as a touch does: only a
        /// shown and enabled view takes it (a toggle button flips). False when none took it.
        /// </summary>
        public static bool Tap(string id)
        {
            var view = Views().FirstOrDefault(v => v.Key == id).Value;
            var taken = false;
            Run(() =>
            {
                taken = view != null && view.Enabled && view.Shown;
                if (taken)
                {
                    view.PerformClick();
                }
            });
            return taken;
        }

        /// <summary>
        /// Presses a button of the dialog shown last: true the positive one, false the negative,
        /// null the neutral. False when no dialog is shown or it has no such button.
        /// </summary>
        public static bool AnswerDialog(bool? answer)
        {
            var answered = false;
            Run(() => answered = AlertDialog.Showing.LastOrDefault()?.Answer(answer) ?? false);
            return answered;
        }

        /// <summary>
        /// Sends a broadcast as the system does (BOOT_COMPLETED, MY_PACKAGE_REPLACED): to the
        /// receivers whose [BroadcastReceiver]/[IntentFilter] take it, or to the one receiver that
        /// an explicit intent names. Gives how many took it.
        /// </summary>
        public static int SendBroadcast(Intent intent)
        {
            var taken = 0;
            Run(() => taken = ActivityThread.SendBroadcast(intent));
            return taken;
        }

        /// <summary>
        /// The alarms set and not gone off yet that start one of the app's activities, with the
        /// wall-clock time (ms since 1970) each is due. Android's alarms outlive the app's process
        /// and start it again; these end with this process, so a launcher that ends it hands them on.
        /// </summary>
        public static IList<(Intent Intent, long TriggerAtMillis)> ActivityAlarms()
        {
            return AlarmManager.Instance.PendingActivities();
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    try
                    {
                        AndroidEnvironment.Raise();
                    }
                    catch (Exception)
                    {
                    }
                    Console.Error.WriteLine($"FATAL EXCEPTION: main{Environment.NewLine}{ex}");
                    Exit(1);
                }
            }
        }

        static void Wait(Action action)
        {
            using var done = new ManualResetEventSlim();
            queue.Add(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }

        /// <summary>
        /// Brings awaits that started on the main thread back to it, as Android's does.
        /// </summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(() => d(state));
            }
        }
    }
}
