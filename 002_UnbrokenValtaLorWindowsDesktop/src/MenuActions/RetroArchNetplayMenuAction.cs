/*
 * Opens the netplay dialog for a game and an emulator through Caliburn.Micro's WindowManager. The
 * view model and window manager are built under the wait cursor, then the modal ShowDialog call is
 * placed on the priority queue and invoked through Threading.Invoke. Go passes null for both the
 * game and the emulator.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class RetroArchNetplayMenuAction : MenuActionBase
    {
        readonly Emulator _emulator;
        public RetroArchNetplayMenuAction(Game game, Emulator emulator) : base(game)
        {
            _emulator = emulator;
        }

        public override void OnSelect()
        {
            using(new WaitCursor())
            {
                var viewModel = new RetroArchNetplayViewModel(Game, _emulator);
                var windowManager = new WindowManager();
                Threading.PriorityQueue(() =>
                {
                    Threading.Invoke(() =>
                    {
                        windowManager.ShowDialog(viewModel);
                    });
                });
            }
        }

        public static void Go()
        {
            new RetroArchNetplayMenuAction(null, null).OnSelect();
        }
    }
}
