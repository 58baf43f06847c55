/*
 * Reads the process command line lazily into one static dictionary and answers lookups by name
 * from it. Each getter first calls Parse if the parsed flag is unset, so the first query of any
 * kind fills the table and later queries reuse it. Keys have leading dashes removed, and values
 * follow the first '='.
 */
using System;
using System.Collections.Generic;

namespace RaltaRix
{
    /// <summary>
    /// Utility class for working with command line arguments during
    /// batchmode.
    /// </summary>
    /// <remarks>
    /// This is a mutable stateful class, and should not be cached.
    /// </remarks>
    public static class CmdLineArgs
    {
        private static readonly char[] prefixes = new char[] { '-' };
        private static readonly char[] separators = new char[] { '=' };
        private static readonly Dictionary<string, string> args = new Dictionary<string, string>();
        private static bool parsed;

        private static void Parse()
        {
            string[] cmdLineArgs = Environment.GetCommandLineArgs();
            foreach (string arg in cmdLineArgs)
            {
                // "-width=800" gives key "width" with value "800", while "-batchmode" gives key
                // "batchmode" with a null value. Text with two or more '=' splits into three or
                // more parts, matches no case and is dropped. A repeated key keeps its last value.
                string[] split = arg.TrimStart(prefixes).Split(separators);
                switch (split.Length)
                {
                    case 0: continue;
                    case 1: args[split[0]] = null; continue;
                    case 2: args[split[0]] = split[1]; continue;
                }
            }
            parsed = true;
        }

        public static bool Has(string name)
        {
            if (!parsed) Parse();
            return args.ContainsKey(name);
        }

        public static int GetInt(string name)
        {
            if (!parsed) Parse();
            // A missing key or a value-less flag yields 0. Otherwise int.Parse throws on
            // non-numeric text.
            if (!args.TryGetValue(name, out var value) || string.IsNullOrEmpty(value))
                return default;

            return int.Parse(value);
        }

        public static float GetFloat(string name)
        {
            if (!parsed) Parse();
            if (!args.TryGetValue(name, out var value) || string.IsNullOrEmpty(value))
                return default;

            return float.Parse(value);
        }

        public static string GetString(string name)
        {
            if (!parsed) Parse();
            if (!args.TryGetValue(name, out var value) || string.IsNullOrEmpty(value))
                return default;

            return value;
        }
    }
}
