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
            // Repeats until no backslash remains, undoing multiple levels of escaping; a lone
            // backslash that Unescape cannot remove makes this throw or never end.
            while (value.Contains(@"\"))
            {
                value = System.Text.RegularExpressions.Regex.Unescape(value);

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
