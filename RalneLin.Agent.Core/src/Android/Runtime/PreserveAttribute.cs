using System;

namespace Android.Runtime
{
    /// <summary>
    /// Linker hint: keeps the marked code when the app is linked for Android.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}
