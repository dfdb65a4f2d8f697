/*
 * Handles a sidebar request to edit one playlist, platform category or platform, chosen by the
 * filter type and name given at construction. OnSelect looks the entry up. If the entry is gone,
 * it shows an error, repopulates the sidebar and stops. Otherwise it queues an edit dialog on the
 * dispatcher. When a category or platform dialog is confirmed with a new name, the new name is
 * carried into the dictionary, games, parents and playlists that used the old one, and then the
 * data is saved and the sidebar repopulated. In every branch, if the details pane was showing the
 * edited entry, a fresh filter details view for it is put back at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.MenuActions
{
    /// <summary>
    /// One instance edits one sidebar entry. A filter type other than the three handled in OnSelect
    /// makes OnSelect do nothing beyond creating and disposing a WaitCursor.
    /// </summary>
    public class SidebarEditMenuAction : MenuActionBase
    {
        /// <summary>
        /// Compared with the FilterTypes constants to pick the branch in OnSelect.
        /// </summary>
        private readonly string filterType;
        /// <summary>
        /// Used as the key into PlatformCategories and Platforms, or as the exact playlist name
        /// matched by IsRequestedPlaylist.
        /// </summary>
        private readonly string filterName;

        public SidebarEditMenuAction( string filterValueType, string filterValue )
        {
            filterType = filterValueType;
            filterName = filterValue;
        }

        public override void OnSelect()
        {
            using( new WaitCursor() ) {
                if( filterType == FilterTypes.Playlists ) {
                    // Playlists are found by scanning the values for a matching name, while the
                    // two branches below look their entry up by key.
                    Playlist playlist = Root.DataManager.Playlists.Values.FirstOrDefault( IsRequestedPlaylist );
                    if( playlist == null ) {
                        MessageBoxManager.ShowError( Strings.ErrorPlaylistNoLongerExists );
                        App.MainViewModel.SideBarViewModel.Repopulate( true );
                        return;
                    }

                    // Captured now, before the editor clears the details pane, so it records what
                    // the pane showed when the menu item was chosen. The name test is exact and
                    // case-sensitive, and a blank name never counts.
                    bool selected = App.MainViewModel.GameDetailsViewModel is PlatformFiltersDetailsViewModel details
                        && details.Platform is Playlist
                        && !string.IsNullOrWhiteSpace( details.Platform?.Name )
                        && details.Platform.Name.Equals( playlist.Name );
                    // Built here and captured by the nested local functions, together with
                    // playlist and selected.
                    AddEditPlaylistViewModel viewModel = new AddEditPlaylistViewModel( playlist );
                    // The editor runs in two hops: it is queued first, and then invoked at Input
                    // dispatcher priority.
                    Threading.PriorityQueue( openPlaylistEditor );

                    void openPlaylistEditor()
                    {
                        Threading.Invoke( editPlaylist, DispatcherPriority.Input );

                        void editPlaylist()
                        {
                            // The details pane is replaced with a plain view model while the
                            // dialog is open; selected decides whether the filter view is restored
                            // afterwards.
                            App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                            var windowManager = new WindowManager();
                            // Only an explicit true result counts as confirmation; false and null
                            // both take the else path.
                            if( windowManager.ShowDialog( viewModel ) == true ) {
                                // Only a confirmed playlist edit saves, and no other records are
                                // renamed for a playlist.
                                Root.DataManager.Save();
                                App.MainViewModel.SideBarViewModel.Repopulate( true );

                                if( selected ) {
                                    App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel( playlist );
                                }
                            }
                            else {
                                if( selected ) {
                                    App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel( playlist );
                                }
                            }
                        }
                    }
                }
                else if( filterType == FilterTypes.PlatformCategory ) {
                    // Categories are looked up by key, so filterName must be the dictionary key of
                    // the category.
                    if( !Root.DataManager.PlatformCategories.TryGetValue( filterName, out PlatformCategory platformCategory ) ) {
                        MessageBoxManager.ShowError( Strings.ErrorPlatformCategoryDoesNotExist );
                        App.MainViewModel.SideBarViewModel.Repopulate( true );
                        return;
                    }

                    Threading.PriorityQueue( openCategoryEditor );

                    void openCategoryEditor()
                    {
                        Threading.Invoke( editCategory, DispatcherPriority.Input );

                        void editCategory()
                        {
                            // The pre-dialog name is kept because comparing against it afterwards
                            // is how this code detects a rename.
                            string oldName = platformCategory.Name;

                            // Unlike in the playlist branch, this is evaluated when the queued
                            // editor runs. It must come before the details pane is replaced just
                            // below, or it would always be false.
                            bool selected = App.MainViewModel.GameDetailsViewModel is PlatformFiltersDetailsViewModel details
                                && details.Platform is PlatformCategory
                                && !string.IsNullOrWhiteSpace( details.Platform?.Name )
                                && details.Platform.Name.Equals( platformCategory.Name );
                            App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                            var viewModel = new AddEditPlatformCategoryViewModel( platformCategory );
                            var windowManager = new WindowManager();
                            if( windowManager.ShowDialog( viewModel ) == true ) {
                                // Worked case: renaming "Arcade" to "Retro" adds the category
                                // under "Retro" and passes both keys to RemoveRenamed. It then
                                // moves every parent field and playlist category equal to "Arcade"
                                // over to "Retro". These matches are exact and case-sensitive.
                                if( oldName != platformCategory.Name ) {
                                    // TryAdd leaves the dictionary unchanged if the new name is
                                    // already a key.
                                    Root.DataManager.PlatformCategories.TryAdd( platformCategory.Name, platformCategory );
                                    // The out argument overwrites platformCategory, so the loops
                                    // and the details view below use the object RemoveRenamed
                                    // returns.
                                    DataManager.RemoveRenamed( Root.DataManager.PlatformCategories, oldName, platformCategory.Name, out platformCategory );

                                    // Parents refer to categories by name in two fields, and both
                                    // are rewritten.
                                    foreach( Parent game in Root.DataManager.Parents.Values.Where( p => p.ParentPlatformCategoryName == oldName ) ) {
                                        game.ParentPlatformCategoryName = platformCategory.Name;
                                    }

                                    foreach( Parent game in Root.DataManager.Parents.Values.Where( p => p.PlatformCategoryName == oldName ) ) {
                                        game.PlatformCategoryName = platformCategory.Name;
                                    }

                                    // Playlists filed under the old category name follow it to the
                                    // new one.
                                    foreach( Playlist playlist in Root.DataManager.Playlists.Values.Where( p => p.Category == oldName ) ) {
                                        playlist.Category = platformCategory.Name;
                                    }
                                }

                                // Both change flags are raised before Save runs, on every
                                // confirmed edit, whether or not it was a rename.
                                DataManager.PlatformsChanged = true;
                                DataManager.ParentsChanged = true;
                                Root.DataManager.Save();

                                App.MainViewModel.SideBarViewModel.Repopulate( true );
                                if( selected ) {
                                    App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel( platformCategory );
                                }
                            }
                            else {
                                // A dialog that isn't confirmed still saves and repopulates here.
                                // The playlist and platform branches skip both on cancel.
                                Root.DataManager.Save();

                                App.MainViewModel.SideBarViewModel.Repopulate( true );
                                if( selected ) {
                                    App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel( platformCategory );
                                }
                            }
                        }
                    }
                }
                else if( filterType == FilterTypes.Platform ) {
                    // Platforms is reached through the DataManagerBase cast. The error text has
                    // filterName formatted into it using the current culture.
                    if( !((DataManagerBase)Root.DataManager).Platforms.TryGetValue( filterName, out PlatformBase platform ) ) {
                        MessageBoxManager.ShowError( string.Format( System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorPlatformDoesNotExist, filterName ) );
                        App.MainViewModel.SideBarViewModel.Repopulate( true );
                        return;
                    }

                    // Only one hop is queued here. The dialog itself is invoked from inside
                    // editPlatform, and the rest of editPlatform reads its result after that call.
                    Threading.PriorityQueue( editPlatform );

                    void editPlatform()
                    {
                        string oldName = platform.Name;

                        // Any filter details view that is neither a category nor a playlist counts
                        // as a platform, matched by exact name. This is taken before the dialog
                        // clears the pane.
                        bool selected = App.MainViewModel.GameDetailsViewModel is PlatformFiltersDetailsViewModel details
                            && details.Platform is not PlatformCategory && details.Platform is not Playlist
                            && !string.IsNullOrWhiteSpace( details.Platform?.Name )
                            && details.Platform.Name.Equals( platform.Name );

                        // Stays null unless showPlatformDialog has assigned it by the time it is
                        // read below; null is treated the same as cancel.
                        bool? result = null;
                        Threading.Invoke( showPlatformDialog, DispatcherPriority.Input ); //the user may or may not click OK or Cancel... show dialog before continuing

                        void showPlatformDialog()
                        {
                            App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel();
                            // The dialog needs a Platform, so an entry of any other PlatformBase
                            // type makes this cast throw.
                            var viewModel = new AddEditPlatformViewModel( (Platform)platform );
                            var windowManager = new WindowManager();
                            result = windowManager.ShowDialog( viewModel );
                        }

                        if( result == true ) {
                            if( oldName != platform.Name ) {
                                // Games are matched case-insensitively and skipped when their
                                // platform is null or empty. So a game set to "arcade" follows a
                                // rename of "Arcade", while the parent fields below need an exact
                                // match.
                                foreach( GameBase game in Root.DataManager.Games.Values ) {
                                    if( !string.IsNullOrEmpty( game.Platform )
                                        && game.Platform.Equals( oldName, StringComparison.OrdinalIgnoreCase ) ) {
                                        game.Platform = platform.Name;
                                    }
                                }

                                // RenamePlatformLinks receives the old and new names before
                                // RemoveRenamed reassigns platform through its out argument.
                                Root.DataManager.RenamePlatformLinks( oldName, platform.Name );
                                DataManager.RemoveRenamed( ((DataManagerBase)Root.DataManager).Platforms, oldName, platform.Name, out platform );
                                // The old platform file path is built from the coerced pre-rename
                                // name under Data/Platforms in the root folder. The file is
                                // deleted only if it exists.
                                string oldPath = Path.Combine( NamingHelper.RootFolder, "Data", "Platforms", NamingHelper.CoerceValidFileName( oldName ) + ".xml" );
                                if( File.Exists( oldPath ) ) {
                                    File.Delete( oldPath );
                                }

                                foreach( Parent game in Root.DataManager.Parents.Values.Where( p => p.ParentPlatformName == oldName ) ) {
                                    game.ParentPlatformName = platform.Name;
                                }

                                foreach( Parent game in Root.DataManager.Parents.Values.Where( p => p.PlatformName == oldName ) ) {
                                    game.PlatformName = platform.Name;
                                }

                                // As in the category branch, both change flags are raised before
                                // saving.
                                DataManager.PlatformsChanged = true;
                                DataManager.ParentsChanged = true;
                                Root.DataManager.Save();

                                App.MainViewModel.SideBarViewModel.Repopulate( true );
                                if( selected ) {
                                    App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel( (Platform)platform );
                                }
                            }
                            else {
                                // A confirmed edit without a rename skips the reference updates
                                // but still saves and repopulates.
                                Root.DataManager.Save();

                                App.MainViewModel.SideBarViewModel.Repopulate( true );
                                if( selected ) {
                                    App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel( (Platform)platform );
                                }
                            }
                        }
                        else {
                            // A cancel or a null result saves nothing; it only restores the
                            // details view if it was showing this platform.
                            if( selected ) {
                                App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel( (Platform)platform );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the playlist name. FirstOrDefault returns the first such
        /// playlist in the order of the dictionary's values, or null when none matches.
        /// </summary>
        private bool IsRequestedPlaylist( Playlist playlist )
        {
            return playlist.Name == filterName;
        }
    }
}
