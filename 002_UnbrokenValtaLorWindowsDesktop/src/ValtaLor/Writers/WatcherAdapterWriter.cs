using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace ValtaLor.Writers
{
    /// <summary>
    /// The name under which the options pages, the side bar and the main view call the achievement scan (<see cref="CheevoDiscriminateMenuAction"/>).
    /// </summary>
    internal class WatcherAdapterWriter : CheevoDiscriminateMenuAction
    {
        internal WatcherAdapterWriter(string spec, bool nosecond) : base(spec, nosecond)
        {
        }

        internal WatcherAdapterWriter() : base(null, false)
        {
        }
    }
}
