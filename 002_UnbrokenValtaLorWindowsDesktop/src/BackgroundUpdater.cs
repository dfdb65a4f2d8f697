using System;
using System.IO;
using System.Net;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>
    /// Downloads a new version's installer in the background (when the settings ask for background update downloads)
    /// into the temporary folder, then hands the file to the caller: (installer path, version).
    /// </summary>
    public static class BackgroundUpdater
    {
        private static readonly object m_Lock = new object();
        private static WebClient m_Client;

        public static void Download(string version, string downloadUrl, Action<string, string> downloaded)
        {
            if (string.IsNullOrWhiteSpace(downloadUrl))
                return;
            lock (m_Lock)
            {
                if (m_Client != null)
                    return;
                var file = Path.Combine(Path.GetTempPath(), "ValtaLor-" + NamingHelper.CoerceValidFileName(version ?? "Update") + ".exe");
                var client = new WebClient();
                client.DownloadFileCompleted += (s, e) =>
                {
                    lock (m_Lock)
                        m_Client = null;
                    client.Dispose();
                    if (e.Cancelled || e.Error != null)
                    {
                        if (e.Error != null)
                            Root.Logging.PublishIgnoredException(e.Error);
                        try { File.Delete(file); } catch (IOException) { }
                        return;
                    }
                    downloaded?.Invoke(file, version);
                };
                m_Client = client;
                try
                {
                    client.DownloadFileAsync(new Uri(downloadUrl), file);
                }
                catch (Exception ex)
                {
                    m_Client = null;
                    client.Dispose();
                    Root.Logging.PublishIgnoredException(ex);
                }
            }
        }
    }
}
