namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Caliburn.Micro;

    /// <summary>The RetroAchievements achievements of the game shown in the details, with the user's progress.</summary>
    public class AchievementsCollection : BindableCollection<Achievement>
    {
    }
}
