/*
 * Brings the agent back up when the device finishes booting, including the locked direct-boot
 * phase, or when this package is replaced. It writes a timestamped marker to a log file, shows a
 * toast, bootstraps the main process, and on Android 10 (Q) and later also opens MainActivity.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using RalneLin.AndroidAgent.Infrastructure;
using Java.Lang;
using Microsoft.Extensions.Logging;

namespace RalneLin.AndroidAgent
{
    [BroadcastReceiver(Enabled = true, Exported = true, DirectBootAware = true, Permission = "android.permission.RECEIVE_BOOT_COMPLETED")]
    [IntentFilter(new[] { Intent.ActionBootCompleted, Intent.ActionMyPackageReplaced, Intent.ActionLockedBootCompleted }, Priority = (int)IntentFilterPriority.HighPriority, Categories = new[] { Intent.CategoryDefault })]
    public class AutoStartBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // The empty catch keeps a failed write, such as storage not being readable yet during
            // locked boot, from stopping the rest of the receiver.
            try { File.WriteAllText("/storage/emulated/0/Android/data/com.ralnelin.agent2/files/logs/especial.log", $"{DateTime.Now}: AutoStartBroadcastReceiver"); } catch { }
            // Only a normal boot gets the "starting" toast; locked boot and package replacement
            // both fall into the "updated" branch.
            if (intent.Action == Intent.ActionBootCompleted)
            {
                Toast.MakeText(Application.Context, "ralneLin Agent is starting", ToastLength.Long).Show();
            }
            else
            {
                System.Console.WriteLine("ralneLin agent updated\nRestarting background service");
                Toast.MakeText(context, "ralneLin agent updated\nRestarting background service", ToastLength.Long).Show();
            }

            Bootstraper.Bootstrap(ProcessType.Main);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
            {
                Intent intentMainActivity = new Intent(context, typeof(MainActivity));
                // The receiver's context is not an activity, so Android requires the new-task flag
                // to start one from it.
                intentMainActivity.AddFlags(ActivityFlags.NewTask);
                context.StartActivity(intentMainActivity);
            }
        }
    }
}
