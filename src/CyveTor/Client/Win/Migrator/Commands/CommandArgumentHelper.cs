/*
 * Matches one command-line key ignoring case, checks its value and stores it. Because &&
 * short-circuits, isValid runs only when the key matches. The two-delegate overload lets one Func
 * both check and store the value.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands
{
    public static class CommandArgumentHelper
    {
        public static bool TryParse(string arg, string value, string key, Func<string, bool> set)
        {
            return TryParse(arg, value, key, set, x => { });
        }

        public static bool TryParse(string arg, string value, string key, Func<string, bool> isValid, Action<string> set)
        {
            if (String.Equals(arg, key, StringComparison.OrdinalIgnoreCase)
                && isValid(value))
            {
                set(value);
                return true;
            }

            return false;
        }
    }
}
