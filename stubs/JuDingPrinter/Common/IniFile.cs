// Stand-in for JuDingPrinter.Common.IniFile: reads key=value pairs from an ini file's sections.
using System;
using System.IO;

namespace JuDingPrinter.Common
{
    public class IniFile
    {
        readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>The value of key in [section], "" when the file, section or key is missing.</summary>
        public string ReadIniData(string section, string key)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(eq + 1).Trim();
                }
            }
            return string.Empty;
        }
    }
}
