namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System.Collections.Generic;
    using Caliburn.Micro;

    /// <summary>The RetroAchievements global leaderboard of the achievements profile.</summary>
    public class AchievementLeaderboardViewModel : ViewModelBase
    {
        public AchievementLeaderboardViewModel(IEnumerable<AchievementLeaderboardEntryViewModel> entries)
        {
            Entries = new BindableCollection<AchievementLeaderboardEntryViewModel>(entries);
        }

        public BindableCollection<AchievementLeaderboardEntryViewModel> Entries { get; }
    }
}
