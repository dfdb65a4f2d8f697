using System;
using System.IO;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>
    /// Tells other ValtaLor programs on this computer (the full-screen front end) which library files this program wrote,
    /// so they reload them: each pointer (a file path in URI form without "file:///") is appended to Data/FileBridge.txt.
    /// </summary>
    public class FileBridge
    {
        private readonly object m_Lock = new object();

        public string BridgeFile => Path.Combine(NamingHelper.RootFolder, "Data", "FileBridge.txt");

        public void AddPointer(string pointer)
        {
            if (string.IsNullOrWhiteSpace(pointer))
                return;
            lock (m_Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(BridgeFile));
                File.AppendAllText(BridgeFile, Uri.UnescapeDataString(pointer) + Environment.NewLine);
            }
        }
    }
}
