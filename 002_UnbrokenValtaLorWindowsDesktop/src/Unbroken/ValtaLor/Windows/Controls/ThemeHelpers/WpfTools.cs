namespace Unbroken.ValtaLor.Windows.Controls.ThemeHelpers
{
    /// <summary>
    /// The theme helpers' marker type: the Bootstrapper gives Caliburn the assembly that holds it (with the program's own) to look
    /// for views and view models. No file calls a member of it.
    /// </summary>
    public static class WpfTools
    {
    }
}
