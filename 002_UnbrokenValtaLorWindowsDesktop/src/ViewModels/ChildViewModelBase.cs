namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// Base of the view models shown inside another view model's view (pages, panels); ViewModelBase's
    /// visual-tree helpers (FindVisualChildren) are reached through it.
    /// </summary>
    public abstract class ChildViewModelBase : ViewModelBase
    {
    }
}
