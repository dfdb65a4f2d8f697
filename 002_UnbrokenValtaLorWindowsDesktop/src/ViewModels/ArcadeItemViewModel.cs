using System.Windows.Media;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>An item of the content area that stands for an arcade cabinet rather than a library game (downloads skip it).</summary>
    public class ArcadeItemViewModel : ItemViewModelBase
    {
        public ArcadeItemViewModel(Game game)
            : base(game)
        {
        }

        public override void SetImage(ImageSource source, Color backgroundColor, bool isMissing)
        {
            if (contentImageDesired)
            {
                ContentImage = source;
            }
        }
    }
}
