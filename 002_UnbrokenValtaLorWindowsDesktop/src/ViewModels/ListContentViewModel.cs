using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The games as a list (one row per game with its fields).
    /// </summary>
    public class ListContentViewModel : ContentViewModelBase
    {
        public ListContentViewModel(bool showScrollBar, bool showLogo)
            : base(showScrollBar, showLogo)
        {
        }

        protected override ItemViewModelBase CreateItem(Game game, bool selected) => new ListItemViewModel(game, selected);
    }
}
