/*
 * Keeps user preferences in memory as string pairs loaded from a tab-separated file at
 * construction, and writes them back only when Save is called. Numbers pass through the string
 * store in invariant culture, so a value saved as 0.5 reads back the same under any regional
 * format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace VoiceLab
{
    /// <summary>
    /// Preferences saved between sessions, in a small file of key/value lines.
    /// </summary>
    public class Settings
    {
        private readonly string path;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public readonly bool FirstRun;

        public Settings(string path)
        {
            this.path = path;
            // FirstRun is true when no file exists yet; the dictionary then starts empty and every
            // Get returns its fallback.
            FirstRun = !File.Exists(path);
            if (FirstRun) return;

            foreach (var line in File.ReadAllLines(path))
            {
                var cut = line.IndexOf('\t');
                // The key ends at the first tab, so values may contain tabs; lines with no tab or
                // a leading tab are skipped, and a repeated key keeps its last value.
                if (cut > 0) values[line.Substring(0, cut)] = line.Substring(cut + 1);
            }
        }

        public string Get(string key, string fallback)
        {
            return values.TryGetValue(key, out var value) ? value : fallback;
        }

        public double Get(string key, double fallback)
        {
            return double.TryParse(Get(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : fallback;
        }

        public void Set(string key, string value) { if (value == null) values.Remove(key); else values[key] = value; }
        public void Set(string key, double value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        /// <summary>Every saved key starting with the prefix.</summary>
        public List<string> Keys(string prefix)
        {
            return values.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).OrderBy(k => k).ToList();
        }

        public void Save()
        {
            var temp = path + ".tmp";
            // Writing to a side file first and then swapping it in keeps a complete old file in
            // place if writing fails partway.
            File.WriteAllLines(temp, values.Select(v => v.Key + "\t" + v.Value));
            if (File.Exists(path)) File.Replace(temp, path, null);
            else File.Move(temp, path);
        }
    }
}
