/*
 * Adds a protected parameterless constructor, so only subclasses can create this base.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public abstract partial class WorkingMenuActionBase : MenuActionBase
    {
        protected WorkingMenuActionBase() { }
    }
}
