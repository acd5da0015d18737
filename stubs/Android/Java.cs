// Stands in for the Java side that Xamarin binds (Java.Lang, Java.IO, Java.Interop) and
// Android.Webkit's JavaScript interface attribute.
using System;
using Android.Host;

namespace Java.Lang
{
    /// <summary>
    /// The base of bound Java objects. There is no Java peer here, so disposing frees nothing.
    /// </summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The Java class that Xamarin binds to a .NET type; here named as the type is.
    /// </summary>
    public sealed class Class : Object
    {
        Class(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static Class FromType(Type type)
        {
            return new Class(type.FullName);
        }
    }

    public static class JavaSystem
    {
        public static void Exit(int status)
        {
            Device.Exit(status);
        }

        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }

    public class Runtime : Object
    {
        static readonly Runtime runtime = new Runtime();

        Runtime()
        {
        }

        public static Runtime GetRuntime()
        {
            return runtime;
        }

        /// <summary>
        /// Only `pm clear` of the app's own package runs here: like Android's package manager, it
        /// wipes the app's data and ends the app's process. Any other command fails to start.
        /// </summary>
        public void Exec(string[] progArray)
        {
            if (progArray.Length == 3 && progArray[0] == "pm" && progArray[1] == "clear" && progArray[2] == Package.Name)
            {
                Package.Clear();
                Device.Exit(0);
                return;
            }
            throw new System.IO.IOException($"Cannot run program \"{progArray[0]}\"");
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
    }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }
}
