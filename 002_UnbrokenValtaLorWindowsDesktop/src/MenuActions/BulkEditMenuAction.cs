/*
 * Runs the bulk edit wizard over a list of games. If the confirm page reports updated items, it
 * syncs cloud data, saves, and passes the games to an optional callback. Later wizard pages are
 * given the field-select page so they can read what was chosen there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class BulkEditMenuAction : MenuActionBase
    {
        private readonly List<Unbroken.ValtaLor.Windows.Data.Game> _games;
        private readonly Action<List<Unbroken.ValtaLor.Windows.Data.Game>> _onClosedAndUpdated;
        /// <summary>
        /// Set only by the confirm page's OnItemsUpdated event, and decides whether anything is
        /// synced or saved after the wizard closes.
        /// </summary>
        private bool _wasUpdated;

        public BulkEditMenuAction(List<Unbroken.ValtaLor.Windows.Data.Game> games,
            Action<List<Unbroken.ValtaLor.Windows.Data.Game>> onClosedAndUpdated = null)
        {
            // A null list becomes an empty one, so every page always receives a list.
            _games = games ?? new List<Unbroken.ValtaLor.Windows.Data.Game>();
            _onClosedAndUpdated = onClosedAndUpdated;
        }

        public BulkEditMenuAction(IEnumerable<string> gameIds,
            Action<List<Unbroken.ValtaLor.Windows.Data.Game>> onClosedAndUpdated)
        {
            _onClosedAndUpdated = onClosedAndUpdated;
            _games = new List<Unbroken.ValtaLor.Windows.Data.Game>();
            // Each id is trimmed before lookup, and ids not found in DataManager.Games are
            // skipped. A repeated id adds the same game again.
            if (gameIds != null)
                foreach (var key in gameIds)
                    if (Root.DataManager.Games.ContainsKey(key.Trim()))
                        _games.Add((Unbroken.ValtaLor.Windows.Data.Game)Root.DataManager.Games[key.Trim()]);
        }

        public override void OnSelect()
        {
            var page1 = new BulkEditFieldSelectPageViewModel(_games);
            // The list order is the wizard order: welcome, field select, confirm, platform change,
            // apply change.
            var pages = new List<WizardPageViewModelBase>
            {
                new BulkEditWelcomePageViewModel(_games),
                page1
            };
            var confirmPageViewModel = new BulkEditConfirmPageViewModel(_games, page1);
            confirmPageViewModel.OnItemsUpdated += value => { _wasUpdated = true; };
            pages.Add(confirmPageViewModel);
            pages.Add(new BulkEditPlatformChangeViewModel(page1, _games));
            pages.Add(new BulkEditApplyChangeViewModel(page1));
            var wizardViewModel = new WizardViewModel(Strings.LabelBulkEditWizard,
                new BitmapImage(new Uri("pack://application:,,,/WpfResources/Edit.png")), ResizeMode.NoResize, pages);
            var manager = new WindowManager();
            Threading.PriorityQueue(() =>
            {
                Threading.Invoke(() =>
                {
                    // ShowDialog blocks until the wizard closes, so the _wasUpdated check below
                    // sees the final state.
                    manager.ShowDialog(wizardViewModel);
                    if (!_wasUpdated)
                        return;
                    Root.DataManager.SyncCloudData(true, false);
                    Root.DataManager.Save(false);
                    try
                    {
                        // An exception from the caller's callback is logged and swallowed, so it
                        // cannot disturb the save that already happened.
                        _onClosedAndUpdated?.Invoke(_games);
                    }
                    catch (Exception ex)
                    {
                        Root.Logging.PublishIgnoredException(ex);
                    }
                });
            });
        }

        public static void Go(List<Unbroken.ValtaLor.Windows.Data.Game> games,
            Action<List<Unbroken.ValtaLor.Windows.Data.Game>> onClosedAndUpdated = null)
        {
            new BulkEditMenuAction(games, onClosedAndUpdated).OnSelect();
        }

        public static void Go(List<string> gameIds,
            Action<List<Unbroken.ValtaLor.Windows.Data.Game>> onClosedAndUpdated = null)
        {
            new BulkEditMenuAction(gameIds, onClosedAndUpdated).OnSelect();
        }
    }
}
