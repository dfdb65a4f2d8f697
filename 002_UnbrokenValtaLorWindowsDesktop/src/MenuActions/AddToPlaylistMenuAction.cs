using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    public class AddToPlaylistMenuAction : MenuActionBase
    {
        private readonly string m_PlaylistName;

        public AddToPlaylistMenuAction(IEnumerable<Game> games, string playlistName) : base(games)
        {
            m_PlaylistName = playlistName;
        }

        public override void OnSelect()
        {
            using (new WaitCursor())
            {
                if (Games != null && Games.Any())
                {
                    Root.DataManager.ReloadIfNeeded();
                    if (!string.IsNullOrEmpty(m_PlaylistName))
                    {

                        var pl = Root.DataManager.Playlists.Values
                            .FirstOrDefault(instance => instance.Name == m_PlaylistName);

                        if (pl != null)
                        {
                            var count = Games.Count();
                            foreach (var game in Games)
                            {
                                pl.AddGame(game, -1);
                            }

                            Root.DataManager.Save();

                            App.MainViewModel.SideBarViewModel.Repopulate(true, forceAll: true);
                            MessageBoxManager.ShowInfo(string.Format(CultureInfo.CurrentCulture,
                                Properties.Strings.MessagePlaylistGamesAdded, count, pl.Name));
                        }
                        else
                        {
                            MessageBoxManager.ShowError(Properties.Strings.ErrorPlaylistNoLongerExists);
                        }
                    }
                    else
                    {
                        var pl = new Playlist();
                        foreach (var game in Games)
                        {
                            pl.AddGame(game, -1);
                        }

                        var vm = new AddEditPlaylistViewModel(pl);
                        Threading.PriorityQueue(() =>
                        {
                            Threading.Invoke(() =>
                            {
                                var wm = new Caliburn.Micro.WindowManager();
                                var result = wm.ShowDialog(vm);
                                if (result ?? false)
                                {
                                    Root.DataManager.Playlists.TryAdd(vm.Playlist.PlaylistId, vm.Playlist);
                                    Root.DataManager.Save();
                                    App.MainViewModel.SideBarViewModel.Repopulate(true, forceAll: true);
                                }
                            }, DispatcherPriority.Input);
                        });
                    }
                }
            }
        }

    }
}
