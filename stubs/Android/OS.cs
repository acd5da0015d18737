// Stands in for Android's Android.OS, Android.Util and Android.Runtime: the bundle, the device's
// build (Android 10), the process, logcat (standard error) and Xamarin's runtime attributes and
// unhandled-exception event.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Android.OS
{
    /// <summary>
    /// What an intent can carry across processes.
    /// </summary>
    public interface IParcelable
    {
    }

    /// <summary>
    /// The interface a bound service hands out; this app binds none.
    /// </summary>
    public interface IBinder
    {
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public string GetString(string key)
        {
            return strings.TryGetValue(key, out var value) ? value : null;
        }

        public void PutString(string key, string value)
        {
            strings[key] = value;
        }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        O = 26,
        Q = 29
    }

    /// <summary>
    /// The stand-in device: the host's machine name and processor; what a maker burns into a real
    /// build (maker, model, board, bootloader) is "unknown", as Android reports a value it lacks.
    /// </summary>
    public static class Build
    {
        const string Unknown = "unknown";

        public static string Manufacturer => Unknown;

        public static string Model => Unknown;

        public static string Board => Unknown;

        public static string Bootloader => Unknown;

        public static string Device => Environment.MachineName;

        public static string Hardware => RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant();

        public static string CpuAbi => RuntimeInformation.ProcessArchitecture switch
        {
            Architecture.X64 => "x86_64",
            Architecture.X86 => "x86",
            Architecture.Arm64 => "arm64-v8a",
            Architecture.Arm => "armeabi-v7a",
            _ => Unknown
        };

        /// <summary>
        /// Empty: the device has no second ABI.
        /// </summary>
        public static string CpuAbi2 => "";

        public static string Fingerprint => $"{Manufacturer}/{Model}/{Device}:{VERSION.Release}/{VERSION.Codename}:user/release-keys";

        /// <summary>
        /// The stand-in device runs a release build of Android 10.
        /// </summary>
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;

            public static string Codename => "REL";

            public static string Release => "10";
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }
    }
}

namespace Android.Util
{
    /// <summary>
    /// Logcat: lines go to standard error, leaving standard output to what the screen shows.
    /// </summary>
    public static class Log
    {
        public static void Debug(string tag, string msg)
        {
            Console.Error.WriteLine($"D/{tag}: {msg}");
        }

        public static void Error(string tag, string msg)
        {
            Console.Error.WriteLine($"E/{tag}: {msg}");
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
    }

    public static class AndroidEnvironment
    {
        /// <summary>
        /// Raised for an exception left unhandled on the main thread; the process then ends.
        /// </summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        internal static void Raise()
        {
            UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs());
        }
    }
}
