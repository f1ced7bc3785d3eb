using System.Globalization;

namespace Lanrora.BaseClassLibrary
{
    public static class StringEx
    {
        /// <summary>
        /// Longest prefix that both strings share, compared char by char in the invariant culture;
        /// the prefix is taken from the first string.
        /// </summary>
        public static string LongestCommonInvariantPrefix(string first, string second, bool ignoreCase)
        {
            TextInfo textInfo = CultureInfo.InvariantCulture.TextInfo;
            int length = 0;
            while (length < first.Length && length < second.Length
                && (ignoreCase ? textInfo.ToUpper(first[length]) == textInfo.ToUpper(second[length]) : first[length] == second[length]))
            {
                length++;
            }
            return first.Substring(0, length);
        }

        /// <summary>
        /// The part of the string after the first occurrence of prefix; the whole string when
        /// prefix does not occur in it.
        /// </summary>
        public static string SubstringAfter(this string value, string prefix)
        {
            int index = value.IndexOf(prefix, System.StringComparison.Ordinal);
            return index < 0 ? value : value.Substring(index + prefix.Length);
        }
    }
}
