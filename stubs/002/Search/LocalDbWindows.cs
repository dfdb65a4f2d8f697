// Stand-in for the games database's update server: the download of a newer Metadata.zip for the local
// copy of the games database. No server is reached here: no update is ever needed or downloaded.
namespace Unbroken.ValtaLor.Windows.Search
{
    using System;

    public static partial class LocalDbWindows
    {
        public static bool NeedsUpdate => false;

        public static void DownloadUpdate(Action<double> progress, Func<bool> cancelled)
        {
        }

        /// <summary>The same download; <paramref name="refreshAfter"/> would read the new file at once.</summary>
        public static void DownloadUpdate(Action<double> progress, Func<bool> cancelled, bool refreshAfter)
        {
        }
    }
}
