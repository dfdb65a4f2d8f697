namespace Unbroken.ValtaLor.Data
{
    /// <summary>
    /// A field with a name and value that the user adds to a game.
    /// </summary>
    public class CustomField
    {
        public CustomField()
        {
        }

        public CustomField(string gameId, string name, string value)
        {
            GameId = gameId;
            Name = name;
            Value = value;
        }

        public string GameId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
