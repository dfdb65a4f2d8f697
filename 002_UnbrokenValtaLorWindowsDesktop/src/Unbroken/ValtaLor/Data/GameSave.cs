namespace Unbroken.ValtaLor.Data
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// A save of a game (a saved game, or a save state in a slot) kept as a file, as emulator controllers take it.
    /// </summary>
    public class GameSaveBase
    {
        public string GameId { get; set; }
        public string AdditionalApplicationId { get; set; }
        public string FilePath { get; set; }
        public string Title { get; set; }

        /// <summary>The save state slot; null for a saved game.</summary>
        public int? Slot { get; set; }

        public string EmulatorFileName { get; set; }
        public string EmulatorCore { get; set; }

        /// <summary>The save's file name before it was copied under another name (null when it kept its name).</summary>
        public string OriginalFileName { get; set; }
    }

    /// <summary>A game's save as the desktop shows it, with the checksum of its file to find copies of it.</summary>
    public class GameSave : GameSaveBase
    {
        private string m_Md5;

        /// <summary>The MD5 checksum of the save's file (null when the file cannot be read); computed on first read unless given.</summary>
        public string Md5
        {
            get => m_Md5 ?? (m_Md5 = ComputeMd5(FilePath));
            set => m_Md5 = value;
        }

        public GameSaveBase ToGameSaveBase() => new GameSaveBase
        {
            GameId = GameId,
            AdditionalApplicationId = AdditionalApplicationId,
            FilePath = FilePath,
            Title = Title,
            Slot = Slot,
            EmulatorFileName = EmulatorFileName,
            EmulatorCore = EmulatorCore,
            OriginalFileName = OriginalFileName,
        };

        private static string ComputeMd5(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return null;
            }

            try
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(path))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
                }
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
