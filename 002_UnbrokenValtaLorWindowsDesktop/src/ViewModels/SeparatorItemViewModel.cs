using System.Windows.Media;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// A separator line between items: no game, never selected, and no image to show.
    /// </summary>
    public class SeparatorItemViewModel : ItemViewModelBase
    {
        public override void SetImage(ImageSource source, Color backgroundColor, bool isMissing)
        {
        }
    }
}
