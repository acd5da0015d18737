// Stands in for Android's Android.Manifest and Android.Resource constants and for the support
// library's ContextCompat and ActivityCompat permission calls and its FileProvider.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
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
    /// <summary>
    /// The content provider that the manifest declares for an authority, sharing the folders of its
    /// paths resource (android.support.FILE_PROVIDER_PATHS).
    /// </summary>
    public static class FileProvider
    {
        /// <summary>
        /// content://authority/name/relative-path for a file under one of the provider's paths;
        /// a file outside them fails, as on Android.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var provider = Package.Provider(authority) ?? throw new ArgumentException($"Couldn't find meta-data for provider with authority {authority}");
            var paths = provider.Elements("meta-data").Single(m => (string)m.Attribute(Package.AndroidNs + "name") == "android.support.FILE_PROVIDER_PATHS");
            var path = file.AbsolutePath;
            foreach (var root in Package.Xml((string)paths.Attribute(Package.AndroidNs + "resource")).Elements())
            {
                var folder = root.Name.LocalName switch
                {
                    "external-files-path" => context.GetExternalFilesDir(null).AbsolutePath,
                    _ => throw new XmlException($"Unknown element {root.Name.LocalName} in the provider's paths")
                };
                folder = Path.GetFullPath(Path.Combine(folder, (string)root.Attribute("path") ?? "")).TrimEnd('/') + "/";
                if (path.StartsWith(folder))
                {
                    return new Android.Net.Uri($"content://{authority}/{root.Attribute("name").Value}/{Uri.EscapeDataString(path.Substring(folder.Length)).Replace("%2F", "/")}");
                }
            }
            throw new ArgumentException($"Failed to find configured root that contains {path}");
        }
    }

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
