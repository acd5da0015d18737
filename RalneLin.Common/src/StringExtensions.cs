using System.Text.RegularExpressions;

namespace RalneLin.Common
{
    public static class StringExtensions
    {
        public static bool IsAlphanumeric(this string value)
        {
            Regex r = new Regex("^[a-zA-Z0-9]+$");
            return r.IsMatch(value);
        }

        public static string UnescapeJson(this string value)
        {
            // Repeats while an escaped quote remains, undoing multiple levels of escaping; an
            // escaped backslash of the innermost level, such as one in a file path, stays.
            while (value.Contains(@"\"""))
            {
                value = Regex.Unescape(value);

                // Strips quotes around embedded JSON objects so that nested strings become
                // objects.
                while (value.Contains("\"{"))
                {
                    value = value.Replace("\"{", "{");
                }

                while (value.Contains("}\""))
                {
                    value = value.Replace("}\"", "}");
                }

            }

            return value;
        }
    }
}
