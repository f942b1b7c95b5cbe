/*
 * Checks of user-typed names.
 */
using System.Linq;

namespace Assets.Scripts.Tools
{
    public static class StringUtils
    {
        /// <summary>
        /// True when every character is ASCII.
        /// </summary>
        public static bool IsASCIIString(this string str)
        {
            return str.All(c => c < 128);
        }

        /// <summary>
        /// True when every character is an English letter or a digit.
        /// </summary>
        public static bool IsStringAlphanumeric(this string str)
        {
            return str.All(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'));
        }
    }
}
