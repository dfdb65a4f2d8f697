namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System.Windows.Media;

    /// <summary>One player of the RetroAchievements leaderboard.</summary>
    public class AchievementLeaderboardEntryViewModel : ViewModelBase
    {
        private ImageSource playerIconSource;

        public string Rank { get; set; }

        public string PlayerName { get; set; }

        public string PointsEarned { get; set; }

        public string PlayerIconPath { get; set; }

        public ImageSource PlayerIconSource
        {
            get => playerIconSource;
            set
            {
                playerIconSource = value;
                NotifyOfPropertyChange(() => PlayerIconSource);
            }
        }
    }
}
