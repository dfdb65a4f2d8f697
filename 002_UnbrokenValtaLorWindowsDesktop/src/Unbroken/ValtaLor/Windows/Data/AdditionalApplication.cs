namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using Unbroken.ValtaLor.Data;

    /// <summary>
    /// An additional application of a game, with its own launch settings and play statistics.
    /// </summary>
    public class AdditionalApplication : AdditionalApplicationBase
    {
        public AdditionalApplication()
        {
        }

        public AdditionalApplication(string gameId)
            : base(gameId)
        {
        }

        public string Name { get; set; }
        public string CommandLine { get; set; }
        public string EmulatorId { get; set; }
        public string Developer { get; set; }
        public string Publisher { get; set; }
        public string Region { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
        public string GogAppId { get; set; }
        public string OriginAppId { get; set; }
        public string SideA { get; set; }
        public string SideB { get; set; }
        public int Priority { get; set; }
        public int PlayCount { get; set; }
        public int PlayTime { get; set; }
        public bool Installed { get; set; }
        public bool AutoRunBefore { get; set; }
        public bool AutoRunAfter { get; set; }
        public bool WaitForExit { get; set; }
        public DateTime? LastPlayed { get; set; }
        public DateTime? ReleaseDate { get; set; }

        /// <summary>An additional application that is a manual (opened, not played).</summary>
        public bool IsManual() => FileHelper.IsManualFile(ApplicationPath);

        /// <summary>The game this application belongs to, from the library.</summary>
        public Game GetFromGame() =>
            Root.DataManager != null && GameId != null && Root.DataManager.Games.TryGetValue(GameId, out var game) ? game as Game : null;

        internal AdditionalApplication CopyFor(string gameId)
        {
            var copy = (AdditionalApplication)MemberwiseClone();
            copy.Id = Guid.NewGuid().ToString();
            copy.GameId = gameId;
            return copy;
        }
    }
}
