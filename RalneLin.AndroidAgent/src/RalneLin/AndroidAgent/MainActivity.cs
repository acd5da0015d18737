/*
 * Serves as the launcher activity for both phones and TV launchers, and picks the first screen.
 * Every creation schedules a one-shot check by CheckAgentProcessReceiver. On a fresh start, Init
 * runs at once if the integrated pairing file exists or read-storage permission is already held;
 * otherwise Init runs after the permission request returns. Init sends an unconfigured device to
 * ConfigureFragment, a device with the pairing file to the home screen, and any other device to
 * ManageFragment. ConfigureFragment's callback then swaps in ManageFragment, and every fragment
 * goes into the same container.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using RalneLin.AndroidAgent.Fragments;
using Android.Support.V4.Content;
using Microsoft.Extensions.DependencyInjection;
using RalneLin.AndroidAgent.Infrastructure;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.AndroidAgent.Components;
using RalneLin.Agent.Core.Services;
using Java.Lang;

namespace RalneLin.AndroidAgent
{
    [Activity(
        Label = "ralneLin Agent",
        MainLauncher = true,
        Icon = "@drawable/icon",
        Theme = "@style/RalneLinTheme",
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
        )]
    [IntentFilter(new[] { Intent.ActionMain }, Categories = new[] { Intent.CategoryLeanbackLauncher })]
    public class MainActivity : Activity, ConfigureFragment.IConfigureCallback
    {
        // Schedules one RTC_WAKEUP alarm, which wakes the device, 45000 ms from now; a current
        // time of T ms fires at T + 45000. Repeated calls build an equal PendingIntent with
        // request code 0, so AlarmManager replaces the earlier alarm instead of adding another.
        private void ConfigureAlarmCheckAgentProcess()
        {
            var alarmIntent = new Intent(this, typeof(CheckAgentProcessReceiver));
            var pending = PendingIntent.GetBroadcast(this, 0, alarmIntent,0);
            var alarm = (AlarmManager)GetSystemService(AlarmService);
            alarm.Set(AlarmType.RtcWakeup, JavaSystem.CurrentTimeMillis() + 45000, pending);
        }

        // Logs each running process name from the list that CheckAgentProcessReceiver scans; any
        // exception is logged with its message rather than thrown.
        private void Test()
        {
            var log = IoC.Services.GetRequiredService<ILogger<MainActivity>>();
            try
            {
                var manager = (ActivityManager)Application.Context.GetSystemService(Context.ActivityService);
                var listProcess = manager.RunningAppProcesses;
                log.LogInformation("Start looking for runningAppProcess currently:");
                foreach (var processInfo in listProcess)
                {  
                    log.LogInformation($"ProcessName: "+processInfo.ProcessName);
                }
            }
                catch(System.Exception ex)
            {
                log.LogError(ex,$"ErrorMessage={ex.Message}");
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            MainApplication.Activity = this;
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Main);
            // Unlike the routing below, this runs on every creation, including re-creation with
            // saved state.
            ConfigureAlarmCheckAgentProcess();
            // A saved state means Android restores the existing fragment, so routing again is
            // skipped.
            if (savedInstanceState == null)
            {
                var applicationSettings = IoC.Services.GetRequiredService<ApplicationSettings>();
                var log = IoC.Services.GetRequiredService<ILogger<MainActivity>>();
                log.LogInformation("MainActivity OnCreate");
                // With the pairing file present, the storage permission check is skipped entirely.
                if (applicationSettings.IsGenericThirdPartyFileExists())
                {
                    Toast.MakeText(Application.Context, "Usando pareamento integrado com o CMS", ToastLength.Long).Show();
                    Init();
                }
                else if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) == (int)Permission.Denied)
                {
                    log.LogInformation("Requeting ReadExternalStorage permission");

                    // The result comes back in OnRequestPermissionsResult, which does not check
                    // this request code.
                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.ReadExternalStorage }, 1);
                }
                else
                {
                    Init();
                }
            }
        }

        private void Init()
        {
            var applicationSettings = IoC.Services.GetRequiredService<ApplicationSettings>();
            // A null, empty or whitespace-only token counts as not configured.
            if (string.IsNullOrWhiteSpace(applicationSettings.TokenApp))
            {
                GoToConfigureFragment();
            }
            else if (applicationSettings.IsGenericThirdPartyFileExists())
            {
                // ACTION_MAIN with CATEGORY_HOME opens the device's home screen instead of a
                // fragment here.
                var intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryHome);
                intent.SetFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
            }
            else
            {
                GoToManageFragment();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Init runs whatever the grant results are, so a denial still leads to a screen.
            Init();
        }

        private void GoToManageFragment()
        {
            var fragment = new ManageFragment();
            GoToFragment(fragment);
        }

        private void GoToConfigureFragment()
        {
            var fragment = new ConfigureFragment();
            GoToFragment(fragment);
        }

        void ConfigureFragment.IConfigureCallback.Configured()
        {
            // Moves the fragment change onto the UI thread, whichever thread invokes the callback.
            RunOnUiThread(() =>
            {
               GoToManageFragment();
            });
        }

        // Removing the current fragment and adding the new one in a single transaction keeps at
        // most one fragment from this method in manage_container. Commit is applied
        // asynchronously.
        private void GoToFragment(Android.App.Fragment fragment)
        {
            var transaction = FragmentManager.BeginTransaction();
            var replaceFragment = FragmentManager.FindFragmentById(Resource.Id.manage_container);
            if (replaceFragment != null)
            {
                transaction.Remove(replaceFragment);
            }
            transaction.Add(Resource.Id.manage_container, fragment);
            transaction.Commit();
        }
    }
}
