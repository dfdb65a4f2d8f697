namespace Unbroken.ValtaLor.Windows
{
    /// <summary>One RetroAchievements achievement of a game, as the RetroAchievements web API gives it (dates as its text).</summary>
    public class Achievement
    {
        public string ID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Points { get; set; }

        public string BadgeName { get; set; }

        /// <summary>When the user earned it (empty when not earned); DateAwarded in the user's summary.</summary>
        public string DateEarned { get; set; }

        public string DateEarnedHardcore { get; set; }

        public string DateAwarded
        {
            get => DateEarned;
            set => DateEarned = value;
        }
    }
}
