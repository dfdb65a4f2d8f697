/*
 * Reads and writes an INI file at a fixed path. Single values go through the Windows private
 * profile functions. The autoexec section is handled as raw text, because its lines are not
 * key-value pairs. AutoexecEnd marks where that section stops in both directions.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Unbroken.ValtaLor.Windows.Native;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    public class IniFile
    {
        private readonly string _path;

        public IniFile(string path)
        {
            _path = path;
        }

        public string ReadValue(string section, string key)
        {
            // Values are read into a 255-character buffer, so longer values come back cut short.
            var result = new StringBuilder(255);
            NativeMethods.GetPrivateProfileString(section, key, string.Empty, result, 255, _path);
            // A missing key and an empty value both leave the buffer empty, so both return null.
            if (result.Length > 0)
                return result.ToString();
            return null;
        }

        public void WriteValue(string section, string key, string value)
        {
            NativeMethods.WritePrivateProfileString(section, key, value, _path);
        }

        public string ReadAutoexec()
        {
            var content = File.ReadAllText(_path);
            // The match is case-insensitive, and 10 is the length of "[autoexec]", so index + 10
            // is the first character after the header.
            int sectionLocation = content.IndexOf("[autoexec]", StringComparison.OrdinalIgnoreCase);
            int index = sectionLocation;
            // At least one character must follow the header; otherwise, or without the section,
            // only the fixed comment line and a blank line are returned.
            if (sectionLocation >= 0 && content.Length > index + 10)
            {
                content = content.Substring(index + 10);
                content = content.Substring(0, AutoexecEnd(content));
                // Known default comment lines are stripped and one is put back at the top, so the
                // result always starts with that single line.
                content = content.Replace("# Lines in this section will be run at startup.", string.Empty);
                content = content.Replace("# You can put your MOUNT lines here.", string.Empty);
                content = content.Replace("# This is run at startup, but ONLY IF the Application Path is not set.", string.Empty);
                content = content.Trim();
                content = "# This is run at startup, but ONLY IF the Application Path is not set.\r\n\r\n" + content;
                return content;
            }
            return "# This is run at startup, but ONLY IF the Application Path is not set.\r\n\r\n";
        }

        public void WriteAutoexec(string value)
        {
            var content = File.ReadAllText(_path);
            int sectionLocation;
            if ((sectionLocation = content.IndexOf("[autoexec]", StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                var after = content.Substring(sectionLocation + 10);
                // Keeps the text before the header and from the next section header on, e.g.
                // "[sdl]\r\nx=1\r\n[autoexec]\r\nmount c\r\n[cpu]" becomes
                // "[sdl]\r\nx=1\r\n\r\n[cpu]".
                content = content.Substring(0, sectionLocation).Trim() + "\r\n\r\n" + after.Substring(AutoexecEnd(after));
            }
            content = content.Trim();
            // The section is always rewritten at the end of the file, whether or not it existed
            // before.
            content += "\r\n\r\n[autoexec]\r\n";
            content += value;
            File.WriteAllText(_path, content);
        }

        // The autoexec lines end where the next section's header line is, as DOSBox reads them (new sections are added at the end of the file)
        private static int AutoexecEnd(string afterHeader)
        {
            // Multiline anchors match per line, and the trailing [ \t\r]* allows CRLF line ends;
            // only the first header after the autoexec header counts.
            var header = Regex.Match(afterHeader, @"^[ \t]*\[.*\][ \t\r]*$", RegexOptions.Multiline);
            return header.Success ? header.Index : afterHeader.Length;
        }
    }
}
