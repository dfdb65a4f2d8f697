using System;
using System.Windows.Media;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class GameDetailsViewModel
    {
        // the captured variables of the closure class nm (GameDetailsViewModel.6.cs)
        private sealed partial class nm
        {
            public GameDetailsViewModel m_ComparatorGlobal;
            public Game _ContextGlobal;
            public Brush m_ExporterGlobal;
            public Func<ItemViewModelBase, bool> fieldGlobal;
        }
    }
}
