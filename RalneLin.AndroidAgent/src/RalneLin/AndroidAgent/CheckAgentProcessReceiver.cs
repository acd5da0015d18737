using Android.App;
using Android.Content;
using RalneLin.Agent.Core.Infrastructure;
using Java.Lang;
using Microsoft.Extensions.Logging;
using System;

namespace RalneLin.AndroidAgent
{
    /// <summary>
    /// Alarm target scheduled by MainActivity; if no running process carries the package name, it
    /// relaunches the agent and exits the current process.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class CheckAgentProcessReceiver: BroadcastReceiver
    {
        private void LaunchAgentApp()
        {
            var context = Application.Context;
            var intent = context.PackageManager.GetLaunchIntentForPackage(Constants.PackageName);
            context.StartActivity(intent);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            var manager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);

            foreach (var processInfo in manager.RunningAppProcesses)
            {
                // Matches the full process name only, so a separate process named with a suffix
                // after the package name does not count as running.
                if (processInfo.ProcessName.Equals(Constants.PackageName))
                {
                    return;
                }
            }

            // Launched before the exit, since nothing in this process runs after it.
            LaunchAgentApp();
            try
            {
                // The catch only swallows exceptions that surface here.
                JavaSystem.Exit(2);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
