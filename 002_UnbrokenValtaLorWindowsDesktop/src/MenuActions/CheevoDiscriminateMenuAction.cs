namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// The achievement scan under the name the notification center calls; its body is the first commit's
    /// <see cref="global::ValtaLor.Writers.AchievementScanner"/>.
    /// </summary>
    internal class CheevoDiscriminateMenuAction : global::ValtaLor.Writers.AchievementScanner
    {
        internal CheevoDiscriminateMenuAction(string spec, bool nosecond) : base(spec, nosecond)
        {
        }
    }
}
