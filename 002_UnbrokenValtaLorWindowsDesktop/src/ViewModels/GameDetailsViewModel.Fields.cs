using System;
using System.Windows.Media;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class GameDetailsViewModel
    {
        // the captured variables of the closure class DetailsLoader (GameDetailsViewModel.DetailsLoader.cs)
        private sealed partial class DetailsLoader
        {
            public GameDetailsViewModel viewModel;
            public Game game;
            public Brush background;
            public Func<ItemViewModelBase, bool> itemFilter;
        }
    }
}
