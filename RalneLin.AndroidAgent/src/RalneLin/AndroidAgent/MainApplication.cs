/*
 * Runs process-wide setup for the Android app and reacts to crashes and memory pressure. OnCreate
 * publishes the instance, hooks the unhandled-exception handler, creates the telemetry client,
 * works out the process type from the process-name suffix, bootstraps the container for that type,
 * and only then resolves the logger. The crash handler schedules MainActivity to relaunch with a
 * "crash" extra and kills the process. The memory callbacks use _logger, so they assume OnCreate
 * has finished.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.AndroidAgent.Infrastructure;

namespace RalneLin.AndroidAgent
{
    [Application(Banner = "@drawable/android_tv_banner")]
    public class MainApplication : Application
    {
        private ILogger<MainApplication> _logger;

        /// <summary>
        /// The crash handler uses this both as the intent's context and to finish the activity, so
        /// it must be assigned before a crash is handled.
        /// </summary>
        public static MainActivity Activity;

        public static MainApplication Instance { get; private set; }

        public AndroidAsyncTelemetryClient TelemetryClient { get; private set; }

        protected MainApplication(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, Android.Runtime.RaiseThrowableEventArgs raiseThrowableEventArgs)
        {
            var intent = new Intent(Activity, typeof(MainActivity));

            intent.PutExtra("crash", true);
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);

            // OneShot makes the pending intent usable only once, so the scheduled relaunch fires a
            // single time.
            var pendingIntent = PendingIntent.GetActivity(Instance, 0, intent, PendingIntentFlags.OneShot);
            var mgr = (AlarmManager)Instance.GetSystemService(Context.AlarmService);
            // Rtc uses wall-clock time, and adding 10000 ms fires the relaunch ten seconds after
            // the crash.
            mgr.Set(AlarmType.Rtc, Java.Lang.JavaSystem.CurrentTimeMillis() + 10000, pendingIntent);

            Activity.Finish();

            // Exiting with code 2 ends the process, so the alarm can start a fresh one.
            Java.Lang.JavaSystem.Exit(2);
        }

        public override void OnCreate()
        {
            base.OnCreate();

            Instance = this;
            Android.Runtime.AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;

            TelemetryClient = new AndroidAsyncTelemetryClient(this);

            int pid = Android.OS.Process.MyPid();
            string processName = ActivityManager.FromContext(this).RunningAppProcesses.FirstOrDefault(x => x.Pid == pid).ProcessName;
            Log.Debug("ralnelin-init", $"PackageName = {PackageName}");
            Log.Debug("ralnelin-init", $"processName = {processName}");
            // For package "a.b" and process "a.b:sync", skipping PackageName.Length + 1 characters
            // drops the colon and leaves "sync". The main process has the same name as the
            // package, so its suffix is empty.
            var processSufix = processName.Length == PackageName.Length ? "" : processName.Substring(PackageName.Length + 1);
            Log.Debug("ralnelin-init", $"processSufix = {processSufix}");

            // The parse ignores case, and an empty or unknown suffix falls back to Main.
            if (!Enum.TryParse<ProcessType>(processSufix, true, out var processType))
            {
                processType = ProcessType.Main;
            }

            Log.Debug("ralnelin-init", $"processType = {processType}");

            Bootstraper.Bootstrap(processType);

            // This works only after Bootstrap has built the container.
            _logger = IoC.Services.GetRequiredService<ILogger<MainApplication>>();
            _logger.LogInformation("Started app of type {Type}", processType);

            _logger.LogInformation($"Version {Build.VERSION.Codename} ({Build.VERSION.SdkInt}/{(int) Build.VERSION.SdkInt}); FilesDir.Path: {FilesDir.Path}; FilesDir.AbsolutePath: {FilesDir.AbsolutePath}; ApplicationInfo.DataDir: {ApplicationInfo.DataDir}; ApplicationInfo.ProcessName: {ApplicationInfo.ProcessName}");
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();

            using (_logger.BeginScope("MainApplication.OnLowMemory"))
            {
                _logger.LogDebug("Starting GC - TotalBytes: {TotalBytes}", GC.GetTotalMemory(false));
                // This runs a blocking, compacting full collection.
                GC.Collect(2, GCCollectionMode.Forced, true, true);
                _logger.LogWarning("GC Completed - TotalMemory - {TotalMemory}", GC.GetTotalMemory(false));
            }
        }

        public override void OnTrimMemory([Android.Runtime.GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);

            using (_logger.BeginScope("MainApplication.OnTrimMemory"))
            {
                _logger.LogDebug("Starting GC - TotalBytes: {TotalBytes}", GC.GetTotalMemory(false));
                // An optimized gen-0 request lets the runtime skip the collection.
                GC.Collect(0, GCCollectionMode.Optimized);
                _logger.LogInformation("GC Completed - TotalMemory - {TotalMemory}", GC.GetTotalMemory(false));
            }
        }
    }
}
