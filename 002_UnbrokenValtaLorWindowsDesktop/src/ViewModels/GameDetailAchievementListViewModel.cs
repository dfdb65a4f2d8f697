namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The list of a game's achievements in the game details.</summary>
    public class GameDetailAchievementListViewModel : ViewModelBase
    {
        public GameDetailAchievementListViewModel(AchievementsCollection achievements)
        {
            Achievements = achievements;
        }

        public AchievementsCollection Achievements { get; }
    }
}
