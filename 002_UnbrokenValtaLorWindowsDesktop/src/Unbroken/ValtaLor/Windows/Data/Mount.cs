namespace Unbroken.ValtaLor.Windows.Data
{
    /// <summary>
    /// A disc image or folder that DOSBox mounts for a game.
    /// </summary>
    public class Mount
    {
        public Mount()
        {
        }

        public Mount(string gameId, string type, string path, char driveLetter, string label, string mountAs)
        {
            GameId = gameId;
            Type = type;
            Path = path;
            DriveLetter = driveLetter.ToString();
            Label = label;
            MountAs = mountAs;
        }

        public string GameId { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
        public string DriveLetter { get; set; }
        public string Label { get; set; }
        public string MountAs { get; set; }
    }
}
