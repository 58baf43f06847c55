using System;
using System.Text.RegularExpressions;

namespace RaltaRix
{
    public static class StringX
    {    
        /// <summary>
        /// Wildcard string match, case insensitive, includes slashes. Supports * and ?.
        /// </summary>
        public static bool GlobMatch(this string nameOrPath, string globPattern)
            => new Regex(
                "^" + Regex.Escape(globPattern).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                RegexOptions.IgnoreCase | RegexOptions.Singleline
            ).IsMatch(nameOrPath);

        /// <summary>
        /// Converts <b>SNAKE_CASE</b> to <b>CamelCase</b>.
        /// </summary>
        public static string ToCamelCase(this string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;

            var length = value.Length;
            var newValue = new char[length];
            var index = 0;
            var isFirstCharacter = true;
            for (int i = 0; i < length; i++)
            {
                if (value[i] == '_') isFirstCharacter = true;
                else
                {
                    // Letters after the first in each segment are lowered, so "MAX_HP" becomes
                    // "MaxHp"; repeated or edge underscores are dropped.
                    newValue[index++] = isFirstCharacter ? char.ToUpperInvariant(value[i]) : char.ToLowerInvariant(value[i]);
                    isFirstCharacter = false;
                }
            }

            // Only the filled prefix is used, since removed underscores leave unused slots.
            return new string(newValue, 0, index);
        }

        public static bool isNOE(this string value) => string.IsNullOrEmpty(value);

        /// <summary>
        /// Removes "(Clone)" suffix from a string if there was ever going to be one.
        /// Useful when dealing with GameObject names.
        /// </summary>
        /// <param name="value">An object name.</param>
        /// <returns>The input string, if it wasn't suffixed with "(Clone)", or the
        /// same string after truncating the suffix.</returns>
        public static string StripClonePostfix(this string value)
        {
            const string lexeme = "(Clone)";
            // Cuts everything from the last "(Clone)" onward, even when it is not at the end of
            // the name.
            var lastIndex = value.LastIndexOf(lexeme, StringComparison.Ordinal);
            if (lastIndex != -1) return value.Remove(lastIndex);
            else return value;
        }
    }

}
