namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System.Windows.Media;

    /// <summary>One achievement of a recently played game in the achievements profile.</summary>
    public class AchievementProfileGameAchievementViewModel : ViewModelBase
    {
        private ImageSource iconSource;

        public AchievementProfileGameAchievementViewModel(string id, string title, string description, string dateAwarded, string points)
        {
            Id = id;
            Title = title;
            Description = description;
            DateAwarded = dateAwarded;
            Points = points;
        }

        public string Id { get; }

        public string Title { get; }

        public string Description { get; }

        /// <summary>When the user earned it; empty when not earned yet.</summary>
        public string DateAwarded { get; }

        public string Points { get; }

        public ImageSource IconSource
        {
            get => iconSource;
            set
            {
                iconSource = value;
                NotifyOfPropertyChange(() => IconSource);
            }
        }
    }
}
