/*
 * Looks up one value in Config.ini under the application base directory, rereading the whole file
 * on each call.
 */
using System;
using System.IO;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 读取站点目录下的 Config.ini
    /// </summary>
    public class INITools
    {
        public static string GetIniKeyValue(string section, string key)
        {
            string current = "";
            foreach (string raw in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.ini")))
            {
                string line = raw.Trim();
                int index = line.IndexOf('=');
                // Section and key match ignoring case; the first matching line wins, and its value
                // is everything after the first '=', trimmed, so "Path = a=b" gives "a=b".
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2).Trim();
                else if (index > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, index).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(index + 1).Trim();
            }
            // A missing section or key gives ""; lines before any header match only section "".
            return "";
        }
    }
}
