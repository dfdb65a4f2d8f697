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
    }
}
