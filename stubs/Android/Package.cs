// Stands in for Android's package manager and resource system for the one installed app: its
// manifest, its resources (ids from its Resource class, values from its Resources folder) and its
// data folders under the device's data root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Host
{
    /// <summary>
    /// The installed app, loaded when its Application is created. AndroidManifest.xml and the
    /// Resources folder are read beside the app's assembly.
    /// </summary>
    internal static class Package
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static readonly Dictionary<(string, int), string> names = new Dictionary<(string, int), string>();
        static readonly Dictionary<(string, string), int> ids = new Dictionary<(string, string), int>();
        static Dictionary<string, string> strings;
        static List<string> permissions;
        static XElement manifest;
        static string folder;

        internal static Assembly Assembly { get; private set; }
        internal static string Name { get; private set; }
        internal static string Root { get; private set; }
        internal static string DataDir { get; private set; }
        internal static string ExternalDir { get; private set; }
        static string GrantsFile { get; set; }

        internal static void Load(Assembly app)
        {
            Assembly = app;
            folder = Path.GetDirectoryName(app.Location);
            manifest = XDocument.Load(Path.Combine(folder, "AndroidManifest.xml")).Root;
            Name = (string)manifest.Attribute("package");
            permissions = manifest.Elements("uses-permission").Select(e => (string)e.Attribute(AndroidNs + "name")).ToList();

            // The data root is `--data DIR` on the command line, else ANDROID_DATA_ROOT.
            var args = Environment.GetCommandLineArgs();
            var at = Array.IndexOf(args, "--data");
            var root = at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable("ANDROID_DATA_ROOT");
            root = Root = Path.GetFullPath(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "android-data") : root);
            DataDir = Path.Combine(root, "data", "data", Name);
            ExternalDir = Path.Combine(root, "storage", "emulated", "0", "Android", "data", Name);
            GrantsFile = Path.Combine(root, "data", "system", Name + ".permissions");

            var resource = app.GetTypes().Single(t => t.Name == "Resource" && !t.IsNested);
            foreach (var kind in resource.GetNestedTypes())
            {
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetRawConstantValue();
                    names[(kind.Name, id)] = field.Name;
                    ids[(kind.Name, field.Name)] = id;
                }
            }
        }

        /// <summary>
        /// The name of the app's resource of this kind (Layout, Id, String, Style...) and id.
        /// </summary>
        internal static string ResourceName(string kind, int id)
        {
            return names.TryGetValue((kind, id), out var name) ? name : throw new KeyNotFoundException($"Resource ID #0x{id:x} ({kind})");
        }

        internal static int ResourceId(string kind, string name)
        {
            return ids.TryGetValue((kind, name), out var id) ? id : throw new KeyNotFoundException($"No resource found for {kind} {name}");
        }

        /// <summary>
        /// A string of the framework (Android.Resource.String) or of the app's values/strings.xml.
        /// </summary>
        internal static string GetString(int id)
        {
            if (Resource.String.Values.TryGetValue(id, out var framework))
            {
                return framework;
            }
            strings ??= XDocument.Load(Path.Combine(folder, "Resources", "values", "strings.xml")).Root.Elements("string")
                .ToDictionary(e => (string)e.Attribute("name"), e => Regex.Replace(e.Value.Trim(), @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value));
            return strings[ResourceName("String", id)];
        }

        internal static XElement Layout(int id)
        {
            return XDocument.Load(Path.Combine(folder, "Resources", "layout", ResourceName("Layout", id) + ".xml")).Root;
        }

        /// <summary>
        /// The manifest's provider of this authority; null when there is none.
        /// </summary>
        internal static XElement Provider(string authority)
        {
            return manifest.Element("application")?.Elements("provider").FirstOrDefault(p => (string)p.Attribute(AndroidNs + "authorities") == authority);
        }

        /// <summary>
        /// A resource of Resources/xml named as the manifest names it (@xml/name).
        /// </summary>
        internal static XElement Xml(string reference)
        {
            return XDocument.Load(Path.Combine(folder, "Resources", "xml", reference.Substring(reference.IndexOf('/') + 1) + ".xml")).Root;
        }

        /// <summary>
        /// The folder, created if missing, as Android's getFilesDir and the like do.
        /// </summary>
        internal static Java.IO.File Folder(string path)
        {
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        internal static bool Granted(string permission)
        {
            return File.Exists(GrantsFile) && File.ReadAllLines(GrantsFile).Contains(permission);
        }

        /// <summary>
        /// The user's answer to a runtime permission request: yes to a permission that the manifest
        /// declares, which is kept until `pm clear`; a permission not declared is denied.
        /// </summary>
        internal static bool Grant(string permission)
        {
            var granted = permissions.Contains(permission);
            if (granted && !Granted(permission))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(GrantsFile));
                File.AppendAllLines(GrantsFile, new[] { permission });
            }
            Console.WriteLine($"Permission: {permission} {(granted ? "granted" : "denied")}");
            return granted;
        }

        /// <summary>
        /// `pm clear`: the app's data, its external files and its granted permissions are removed.
        /// </summary>
        internal static void Clear()
        {
            foreach (var dir in new[] { DataDir, ExternalDir }.Where(Directory.Exists))
            {
                Directory.Delete(dir, true);
            }
            File.Delete(GrantsFile);
        }

        internal static Type LauncherActivity()
        {
            return Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        /// <summary>
        /// A receiver class that its [BroadcastReceiver] puts in the manifest, enabled.
        /// </summary>
        internal static bool Declared(Type type)
        {
            return type.IsSubclassOf(typeof(BroadcastReceiver)) && !type.IsAbstract && type.GetCustomAttribute<BroadcastReceiverAttribute>()?.Enabled == true;
        }

        /// <summary>
        /// The enabled [BroadcastReceiver] classes with an [IntentFilter] that takes the intent's
        /// action, highest priority first.
        /// </summary>
        internal static IEnumerable<Type> Receivers(Intent intent)
        {
            return Assembly.GetTypes()
                .Where(Declared)
                .SelectMany(t => t.GetCustomAttributes<IntentFilterAttribute>()
                    .Where(f => f.Actions.Contains(intent.Action))
                    .Select(f => (Type: t, f.Priority)))
                .OrderByDescending(r => r.Priority)
                .Select(r => r.Type)
                .Distinct();
        }
    }
}
