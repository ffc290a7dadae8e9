using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SOLVONIX_Broker
{
    /// <summary>
    /// The product's one flat key -> string settings store, kept in a JSON file (one object of
    /// string values). The file is FilePath: the BROKER_SETTINGS environment variable, or else
    /// BrokerSettings.json under the user's application data folder. A missing key (or file)
    /// reads as null, 0, false or the given default. A value may carry a description after its
    /// first space ("EAN - kod kreskowy"); GetPrefixValue, GetPrefixValueInt and GetEnum read
    /// only the part before it.
    /// </summary>
    public static class Settings
    {
        public static string FilePath = Environment.GetEnvironmentVariable("BROKER_SETTINGS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SOLVONIX", "BrokerSettings.json");

        /// <summary>Values of an open settings page, read in place of the file while a context is built from it.</summary>
        [ThreadStatic]
        static IDictionary<string, string> pageValues;

        internal static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                ?? new Dictionary<string, string>();
        }

        /// <summary>Stores the given values, keeping the other keys of the file; an empty value removes its key.</summary>
        internal static void Save(IDictionary<string, string> values)
        {
            var all = Load();
            foreach (var pair in values)
                if (string.IsNullOrEmpty(pair.Value))
                    all.Remove(pair.Key);
                else
                    all[pair.Key] = pair.Value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(all, Formatting.Indented));
        }

        /// <summary>Runs build with the given values taking the place of the stored ones.</summary>
        internal static T ReadFrom<T>(IDictionary<string, string> values, Func<T> build)
        {
            var previous = pageValues;
            pageValues = values;
            try
            {
                return build();
            }
            finally
            {
                pageValues = previous;
            }
        }

        public static bool Exists(string key)
        {
            return GetString(key) != null;
        }

        public static string GetString(string key)
        {
            if (pageValues != null && pageValues.TryGetValue(key, out var value))
                return value;
            return Load().TryGetValue(key, out value) ? value : null;
        }

        public static bool GetBool(string key)
        {
            var value = GetString(key)?.Trim();
            return value == "1" || (bool.TryParse(value, out var b) && b);
        }

        public static int GetInt(string key)
        {
            int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i);
            return i;
        }

        /// <summary>Reads "23.5" and "23,5" alike.</summary>
        public static decimal GetDecimal(string key)
        {
            decimal.TryParse(GetString(key)?.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out var d);
            return d;
        }

        public static T GetEnum<T>(string key, T defaultValue) where T : struct
        {
            return Enum.TryParse(GetPrefixValue(key), true, out T value) ? value : defaultValue;
        }

        public static string GetPrefixValue(string key)
        {
            var value = GetString(key)?.Trim();
            if (string.IsNullOrEmpty(value))
                return value;
            var space = value.IndexOf(' ');
            return space < 0 ? value : value.Substring(0, space);
        }

        public static long GetPrefixValueInt(string key)
        {
            long.TryParse(GetPrefixValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var l);
            return l;
        }
    }
}
