namespace Unbroken.ValtaLor.Data
{
    /// <summary>
    /// Another title of a game, for a region.
    /// </summary>
    public class AlternateName
    {
        public AlternateName()
        {
        }

        public AlternateName(string gameId, string name, string region)
        {
            GameId = gameId;
            Name = name;
            Region = region;
        }

        public string GameId { get; set; }
        public string Name { get; set; }
        public string Region { get; set; }
    }
}
