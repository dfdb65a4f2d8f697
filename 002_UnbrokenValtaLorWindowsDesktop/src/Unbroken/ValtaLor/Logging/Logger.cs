namespace Unbroken.ValtaLor.Logging
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// The program's log: errors always, information only when the debug log setting is on; written to Logs/Debug.log
    /// in the program's folder and to the trace.
    /// </summary>
    public class Logger
    {
        private readonly object m_Lock = new object();

        public Logger(string logFile)
        {
            LogFile = logFile;
        }

        public string LogFile { get; }

        public void PublishInfo(string message)
        {
            if (Windows.Root.DataManager?.Settings?.DebugLog == true)
            {
                Write("INFO", message);
            }
        }

        public void PublishError(string message) => Write("ERROR", message);

        /// <summary>Logs an exception the program caught and went on from.</summary>
        public void PublishIgnoredException(Exception exception, string message = null) =>
            Write("IGNORED", (message == null ? string.Empty : message + Environment.NewLine) + exception);

        private void Write(string level, string message)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}";
            Trace.WriteLine(line);
            try
            {
                lock (m_Lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    File.AppendAllText(LogFile, line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
