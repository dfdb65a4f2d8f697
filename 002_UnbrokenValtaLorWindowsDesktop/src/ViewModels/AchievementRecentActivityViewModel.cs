/*
 * Builds the display model for one recently played game. The constructor does all the work: it
 * composes the title, formats a localized last-played label, parses achievement and point counts
 * from the user summary, and collects up to ten achievement entries whose badge images load
 * through ImageLoader callbacks. The read-only visibility and text properties are computed from
 * those stored values each time they are read. AttachView wires the view so that clicking the root
 * grid opens the game's web page and mouse-wheel input over the achievement list is passed up to
 * the list's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Caliburn.Micro;
using System.Globalization;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AchievementRecentActivityViewModel : ViewModelBase
    {
        private readonly string _gameId;
        private readonly string _title;
        private string _lastPlayed;
        private string _iconPath;
        private ImageSource _iconSource;
        private int _achievementsEarned;
        private int _achievementsTotal;
        private int _pointsEarned;
        private int _pointsTotal;
        private BindableCollection<AchievementProfileGameAchievementViewModel> _achievements;

        public string Title => _title;
        public string LastPlayed
        {
            get => _lastPlayed;
            set => _lastPlayed = value;
        }
        public string IconPath
        {
            get => _iconPath;
            set => _iconPath = value;
        }
        public ImageSource IconSource
        {
            get => _iconSource;
            set => _iconSource = value;
        }
        public int AchievementsEarned
        {
            get => _achievementsEarned;
            set => _achievementsEarned = value;
        }
        public int AchievementsTotal
        {
            get => _achievementsTotal;
            set => _achievementsTotal = value;
        }
        public int PointsEarned
        {
            get => _pointsEarned;
            set => _pointsEarned = value;
        }
        public int PointsTotal
        {
            get => _pointsTotal;
            set => _pointsTotal = value;
        }
        public BindableCollection<AchievementProfileGameAchievementViewModel> Achievements
        {
            get => _achievements;
            set => _achievements = value;
        }

        public Brush HoverBrush
        {
            get
            {
                return new SolidColorBrush(SystemColors.GradientInactiveCaptionColor);
            }
        }

        public AchievementRecentActivityViewModel(RecentlyPlayedGame game, UserSummary summary)
        {
            _gameId = game.GameID;
            // Adds the console in parentheses only when one is given, so "Foo" on "SNES" becomes
            // "Foo (SNES)" and a blank console leaves just "Foo".
            _title = game.Title + (String.IsNullOrWhiteSpace(game.ConsoleName) ? "" : " (" + game.ConsoleName + ")");
            DateTime lastPlayedDate; 
            // A null LastPlayed is swapped for an empty string, so TryParse fails and the else
            // branch runs instead of the parse.
            if (DateTime.TryParse(game.LastPlayed ?? "", out lastPlayedDate))
            {
                // A parsed date is shown as the current culture's short date and short time joined
                // by a space, inserted into the localized label.
                LastPlayed = String.Format(CultureInfo.CurrentCulture, Strings.LabelLastPlayedParameter,
                                           lastPlayedDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern) +
                                           " " +
                                           lastPlayedDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern));
            }
            else
            {
                // Text that does not parse as a date is passed into the label unchanged.
                LastPlayed = String.Format(CultureInfo.CurrentCulture, Strings.LabelLastPlayedParameter, game.LastPlayed);
            }
            IconPath = game.ImageIcon;
            // Every count is read from the Awarded entry for this game, and text that is not an
            // integer becomes 0 instead of failing construction.
            AchievementsEarned = Int32.TryParse(summary.Awarded[game.GameID].NumAchieved, out int achievementsEarned) ? achievementsEarned : 0;
            AchievementsTotal = Int32.TryParse(summary.Awarded[game.GameID].NumPossibleAchievements, out int achievementsPossible) ? achievementsPossible : 0;
            PointsEarned = Int32.TryParse(summary.Awarded[game.GameID].ScoreAchieved, out int pointsEarned) ? pointsEarned : 0;
            PointsTotal = Int32.TryParse(summary.Awarded[game.GameID].PossibleScore, out int pointsPossible) ? pointsPossible : 0;
            // Nothing here loads IconPath into an image, so IconSource stays null unless something
            // else sets it.
            IconSource = null;

            Achievements = new BindableCollection<AchievementProfileGameAchievementViewModel>();
            // Recent entries are built only when the recent map is non-empty, has this game's key,
            // and that game's entry is non-empty; otherwise Achievements stays the empty
            // collection created above.
            if ((summary.RecentAchievements?.Count ?? 0) != 0 && summary.RecentAchievements.ContainsKey(game.GameID) && (summary.RecentAchievements[game.GameID]?.Count ?? 0) != 0)
            {
                var recent = new List<AchievementProfileGameAchievementViewModel>();
                //list the recent items
                //earned achievements
                foreach (var recentAchievement in summary.RecentAchievements[game.GameID].Values.Where(x => !String.IsNullOrWhiteSpace(x.DateAwarded)).OrderBy(x => x.DateAwarded).Reverse())
                {
                    // Earned achievements are ordered by their DateAwarded text and then reversed,
                    // so the largest value comes first.
                    var model = new AchievementProfileGameAchievementViewModel(recentAchievement.ID, recentAchievement.Title, recentAchievement.Description, recentAchievement.DateAwarded, recentAchievement.Points);
                    // The earned badge image is requested by name, and the callback sets the icon
                    // on this particular model whenever the image arrives.
                    ImageLoader.Enqueue("http://i.retroachievements.org/Badge/" + recentAchievement.BadgeName + ".png", (source) =>
                                                                                                                        {
                                                                                                                            model.IconSource = source;
                                                                                                                        });
                    recent.Add(model);
                    // The list is capped at ten entries across both loops.
                    if (recent.Count == 10)
                        break;
                }
                // Unearned achievements fill whatever room is left, ordered by ID; for example, 7
                // earned entries leave room for 3 of them.
                if (recent.Count < 10)
                {
                    foreach (var recentAchievement in summary.RecentAchievements[game.GameID].Values.Where(x => String.IsNullOrWhiteSpace(x.DateAwarded)).OrderBy(x => x.ID))
                    {
                        var model = new AchievementProfileGameAchievementViewModel(recentAchievement.ID, recentAchievement.Title, recentAchievement.Description, recentAchievement.DateAwarded, recentAchievement.Points);
                        // Unearned entries request the "_lock" variant of the badge image.
                        ImageLoader.Enqueue("http://i.retroachievements.org/Badge/" + recentAchievement.BadgeName + "_lock.png", (source) =>
                                                                                                                            {
                                                                                                                                model.IconSource = source;
                                                                                                                            });
                        recent.Add(model);
                        if (recent.Count == 10)
                            break;
                    }
                }
                // The finished list replaces the collection in one assignment rather than being
                // added item by item.
                Achievements = new BindableCollection<AchievementProfileGameAchievementViewModel>(recent);
            }
        }

        #region Visibility

        public Visibility IconVisibility
        {
            get
            {
                // The icon is hidden when no icon path is set.
                return !String.IsNullOrWhiteSpace(IconPath) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public Visibility EarnedVisibility
        {
            get
            {
                // The earned statement is shown if either total is positive, so a game with points
                // but no achievement count still shows it.
                return AchievementsTotal > 0 || PointsTotal > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        public int CompletePercent
        {
            get
            {
                // The zero check avoids dividing by zero, and the cast truncates; for example, 250
                // of 400 points gives 62.5, which becomes 62.
                return PointsTotal != 0 ? (Int32) (((Single) PointsEarned/(Single) PointsTotal)*100f) : 0;
            }
        }
        /// <summary>
        /// Unlike EarnedVisibility, this depends only on the point total.
        /// </summary>
        public Visibility CompleteVisibility => PointsTotal > 0 ? Visibility.Visible : Visibility.Collapsed;
        public string CompletionText => String.Format(CultureInfo.CurrentCulture, Strings.LabelPercentComplete, CompletePercent.ToString());
        /// <summary>
        /// The localized format receives four values in this order: achievements earned,
        /// achievements total, points earned, points total.
        /// </summary>
        public string EarnedStatement => String.Format(CultureInfo.CurrentCulture, Strings.LabelEarnedGameAchievementsAndPoints, AchievementsEarned.ToString(), AchievementsTotal.ToString(), PointsEarned.ToString(), PointsTotal.ToString()); 
        #endregion

        #region Events
        public void OnSelect(object sender, EventArgs args)
        {
            // Opens the game's page using the ID captured at construction.
            Root.OpenWebLink("https://retroachievements.org/game/" + _gameId);
        }
        #endregion
        #region Override

        public override void AttachView(object view, object context = null)
        {
            // The view is cast directly to UserControl, so a view of another type throws here; a
            // null view or non-element content skips all wiring.
            if (((UserControl) view)?.Content is FrameworkElement frame)
            {
                if (frame.FindName("RootGrid") is Grid root)
                {
                    // OnSelect's general EventArgs parameter lets it serve as the mouse-button
                    // handler.
                    root.MouseDown += OnSelect;
                }
                if (frame.FindName("Achievements") is ListView os)
                {
                    os.PreviewMouseWheel += (sender, args) =>
                                                {
                                                    // Events already handled elsewhere are left alone.
                                                    if (args.Handled)
                                                        return;

                                                    // The list's own wheel handling is suppressed, and a
                                                    // new wheel event with the same device, time and
                                                    // delta is raised on the list's parent, so an outer
                                                    // scrolling container scrolls instead of the list.
                                                    args.Handled = true;
                                                    var e2 = new MouseWheelEventArgs(args.MouseDevice, args.Timestamp, args.Delta);
                                                    e2.RoutedEvent = UIElement.MouseWheelEvent;
                                                    e2.Source = sender;
                                                    var parent = ((Control) sender).Parent as UIElement;
                                                    parent.RaiseEvent(e2);
                                                };
                }
            }
        } 
        #endregion
    }
}
