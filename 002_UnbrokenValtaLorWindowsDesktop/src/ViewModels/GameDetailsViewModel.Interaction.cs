/*
 * Handles the game details view's user input: a click on the description border sets a half-step
 * star rating and its bar width, and toggles flip the favourite and completed flags. It also
 * builds a RetroAchievements list with badge images cached on disk, pauses or opens the video in
 * an external VLC process, and opens an image context menu. Rating, favourite and completed
 * changes share one path: the game is looked up by Id in Root.DataManager.Games, the field is
 * written on that stored object and Game is reassigned to it. OnGameChanged then saves the
 * library, rebuilds the visuals and refreshes the matching content items. WPF objects are created
 * and changed inside Threading.Invoke calls at Input priority, while badge file checks and
 * downloads run on the calling thread between those calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Unbroken.ValtaLor.Cloud;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Unbroken.ValtaLor.Windows.Desktop.Controls;
using Image = System.Windows.Controls.Image;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class GameDetailsViewModel : ViewModelBase
    {
        #region Star Rating

        /// <summary>
        /// Marks the pointer as over the rating border and raises a change for StarRatingBrush so
        /// bindings read the brush again.
        /// </summary>
        public void OnDescriptionBorderMouseMove(object sender, MouseEventArgs args)
        {
            mouseOverStarRatingBorder = true;
            NotifyOfPropertyChange(() => StarRatingBrush);
        }

        /// <summary>
        /// Scales the click's X to a 0–5 value over SystemTextBlock's width and snaps it down to a
        /// half step. Most thresholds sit 0.1 below their step, and the bar width is rating/5 of
        /// the width. Example: with a width of 200 and X of 90, 90/200*5 = 2.25, which is below 2.4
        /// but at least 1.9, so the rating is 2 and the width is 80.
        /// </summary>
        public void OnDescriptionBorderMouseDown(object sender, MouseEventArgs args)
        {
            var clickedPoint = args.GetPosition(ContentGrid);
            // With no SystemTextBlock the width is 0. A click at positive X then divides to
            // infinity and takes the five-star branch with a zero-width bar, while X of 0 gives
            // NaN, fails every comparison and ends at zero stars.
            var availableWidth = SystemTextBlock?.ActualWidth ?? 0;

            var clickedRating = clickedPoint.X / availableWidth * 5;
            // Five stars needs 4.75 rather than 4.9, so any value from 4.4 up to 4.75 gives 4.5.
            if ( clickedRating >= 4.75 )
            {
                starRating = 5;
                Threading.Invoke(() => StarRatingWidth = availableWidth, DispatcherPriority.Input);
            }

            else if ( clickedRating >= 4.4 )
            {
                starRating = 4.5f;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.9), DispatcherPriority.Input);

            }

            else if ( clickedRating >= 3.9 )
            {
                starRating = 4;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.8), DispatcherPriority.Input);

            }

            else if ( clickedRating >= 3.4 )
            {
                starRating = 3.5f;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.7), DispatcherPriority.Input);
            }

            else if ( clickedRating >= 2.9 )
            {
                starRating = 3f;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.6), DispatcherPriority.Input);

            }

            else if ( clickedRating >= 2.4 )
            {
                starRating = 2.5f;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.5), DispatcherPriority.Input);

            }

            else if ( clickedRating >= 1.9 )
            {
                starRating = 2f;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.4), DispatcherPriority.Input);

            }

            else if ( clickedRating >= 1.4 )
            {
                starRating = 1.5f;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.3), DispatcherPriority.Input);

            }

            else if ( clickedRating >= 0.9 )
            {
                starRating = 1;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.2), DispatcherPriority.Input);

            }
            else if ( clickedRating >= 0.4 )
            {
                starRating = 0.5f;
                Threading.Invoke(() => StarRatingWidth = availableWidth * (0.1), DispatcherPriority.Input);

            }

            else
            {
                // Values below 0.4, including negative X, clear the rating and the bar.
                starRating = 0;
                Threading.Invoke(() => StarRatingWidth = 0, DispatcherPriority.Input);

            }

            // The width change is raised after the branch. The rating held in the starRating field
            // is then stored on the game, and OnGameChanged saves and refreshes.
            NotifyOfPropertyChange(() => StarRatingWidth);
            SaveStarRating(starRating);
            OnGameChanged();
        }

        /// <summary>
        /// The percent is a 0–1 fraction of SystemTextBlock's width, so 0.7 of 200 gives 140. When
        /// the block is null, the width keeps its previous value.
        /// </summary>
        private void UpdateStarRatingWidth(float starRatingPercent)
        {
            var parentWidth = SystemTextBlock?.ActualWidth;
            if ( parentWidth != null )
            {
                StarRatingWidth = parentWidth.Value * starRatingPercent;
            }
        }

        /// <summary>
        /// Same calculation against a given text block, with no null check on it.
        /// </summary>
        private void UpdateStarRatingWidth(TextBlock parentTextBlock, float starRatingPercent)
        {
            StarRatingWidth = parentTextBlock.ActualWidth * starRatingPercent;
        }

        /// <summary>
        /// Nothing is saved if the Id is not in the library. The cast throws if the stored game is
        /// not the Windows data type. Reassigning Game first makes the view hold the stored
        /// instance that is then written.
        /// </summary>
        private void SaveStarRating(float newStarRating)
        {
            if ( Root.DataManager.Games.TryGetValue(Game.Id, out GameBase dataGame) )
            {
                Game = (Unbroken.ValtaLor.Windows.Data.Game) dataGame;

                dataGame.StarRatingFloat = newStarRating;
                // The rating is sent to the cloud only when the game has a database id and the
                // UploadStarRatings setting is on. The local value is written either way.
                if ( dataGame.ValtaLorDbId != null && Root.DataManager.Settings.UploadStarRatings )
                {
                    GamesDatabase.SetStarRating( Root.DataManager.Settings.CloudAuthenticationToken
                                               , Root.DataManager.Settings.Id.ToString("D")
                                               , dataGame.ValtaLorDbId.Value
                                               , newStarRating);
                }
            }
        }

        #endregion

        #region Completed and Favorite

        /// <summary>
        /// Writes the flag on the stored game, then points Game at that object; an unknown Id
        /// leaves everything unchanged.
        /// </summary>
        private void SaveCompleted(bool completed)
        {
            if ( Root.DataManager.Games.TryGetValue(Game.Id, out GameBase dataGame) )
            {
                dataGame.Completed = completed;
                Game = (Unbroken.ValtaLor.Windows.Data.Game) dataGame;
            }
        }

        /// <summary>
        /// Same lookup and write as SaveCompleted, for the favourite flag.
        /// </summary>
        private void SaveFavorite(bool favorite)
        {
            if ( Root.DataManager.Games.TryGetValue(Game.Id, out GameBase dataGame) )
            {
                dataGame.Favorite = favorite;
                Game = (Unbroken.ValtaLor.Windows.Data.Game) dataGame;
            }
        }

        /// <summary>
        /// Compares by reference, so an item holding a different object with the same Id is not
        /// matched and is not refreshed.
        /// </summary>
        private bool IsCurrentGame(ItemViewModelBase item) => ReferenceEquals(item.Game, Game);

        /// <summary>
        /// The new value is the inverse of the flag on the current Game, so repeated calls
        /// alternate.
        /// </summary>
        public void ToggleFavorite()
        {
            SaveFavorite(!Game.Favorite);
            OnGameChanged();
        }

        public void ToggleCompleted()
        {
            SaveCompleted(!Game.Completed);
            OnGameChanged();
        }

        // A value of the game set here: the library is written, the details' colours and the game's items show it.
        private void OnGameChanged()
        {
            Root.DataManager.Save(false);
            // Rebuilds the colours from the current BackgroundBrush so the view reflects the
            // changed values.
            InitializeVisuals(BackgroundBrush);
            foreach (var item in App.MainViewModel.ContentViewModel.Items.Where(IsCurrentGame))
                item.Refresh();
        }

        #endregion

        #region RetroAchievements

        /// <summary>
        /// Adds one row per achievement to AchievementStackPanel, in enumeration order. A badge
        /// missing from the cache is downloaded synchronously on the calling thread. The loop stops
        /// as soon as this instance is no longer the main view's details model, and rows already
        /// added stay in place.
        /// </summary>
        public void ShowRetroAchievements(IEnumerable<Achievement> achievements)
        {
            foreach ( var achievement in achievements )
            {
                // Don't switch views if the Game Details View is no longer being shown
                if ( this != App.MainViewModel.GameDetailsViewModel )
                {
                    break;
                }

                Border rootBorder = null;
                Grid mainGrid = null;
                Image achievementImage = null;

                // These locals are filled inside the invoked block and used by the later invoked
                // blocks and the image-load callbacks.
                Threading.Invoke(() =>
                {
                    rootBorder = new Border
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        Padding = new Thickness(5),
                        Margin = new Thickness(0, 10, 0, 0)
                    };

                    // foreach gives each iteration its own loop variable, so each row's click
                    // opens the page for its own achievement ID.
                    rootBorder.PreviewMouseLeftButtonDown += (sender, args) =>
                    {
                        Root.OpenWebLink("http://retroachievements.org/Achievement/" + achievement.ID);
                    };

                    // Transparent background by default, with a trigger that switches to a faint
                    // translucent white while the pointer is over the row.
                    rootBorder.Style = new Style(typeof(Border))
                    {
                        Triggers =
                        {
                            new Trigger
                            {
                                Property = UIElement.IsMouseOverProperty,
                                Value = true,
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = Border.BackgroundProperty,
                                        Value = new SolidColorBrush((Color) (ColorConverter.ConvertFromString("#22FFFFFF") ?? Colors.Transparent))
                                    }
                                }
                            }
                        },
                        Setters =
                        {
                            new Setter
                            {
                                Property = Border.BackgroundProperty,
                                Value = new SolidColorBrush(Colors.Transparent)
                            }
                        }
                    };

                    // Layout
                    mainGrid = new Grid
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch
                    };

                    // Three columns: a fixed 64-wide badge, a 10-wide gap, and a star column that
                    // takes the remaining width for the text.
                    mainGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(64)
                    });

                    mainGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(10)
                    });

                    mainGrid.ColumnDefinitions.Add(new ColumnDefinition
                    {
                        Width = new GridLength(100, GridUnitType.Star)
                    });

                    // Image
                    achievementImage = new Image
                    {
                        Width = 64,
                        Height = 64,
                        Stretch = Stretch.Uniform,
                        VerticalAlignment = VerticalAlignment.Top
                    };

                    // High-quality scaling keeps the 64×64 badge smooth when its source has a
                    // different size.
                    RenderOptions.SetBitmapScalingMode(achievementImage, BitmapScalingMode.HighQuality);
                }, DispatcherPriority.Input);

                // An achievement counts as earned if either DateEarned or DateEarnedHardcore is
                // non-empty. For badge name B that gives "B.png", otherwise "B_lock.png", so
                // earned and locked badges are cached as separate files.
                string badgeFilePath;
                // "Locked" images appear to include a "_lock" suffix. If this doesn't exist, then we can assume the game has been
                // achieved.
                var filename = !string.IsNullOrEmpty(achievement.DateEarned) || !string.IsNullOrEmpty(achievement.DateEarnedHardcore)
                    ? achievement.BadgeName + ".png"
                    : achievement.BadgeName + "_lock.png";
                var achievementFolderPath = Path.Combine(Paths.GetValtaLorImagesCacheFolderPath(), "RetroAchievements");
                badgeFilePath = Path.Combine(achievementFolderPath, filename);

                // Creates the RetroAchievements subfolder of the image cache on first use, so the
                // later Move has a target folder.
                if ( !Directory.Exists(achievementFolderPath) )
                {
                    Directory.CreateDirectory(achievementFolderPath);
                }

                // A cached badge is loaded through ImageLoader, and its result is assigned to the
                // Image inside an invoked block.
                if ( File.Exists(badgeFilePath) )
                {
                    ImageLoader.Enqueue(badgeFilePath, img =>
                    {
                        Threading.Invoke(() =>
                        {
                            achievementImage.Source = img;
                        }, DispatcherPriority.Input);
                    });
                }

                else
                {
                    // The download goes to a temp path and is then moved, so a failed download
                    // never leaves a partial file at the cache path. Any exception is swallowed,
                    // and the row is still added without an image.
                    using var web = new WebClient();
                    try
                    {
                        var tempBadgeFilePath = Paths.GetTempFilePath();
                        var badgeURL = "http://i.retroachievements.org/Badge/" + filename;
                        web.DownloadFile(badgeURL, tempBadgeFilePath);

                        // File.Move does not overwrite, so any file already at the target is
                        // deleted before the move.
                        if ( File.Exists(badgeFilePath) )
                        {
                            File.Delete(badgeFilePath);
                        }

                        File.Move(tempBadgeFilePath, badgeFilePath);

                        ImageLoader.Enqueue(badgeFilePath, img =>
                        {
                            Threading.Invoke(() =>
                            {
                                achievementImage.Source = img;
                            }, DispatcherPriority.Input);
                        });
                    }

                    catch
                    {  
                    }
                }

                // Assembles the row: badge in column 0, text in column 2, and column 1 left empty
                // as the gap.
                Threading.Invoke(() =>
                {
                    mainGrid.Children.Add(achievementImage);
                    Grid.SetColumn(achievementImage, 0);

                    var stackPanel = new StackPanel
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        Orientation = Orientation.Vertical
                    };

                    // The title is built from the localized LabelAchievementWithPoints format with
                    // the title and points, using the current culture.
                    var titleTextBlock = new TextBlock
                    {
                        Foreground = ForegroundBrush,
                        TextWrapping = TextWrapping.Wrap,
                        Text = string.Format(CultureInfo.CurrentCulture, Unbroken.ValtaLor.Properties.Strings.LabelAchievementWithPoints, achievement.Title, achievement.Points)
                    };

                    stackPanel.Children.Add(titleTextBlock);

                    // The description uses a font two points smaller than SmallFontSize, which
                    // sets it apart from the title.
                    var descriptionTextBlock = new TextBlock
                    {
                        Foreground = ForegroundBrush,
                        FontSize = SmallFontSize - 2,
                        TextWrapping = TextWrapping.Wrap,
                        Text = achievement.Description
                    };

                    stackPanel.Children.Add(descriptionTextBlock);

                    mainGrid.Children.Add(stackPanel);
                    Grid.SetColumn(stackPanel, 2);

                    rootBorder.Child = mainGrid;

                    // The row becomes visible only here, after the image load has been started or
                    // the download has failed.
                    AchievementStackPanel.Children.Add(rootBorder);
                }, DispatcherPriority.Input);
            }
        }

        #endregion

        #region Video

        /// <summary>
        /// The mouse arguments are ignored; each click toggles between pause and resume.
        /// </summary>
        public void PauseVideo(object sender, MouseButtonEventArgs args)
        {
            VideoControl.PauseOrResumeVideo();
        }

        /// <summary>
        /// Starts the bundled x64 VLC under RootFolder\ThirdParty\VLC with its own vlc.cfg, in
        /// fullscreen mode with a maximized window. The current videoFilePath is passed in quotes.
        /// The process is neither awaited nor kept.
        /// </summary>
        public void ShowFullscreenVideo(object sender, MouseButtonEventArgs args)
        {
            var vlcPath = Path.Combine(NamingHelper.RootFolder, "ThirdParty", "VLC", "x64", "vlc.exe");
            var startInfo = new ProcessStartInfo();
            startInfo.FileName = vlcPath;
            startInfo.Arguments = "--config=\"" + Path.Combine(NamingHelper.RootFolder, "ThirdParty", "VLC", "vlc.cfg") + "\" --dummy-quiet --no-video-title --no-sub-autodetect-file --postproc-q=0 --no-qt-updates-notif -f --no-qt-privacy-ask --aout=directsound \"" + videoFilePath + "\"";
            startInfo.WindowStyle = ProcessWindowStyle.Maximized;

            Process.Start(startInfo);
        }

        #endregion

        #region Context Menu Handlers

        /// <summary>
        /// The wait cursor lasts for the whole build and is disposed when the using block ends. The
        /// menu is created and opened inside invoked blocks, and both items are added in between.
        /// Each action object is constructed only when its item is clicked.
        /// </summary>
        public void OnImageContextMenuOpen(Image image, string filePath)
        {
            using ( var waitCursor = new WaitCursor() )
            {
                ContextMenu menu = null;
                Threading.Invoke(() => menu = new ContextMenu(), DispatcherPriority.Input);

                ContentViewModelBase.AddMenuItem(menu, Unbroken.ValtaLor.Properties.Strings.LabelViewFullscreenMenu, "ViewImages.png", null, true, (s, e) =>
                {
                    // Game is read at click time, so it uses the details' game as it is when the
                    // menu item is chosen.
                    var action = new ViewImageFullscreenMenuAction(Game, filePath);

                    action.OnSelect();
                }, false, false);

                ContentViewModelBase.AddMenuItem(menu, Unbroken.ValtaLor.Properties.Strings.LabelDeleteMenu, "Delete.png", null, true, (s, e) =>
                {
                    // Deleting receives both the Image control and its file path.
                    var deleteImageAction = new DeleteImageMenuAction(image, filePath);
                    deleteImageAction.OnSelect();
                }, false, false);

                Threading.Invoke(() =>
                {
                    // Mouse placement opens the menu at the pointer rather than at the image's
                    // edge.
                    menu.Placement = PlacementMode.Mouse;
                    menu.IsOpen = true;
                }, DispatcherPriority.Input);
            }
        }

        #endregion
    }
}
