/*
 * Base view model for one entry in the game list, either a game or a separator. At construction it
 * builds the title and a one-line description from the game, choosing the description field by the
 * main view model's current arrangement. The box image loads lazily: reading ContentImage while it
 * is empty hands the item to BoxImageCache once. Setting a non-null image records the item in a
 * static registry, which ClearImages empties by disposing every recorded item. Badges are rebuilt
 * from BadgeManager's active badges on every read, and subclasses supply SetImage.
 */
using Caliburn.Micro;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public abstract class ItemViewModelBase : ViewModelBase {

        #region Static Methods
        /// <summary>
        /// Registry of items whose ContentImage is currently non-null; the values are always null,
        /// so the dictionary serves only as a concurrent set of keys.
        /// </summary>
        private static ConcurrentDictionary<ItemViewModelBase, Object> _ItemsWeHaveImagesFor = new ConcurrentDictionary<ItemViewModelBase, object>();
        /// <summary>
        /// Swaps in a fresh registry before disposing the old one's items, so an item that gets an
        /// image during the loop is added to the new dictionary rather than the one being
        /// enumerated.
        /// </summary>
        public static void ClearImages() {
            ConcurrentDictionary<ItemViewModelBase, Object> images = _ItemsWeHaveImagesFor;
            _ItemsWeHaveImagesFor = new ConcurrentDictionary<ItemViewModelBase, object>();
            foreach (ItemViewModelBase item in images.Keys) {
                // The Dispose override clears the image field directly, so the discarded registry
                // needs no removals.
                item.Dispose(disposing: true);
            }
            GarbageCollection.Process();
        }
        #endregion Static Methods

        #region Public Methods
        /// <summary>
        /// Each subclass decides how a supplied image, its background colour and the missing-image
        /// flag are applied to the item.
        /// </summary>
        public abstract void SetImage(ImageSource source, Color backgroundColor, bool isMissing);
        #endregion Public Methods

        #region Protected and Private Fields
        /// <summary>
        /// Set to true on the first read of ContentImage while no image is held; this class never
        /// resets it.
        /// </summary>
        protected bool contentImageDesired = false;

        /// <summary>
        /// Guards against queueing the same item twice; this class only ever sets it to true, so
        /// after the first queue a later empty read queues nothing more.
        /// </summary>
        protected bool imageQueued = false;

        private bool m_IsSelected = false;

        private ImageSource m_ContentImage;

        private readonly Game _Game;

        private readonly String m_Title;

        private readonly String m_Description;

        /// <summary>
        /// True only when the parameterless separator constructor ran.
        /// </summary>
        private readonly bool m_IsSeparator = false;

        #endregion Protected and Private Fields

        #region Public Properties
        public ImageSource ContentImage {
            get {
                // An empty image means it is still wanted, so the getter returns null now and
                // relies on the setter's change notification once an image arrives.
                if (m_ContentImage == null) {
                    // Separators never request an image and always read as null here.
                    if (!(this is SeparatorItemViewModel)) {
                        contentImageDesired = true;
                        if (!imageQueued) {
                            // The flag is set before Queue is called, so a read made again during
                            // that call does not queue the item a second time.
                            imageQueued = true;
                            BoxImageCache.Queue(this);
                        }

                        return null;
                    }
                    else {
                        return null;
                    }
                }
                else {
                    return m_ContentImage;
                }
            }
            set {
                m_ContentImage = value;
                // Keeps the static registry in step with the field: null removes the item, and a
                // non-null value adds it, with TryAdd doing nothing if the item is already
                // present.
                if (m_ContentImage == null) {
                    Object value2;
                    _ItemsWeHaveImagesFor.TryRemove(this, out value2);
                }
                else {
                    _ItemsWeHaveImagesFor.TryAdd(this, null);
                }

                // Only a non-null assignment raises the change notification; assigning null
                // updates the field and the registry silently.
                if (value != null) {
                    NotifyOfPropertyChange(() => ContentImage);
                }
            }
        }

        /// <summary>
        /// A new collection is built on every read, and each matching badge is wrapped in a fresh
        /// GameBadgeViewModel.
        /// </summary>
        public BindableCollection<GameBadgeViewModel> Badges {
            get {
                if (!Root.DataManager.Settings.ShowBadges) {
                    // With badges turned off an empty collection is returned, not null, so
                    // bindings simply show no items.
                    return new BindableCollection<GameBadgeViewModel>();
                }

                return new BindableCollection<GameBadgeViewModel>(BadgeManager.ActiveBadges
                        .Where(AppliesToGame)
                        .Select(b => new GameBadgeViewModel(b)));
            }
        }

        public Game Game => _Game;
        /// <summary>
        /// Null for separators and for items built without a game.
        /// </summary>
        public string DatabaseID => _Game?.Id;

        public String Title => m_Title;

        public String Description => m_Description;

        public bool IsSeparator => m_IsSeparator;

        public bool IsSelected {
            get {
                // A separator always reports false, even after true was assigned; the setter still
                // stores the value and notifies.
                return !IsSeparator && m_IsSelected;
            }
            set {
                m_IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        #endregion Public Properties

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            // Cleared directly rather than through the setter, so no notification is raised and
            // the registry is left untouched.
            m_ContentImage = null;
        }

        #region Constructors
        /// <summary>
        /// Separator constructor: game, title and description all stay null.
        /// </summary>
        protected ItemViewModelBase() {
            m_IsSeparator = true;
        }

        /// <summary>
        /// A null game gives a non-separator item whose title and description stay null.
        /// </summary>
        protected ItemViewModelBase(Game game) {
            _Game = game;
            if (game != null) {
                // The version is appended only when versions are shown and the game's version is
                // not blank; the title and version are passed as format arguments 0 and 1.
                if (App.MainViewModel.ShowVersions && !String.IsNullOrWhiteSpace(game.Version)) {
                    m_Title = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelGameTextWithVersion, game.Title, game.Version);
                }
                else {
                    m_Title = game.Title;
                }

                // ArrangeBy is compared by exact, case-sensitive string equality, and only at
                // construction, so existing items keep their description when the arrangement
                // changes. Any unmatched value falls through to the developer at the end.
                if (App.MainViewModel.ArrangeBy == "DateAdded") {
                    // The pattern is fixed, but with the current culture "/" becomes the culture's
                    // date separator and "tt" its AM/PM designator.
                    m_Description = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelAdded, game.DateAdded.ToString("M/d/yyyy h:mm tt", System.Globalization.CultureInfo.CurrentCulture));
                }
                else if (App.MainViewModel.ArrangeBy == "DateModified") {
                    m_Description = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelModified, game.DateModified.ToString("M/d/yyyy h:mm tt", System.Globalization.CultureInfo.CurrentCulture));
                }
                else if (App.MainViewModel.ArrangeBy == "Default") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "Developer") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "Favorite") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "GameCompleted") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "Installed") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "Genre") {
                    // Semicolon-separated genres become comma-separated, e.g. "Action;Puzzle"
                    // becomes "Action, Puzzle".
                    m_Description = game.GenresString.Replace(";", ", ");
                }
                else if (App.MainViewModel.ArrangeBy == "LastPlayed") {
                    // A game with no last-played date gets the never-played label instead of a
                    // date.
                    m_Description = game.LastPlayedDate != null ? String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelPlayed, game.LastPlayedDate?.ToString("M/d/yyyy h:mm tt", System.Globalization.CultureInfo.CurrentCulture)) : Properties.Strings.LabelNeverPlayed;
                }
                else if (App.MainViewModel.ArrangeBy == "ValtaLorId") {
                    // Without a database ID the description is null.
                    m_Description = game.ValtaLorDbId != null ? String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelValtaLorDatabaseId, game.ValtaLorDbId.ToString()) : null;
                }
                else if (App.MainViewModel.ArrangeBy == "MaxPlayers") {
                    m_Description = game.MaxPlayers?.ToString();
                }
                else if (App.MainViewModel.ArrangeBy == "Manual") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "MameHighScore") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "Platform") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "PlayCount") {
                    // Zero plays gives the never-played label and one gives the played-once label;
                    // any other count, e.g. 5, fills LabelPlays with "5".
                    if (game.PlayCount == 0) {
                        m_Description = Properties.Strings.LabelNeverPlayed;
                    }
                    else if (game.PlayCount == 1) {
                        m_Description = Properties.Strings.LabelPlayedOnce;
                    }
                    else {
                        m_Description = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelPlays, game.PlayCount.ToString());
                    }
                }
                else if (App.MainViewModel.ArrangeBy == "PlayTime") {
                    // Zero play time counts as never played; otherwise the hours value fills the
                    // same LabelPlayed format used for the last-played date.
                    if (game.PlayTime == 0) {
                        m_Description = Properties.Strings.LabelNeverPlayed;
                    }
                    else {
                        m_Description = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelPlayed, game.PlayTimeHours);
                    }
                }
                else if (App.MainViewModel.ArrangeBy == "PlayMode") {
                    m_Description = game.PlayMode;
                }
                else if (App.MainViewModel.ArrangeBy == "Portable") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "Publisher") {
                    m_Description = game.Publisher;
                }
                else if (App.MainViewModel.ArrangeBy == "Rating") {
                    m_Description = game.Rating;
                }
                else if (App.MainViewModel.ArrangeBy == "Region") {
                    m_Description = game.Region;
                }
                else if (App.MainViewModel.ArrangeBy == "ReleaseDate") {
                    m_Description = game.ReleaseDate != null ? String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelReleased, game.ReleaseDate?.ToString("M/d/yyyy", System.Globalization.CultureInfo.CurrentCulture)) : null;
                }
                else if (App.MainViewModel.ArrangeBy == "ReleaseDateYear") {
                    // This shows the full release date, exactly as the ReleaseDate case does, not
                    // just the year.
                    m_Description = game.ReleaseDate != null ? String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelReleased, game.ReleaseDate?.ToString("M/d/yyyy", System.Globalization.CultureInfo.CurrentCulture)) : null;
                }
                else if (App.MainViewModel.ArrangeBy == "ReleaseType") {
                    m_Description = game.ReleaseType?.Trim();
                }
                else if (App.MainViewModel.ArrangeBy == "Series") {
                    m_Description = game.Series;
                }
                else if (App.MainViewModel.ArrangeBy == "Source") {
                    m_Description = game.Source;
                }
                else if (App.MainViewModel.ArrangeBy == "StarRating") {
                    // Ratings of 0.01 or less show ValueNone; otherwise "0.##" gives at most two
                    // decimals, so 3.5 shows "3.5", 4.0 shows "4" and 3.456 rounds to "3.46".
                    String userStarRating = game.StarRatingFloat > 0.01 ? game.StarRatingFloat.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) : Properties.Strings.ValueNone;
                    String communityStarRating = game.CommunityStarRating > 0.01 ? game.CommunityStarRating.ToString("0.##", System.Globalization.CultureInfo.CurrentCulture) : Properties.Strings.ValueNone;
                    // The vote count is always shown, including zero.
                    String totalVotes = game.CommunityStarRatingTotalVotes.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    m_Description = String.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Strings.LabelStarRatingDescription, userStarRating, communityStarRating, totalVotes);
                }
                else if (App.MainViewModel.ArrangeBy == "Status") {
                    m_Description = game.Status;
                }
                else if (App.MainViewModel.ArrangeBy == "Title") {
                    m_Description = game.Developer;
                }
                else if (App.MainViewModel.ArrangeBy == "Version") {
                    m_Description = game.Version;
                }
                else {
                    m_Description = game.Developer;
                }
            }
        }
        #endregion Constructors

        #region Non-Public methods

        /// <summary>
        /// Predicate used by Badges; each badge decides for itself whether it applies, and for
        /// separators it receives a null Game.
        /// </summary>
        private bool AppliesToGame(IGameBadge info)
        {
            return info.GetAppliesToGame(Game);
        }

        #endregion Non-Public methods

    }
}
