using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Unbroken.ValtaLor.Windows.Native
{
    /// <summary>
    /// The private-profile (INI file) calls that IniFile makes, done in managed code so that they
    /// behave the same on Windows and elsewhere: sections and keys are matched without case,
    /// comments ('#', ';') and the lines of other sections are kept as they are.
    /// </summary>
    public static class NativeMethods
    {
        public static uint GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder result, int size, string filePath)
        {
            var value = defaultValue ?? string.Empty;
            if (File.Exists(filePath))
            {
                var inSection = false;
                foreach (var rawLine in File.ReadAllLines(filePath))
                {
                    var line = rawLine.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                        continue;
                    }
                    if (!inSection || line.StartsWith("#") || line.StartsWith(";"))
                        continue;
                    var equals = line.IndexOf('=');
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        value = line.Substring(equals + 1).Trim();
                        break;
                    }
                }
            }
            if (value.Length > size - 1)
                value = value.Substring(0, Math.Max(0, size - 1));
            result.Clear();
            result.Append(value);
            return (uint)value.Length;
        }

        public static bool WritePrivateProfileString(string section, string key, string value, string filePath)
        {
            var lines = File.Exists(filePath) ? new List<string>(File.ReadAllLines(filePath)) : new List<string>();
            var sectionStart = -1;
            var sectionEnd = lines.Count;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (!line.StartsWith("[") || !line.EndsWith("]"))
                    continue;
                if (sectionStart >= 0)
                {
                    sectionEnd = i;
                    break;
                }
                if (string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    sectionStart = i;
            }

            if (sectionStart < 0)
            {
                if (key == null || value == null)
                    return true;
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else if (key == null)
            {
                lines.RemoveRange(sectionStart, sectionEnd - sectionStart);
            }
            else
            {
                var found = false;
                for (var i = sectionStart + 1; i < sectionEnd; i++)
                {
                    var line = lines[i].Trim();
                    var equals = line.IndexOf('=');
                    if (line.StartsWith("#") || line.StartsWith(";") || equals <= 0 ||
                        !string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (value == null)
                        lines.RemoveAt(i);
                    else
                        lines[i] = key + "=" + value;
                    found = true;
                    break;
                }
                if (!found && value != null)
                {
                    // After the section's last setting, before the blank lines that part it from the next one
                    var insertAt = sectionEnd;
                    while (insertAt > sectionStart + 1 && string.IsNullOrWhiteSpace(lines[insertAt - 1]))
                        insertAt--;
                    lines.Insert(insertAt, key + "=" + value);
                }
            }
            File.WriteAllText(filePath, string.Join("\r\n", lines) + "\r\n");
            return true;
        }
    }
}
