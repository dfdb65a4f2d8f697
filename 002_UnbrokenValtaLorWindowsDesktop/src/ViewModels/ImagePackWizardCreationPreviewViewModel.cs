using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Create image pack wizard: the games and the image of each that goes into the pack (filled by the parse page);
    /// Next writes the pack.
    /// </summary>
    public class ImagePackWizardCreationPreviewViewModel : WizardPageViewModelBase
    {
        public class Item : PropertyChangedBase
        {
            public Item(string gameTitle, string activeImagePath, string valtaLorDatabaseId)
            {
                GameTitle = gameTitle;
                ActiveImagePath = activeImagePath;
                ValtaLorDatabaseId = valtaLorDatabaseId;
            }

            public string GameTitle { get; }

            /// <summary>The image file of the game that goes into the pack.</summary>
            public string ActiveImagePath { get; }

            /// <summary>The game's ValtaLor games database id (tag of the pack's file name), or null.</summary>
            public string ValtaLorDatabaseId { get; }
        }

        public ImagePackWizardCreationPreviewViewModel()
        {
            Title = Strings.LabelPreview;
            Items = new BindableCollection<Item>();
            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
            BackType = typeof(ImagePackWizardCreationOptionsViewModel);
        }

        public BindableCollection<Item> Items { get; }

        public override void OnActivated()
        {
            NextButtonEnabled = Items.Any();
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate() => Items.Any();
    }
}
