namespace Unbroken.ValtaLor.Windows.Integrations
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// Packs a DOSBox game for another device: the folder of its program (the game's or the additional application's) in one zip,
    /// with the game's DOSBox configuration as dosbox.conf at the zip's root.
    /// </summary>
    public static class DosBoxConversions
    {
        /// <summary>Writes the zip and answers its path, or null when the program's folder is missing or the zip cannot be written.</summary>
        public static string CreateZip(Game game, AdditionalApplicationBase additionalApp, string outputZip, bool includeConfiguration)
        {
            try
            {
                var programPath = FileHelper.GetFullPath(additionalApp?.ApplicationPath ?? game?.ApplicationPath);
                var folder = string.IsNullOrWhiteSpace(programPath) ? null : Path.GetDirectoryName(programPath);
                if (folder == null || !Directory.Exists(folder))
                    return null;

                if (File.Exists(outputZip))
                    File.Delete(outputZip);
                ZipFile.CreateFromDirectory(folder, outputZip, CompressionLevel.Optimal, false);

                var confPath = FileHelper.GetFullPath(game.DosBoxConfigurationPath);
                if (includeConfiguration && !string.IsNullOrWhiteSpace(confPath) && File.Exists(confPath))
                {
                    using (var zip = ZipFile.Open(outputZip, ZipArchiveMode.Update))
                    {
                        zip.GetEntry("dosbox.conf")?.Delete();
                        zip.CreateEntryFromFile(confPath, "dosbox.conf");
                    }
                }
                return outputZip;
            }
            catch (Exception ex)
            {
                Root.Logging.PublishIgnoredException(ex);
                return null;
            }
        }
    }
}
