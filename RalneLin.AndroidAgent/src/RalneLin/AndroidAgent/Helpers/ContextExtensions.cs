/*
 * Starts a service with StartForegroundService on Android O (API 26) and later, and with
 * StartService on older versions.
 */
using Android.Content;
using Android.OS;

namespace RalneLin.AndroidAgent.Helpers;

public static class ContextExtensions
{
    public static void StartForegroundServiceSafe(this Context context, Intent intent)
    {
        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            context.StartForegroundService(intent);
        }
        else
        {
            context.StartService(intent);
        }
    }
}
