/*
 * Loads a RetroAchievements profile and shows it in a themed window. The constructor shows a
 * "fetching" message and hands AsyncInitialize to Threading.Queue instead of running it inline.
 * AsyncInitialize reads the user summary, builds the recent-activity rows and the leaderboard
 * rows, and starts image downloads. Each download callback goes through Threading.Invoke to set an
 * image and lower _imagesLoaded. The method waits until that counter reaches zero, then invokes
 * AsyncBuildUI, which either shows a failure message or reveals the panel and raises change
 * notifications for the properties computed from _userProfile.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AchievementProfileViewModel : ViewModelBase
    {
        private string _fallbackString;
        private Visibility _fallbackVisibility;
        private Visibility _stackPanelVisibility;
        private UserSummary _userProfile;
        private ImageSource _profilePic;
        /// <summary>
        /// Counts enqueued image requests whose dispatched callback has not yet run. It goes up
        /// before each Enqueue and down inside the callback, and AsyncInitialize polls it until it
        /// reaches zero.
        /// </summary>
        private int _imagesLoaded;
        private AchievementLeaderboardViewModel _leaderboard;

        public BindableCollection<AchievementRecentActivityViewModel> RecentGames { get; private set; }
        /// <summary>
        /// Example: username "abc" with TotalPoints "12345" gives "abc (12,345)" under an en-US
        /// culture. Before a profile is loaded, the number shows as 0.
        /// </summary>
        public string ProfileHeader => string.Format(CultureInfo.CurrentCulture, "{0} ({1:n0})", Root.DataManager?.Settings?.RetroAchievementsUsername, _userProfile != null ? int.Parse(_userProfile.TotalPoints) : 0);
        public string Motto => $"\"{_userProfile?.Motto}\"";
        public string RetroAchievementsLabel => Strings.LabelRetroAchievements;
        public Visibility MottoVisibility => string.IsNullOrWhiteSpace(_userProfile?.Motto) ? Visibility.Collapsed : Visibility.Visible;
        public string Joined
        {
            get
            {
                // A parsable MemberSince is shown in the culture's long date pattern. A blank one
                // gives an empty string. Any other unparsable text is put into the label
                // unchanged, so "abc" becomes the member-since label filled with "abc".
                if (DateTime.TryParse(_userProfile?.MemberSince ?? "", out var joinDate))
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.LabelMemberSince,
                        joinDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern)
                    );
                if (string.IsNullOrWhiteSpace(_userProfile?.MemberSince)) return "";
                return string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.LabelMemberSince,
                    _userProfile.MemberSince
                );
            }
        }
        public Visibility JoinedVisibility => string.IsNullOrWhiteSpace(_userProfile?.MemberSince) ? Visibility.Collapsed : Visibility.Visible;
        public string RecentActivityHeader => string.Format(CultureInfo.CurrentCulture, Strings.LabelRecentlActivity);
        /// <summary>
        /// With no rows, the activity section is Collapsed but the "no activity" text below becomes
        /// Visible. When rows exist, that text is Hidden, so it keeps its layout space.
        /// </summary>
        public Visibility RecentActivityVisibility => (RecentGames?.Count ?? 0) == 0 ? Visibility.Collapsed : Visibility.Visible;
        public Visibility NoActivityVisibility => (RecentGames?.Count ?? 0) == 0 ? Visibility.Visible : Visibility.Hidden;
        public string NoActivityText => string.Format(CultureInfo.CurrentCulture, Strings.LabelNoRecentActivity);

        /// <summary>
        /// String to show when info is fetching, there are any errors or any other types of fallback
        /// </summary>
        public string FallbackString { get => _fallbackString; set { _fallbackString = value; NotifyOfPropertyChange(() => FallbackString); } }

        /// <summary>
        /// Visibility that hides all info and shows the fallback string instead
        /// </summary>
        public Visibility FallbackVisibility { get => _fallbackVisibility; set { _fallbackVisibility = value; NotifyOfPropertyChange(() => FallbackVisibility); } }

        /// <summary>
        /// Image source of the profile's avatar
        /// </summary>
        public ImageSource ProfilePic { get => _profilePic; set { _profilePic = value; NotifyOfPropertyChange(() => ProfilePic); } }

        /// <summary>
        /// Whether or not to show the information portion of the window
        /// </summary>
        public Visibility StackPanelVisibility { get => _stackPanelVisibility; set { _stackPanelVisibility = value; NotifyOfPropertyChange(() => StackPanelVisibility); } }

        /// <summary>
        /// The setter raises no change notification; AsyncBuildUI raises it for Leaderboard once
        /// loading ends.
        /// </summary>
        public AchievementLeaderboardViewModel Leaderboard { get => _leaderboard; set { _leaderboard = value; } }

        /// <summary>
        /// Starts in the fallback state, with the message visible and the info panel collapsed,
        /// until AsyncBuildUI runs.
        /// </summary>
        public AchievementProfileViewModel()
        {
            _fallbackString = "Fetching Information...";
            _fallbackVisibility = Visibility.Visible;
            _stackPanelVisibility = Visibility.Collapsed;
            _profilePic = null;
            RecentGames = new BindableCollection<AchievementRecentActivityViewModel>();
            _imagesLoaded = 0;
            Threading.Queue(AsyncInitialize);
        }

        void AsyncInitialize()
        {
            // Without both username and API key, nothing is fetched. _userProfile stays null and
            // the counter stays zero, so AsyncBuildUI shows the failure message.
            if (!string.IsNullOrWhiteSpace(Root.DataManager.Settings.RetroAchievementsUsername) && !string.IsNullOrWhiteSpace(Root.DataManager.Settings.RetroAchievementsApiKey))
            {
                try
                {
                    _userProfile = RetroAchievementsApi.GetUserSummary(Root.DataManager.Settings.RetroAchievementsUsername, Root.DataManager.Settings.RetroAchievementsApiKey, 5, 5);
                    // A null result is turned into an exception so that it takes the same catch
                    // path as a failed call.
                    if (_userProfile == null)
                        throw new NullReferenceException("userProfile");
                }
                catch
                {
                    // Builds the UI at once with no image wait; _userProfile is null here, so the
                    // failure message appears.
                    Threading.Invoke(AsyncBuildUI, DispatcherPriority.Input);
                    return;
                }

                // UserPic is a path on the server, joined to the host to make the download URL.
                if (!string.IsNullOrWhiteSpace(_userProfile?.UserPic))
                {
                    // The counter goes up before Enqueue so the wait loop cannot see zero before
                    // this callback has run.
                    _imagesLoaded++;
                    ImageLoader.Enqueue($"http://www.retroachievements.org{_userProfile.UserPic}", bitSource =>
                    {
                        Threading.Invoke(() =>
                        {
                            ProfilePic = bitSource;
                            _imagesLoaded--;
                        }, DispatcherPriority.Input);
                    });
                }
                if (_userProfile?.RecentlyPlayed?.Count > 0)
                {
                    // Rows collect in a temporary list, and RecentGames is replaced in one
                    // assignment. That replacement is only announced by AsyncBuildUI's
                    // notification.
                    var tempList = new List<AchievementRecentActivityViewModel>();
                    for (var i = 0; i < _userProfile.RecentlyPlayed.Count; i++)
                    {
                        // prototype is declared inside the loop body, so each callback closes over
                        // its own row and sets that row's icon.
                        var prototype = new AchievementRecentActivityViewModel(_userProfile.RecentlyPlayed[i], _userProfile);

                        if (!string.IsNullOrWhiteSpace(_userProfile.RecentlyPlayed[i].ImageIcon))
                        {
                            _imagesLoaded++;
                            Delegate onImageLoaded = new Action<BitmapSource>(
                                source =>
                                {
                                    Threading.Invoke(
                                        () =>
                                        {
                                            prototype.IconSource = source;
                                            _imagesLoaded--;
                                        },
                                        DispatcherPriority.Input
                                    );
                                }
                            );
                            ImageLoader.Enqueue($"http://i.retroachievements.org{_userProfile.RecentlyPlayed[i].ImageIcon}", (Action<BitmapSource>)onImageLoaded);
                        }
                        tempList.Add(prototype);
                    }
                    RecentGames = new BindableCollection<AchievementRecentActivityViewModel>(tempList);
                }

                // A leaderboard failure is swallowed. entries stays an empty list, which leaves
                // the leaderboard empty and also skips adding the user's own row.
                var entries = new List<KeyValuePair<string, string>>();
                try
                {
                    entries = RetroAchievementsApi.GetGlobalLeaderboard(Root.DataManager.Settings.RetroAchievementsUsername, Root.DataManager.Settings.RetroAchievementsApiKey);
                }
                catch
                {
                }

                var tempLeaderboard = new List<AchievementLeaderboardEntryViewModel>();
                for (var i = 0; i < entries.Count; i++)
                {
                    // Rank comes from the list position, so index 0 becomes "1". Points are
                    // reformatted, so "12345" becomes "12,345" under en-US.
                    var prototype = new AchievementLeaderboardEntryViewModel
                    {
                        Rank = (i + 1).ToString(),
                        PlayerName = entries[i].Key,
                        PointsEarned = int.Parse(entries[i].Value).ToString("n0", CultureInfo.CurrentCulture),
                        PlayerIconPath = $"https://www.retroachievements.org/UserPic/{entries[i].Key}.png"
                    };
                    tempLeaderboard.Add(prototype);
                    _imagesLoaded++;
                    Delegate onImageLoaded = new Action<BitmapSource>(
                        source =>
                        {
                            Threading.Invoke(
                                () =>
                                {
                                    prototype.PlayerIconSource = source;
                                    _imagesLoaded--;
                                },
                                DispatcherPriority.Input
                            );
                        }
                    );
                    ImageLoader.Enqueue(prototype.PlayerIconPath, (Action<BitmapSource>)onImageLoaded);
                }
                if (tempLeaderboard.Count > 0)
                {
                    int playerRank;
                    // A null Rank becomes "0". Ranks from 1 to 10 add nothing, while "25" appends
                    // the user's own row after the fetched entries. A Rank that does not parse as
                    // an integer also adds nothing.
                    if (int.TryParse($"{_userProfile?.Rank ?? "0"}", out playerRank))
                    {
                        if (!(1 <= playerRank && playerRank <= 10))
                        {
                            var userProto = new AchievementLeaderboardEntryViewModel
                            {
                                Rank = _userProfile.Rank ?? string.Empty,
                                PlayerName = _userProfile.Username,
                                PointsEarned = int.Parse(_userProfile.TotalPoints).ToString("n0", CultureInfo.CurrentCulture),
                                PlayerIconPath = _userProfile.UserPic
                            };
                            tempLeaderboard.Add(userProto);

                            _imagesLoaded++;
                            Delegate onImageLoaded = new Action<BitmapSource>(
                                source =>
                                {
                                    Threading.Invoke(
                                        () =>
                                        {
                                            userProto.PlayerIconSource = source;
                                            _imagesLoaded--;
                                        },
                                        DispatcherPriority.Input
                                    );
                                }
                            );
                            // Unlike the leaderboard entries, whose icon paths are full URLs, the
                            // user's PlayerIconPath holds UserPic's path, so the host is prepended
                            // here.
                            ImageLoader.Enqueue($"http://www.retroachievements.org{userProto.PlayerIconPath}", (Action<BitmapSource>)onImageLoaded);
                        }
                    }
                }
                // Assigned even when tempLeaderboard is empty, for example after the leaderboard
                // call failed.
                Leaderboard = new AchievementLeaderboardViewModel(tempLeaderboard);
            }

            // Polls every 125 ms until every dispatched image callback has run, so the panel
            // appears with its images already set. When no images were requested, the loop exits
            // at once.
            while (_imagesLoaded > 0)
                Thread.Sleep(125);

            Threading.Invoke(AsyncBuildUI, DispatcherPriority.Input);
        }

        void AsyncBuildUI()
        {
            // A null profile means credentials were missing or the summary call failed or returned
            // null.
            if (_userProfile == null)
            {
                FallbackString = "Failed to grab achievement information!";
                FallbackVisibility = Visibility.Visible;
                StackPanelVisibility = Visibility.Collapsed;
                return;
            }

            // Clears the fallback text and swaps visibility, so the info panel replaces the
            // message.
            FallbackString = "";
            FallbackVisibility = Visibility.Collapsed;
            StackPanelVisibility = Visibility.Visible;

            // These properties have no backing fields and are computed from _userProfile and
            // RecentGames, so the view only rereads them when notified here.
            NotifyOfPropertyChange(() => ProfileHeader);
            NotifyOfPropertyChange(() => Motto);
            NotifyOfPropertyChange(() => MottoVisibility);
            NotifyOfPropertyChange(() => Joined);
            NotifyOfPropertyChange(() => JoinedVisibility);
            NotifyOfPropertyChange(() => RecentActivityVisibility);
            NotifyOfPropertyChange(() => RecentGames);
            NotifyOfPropertyChange(() => Leaderboard);
            NotifyOfPropertyChange(() => NoActivityVisibility);
        }

        /// <summary>
        /// Clears any mouse cursor override once the view is attached. On a ThemedWindow it also
        /// hides the minimize and maximize buttons.
        /// </summary>
        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            Mouse.OverrideCursor = null;

            if (View is ThemedWindow it)
            {
                it.MinMaxVisibility = Visibility.Hidden;
            }
        }
    }
}
