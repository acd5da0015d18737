/*
 * Adds an ActivityManager extension that returns the running services matching both a process name
 * and a service class name.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace RalneLin.AndroidAgent.Helpers;

public static class ActivityManagerHelpers
{
    public static IEnumerable<ActivityManager.RunningServiceInfo?> FindServiceByName(this ActivityManager activityManager, string process, string serviceClassName)
    {
        // int.MaxValue requests every running service the manager reports; the filter runs lazily
        // when the result is enumerated.
        return activityManager.GetRunningServices(int.MaxValue).Where(x => x.Process == process && x.Service!.ClassName == serviceClassName);
    }
}
