namespace Unbroken.ValtaLor.Data
{
    using System;
    using System.Xml.Serialization;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// The stored part of an additional application of a game (another disc, a version, a tool).
    /// </summary>
    [XmlInclude(typeof(AdditionalApplication))]
    public class AdditionalApplicationBase
    {
        public AdditionalApplicationBase()
        {
        }

        public AdditionalApplicationBase(string gameId)
        {
            GameId = gameId;
        }

        public string Id { get; set; } = Guid.NewGuid().ToString();
        public string GameId { get; set; }
        public string ApplicationPath { get; set; }
        public int? Disc { get; set; }
        public bool UseDosBox { get; set; }
        public bool UseEmulator { get; set; }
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
        public string OriginInstallPath { get; set; }
        public string SideA { get; set; }
        public string SideB { get; set; }
        public int Priority { get; set; }
        public int PlayCount { get; set; }
        public int PlayTime { get; set; }
        public bool? Installed { get; set; }
        public bool AutoRunBefore { get; set; }
        public bool AutoRunAfter { get; set; }
        public bool WaitForExit { get; set; }
        public DateTime? LastPlayed { get; set; }
        public DateTime? ReleaseDate { get; set; }

        /// <summary>An additional application that is a manual (opened, not played).</summary>
        public bool IsManual() => FileHelper.IsManualFile(ApplicationPath);

        internal AdditionalApplicationBase CopyFor(string gameId)
        {
            var copy = (AdditionalApplicationBase)MemberwiseClone();
            copy.Id = Guid.NewGuid().ToString();
            copy.GameId = gameId;
            return copy;
        }
    }
}
