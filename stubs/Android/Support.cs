// Stands in for Android's Android.Manifest and Android.Resource constants and for the support
// library's ContextCompat and ActivityCompat permission calls.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Host;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }

    /// <summary>
    /// The framework's resources.
    /// </summary>
    public static class Resource
    {
        public static class String
        {
            public const int No = 17039369;
            public const int Yes = 17039379;

            internal static readonly Dictionary<int, string> Values = new Dictionary<int, string>
            {
                [No] = "Cancel",
                [Yes] = "OK"
            };
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int CheckSelfPermission(Context context, string permission)
        {
            return (int)(Package.Granted(permission) ? Permission.Granted : Permission.Denied);
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// The user answers on the main thread's next turn; see Package.Grant.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            ActivityThread.RequestPermissions(activity, permissions, requestCode);
        }
    }
}
