/*
 * Gives the side bar a set of small helpers. GetSelectedFilterFieldKey turns the selected filter
 * type into a field key. Most of the other members are one-expression predicates or key selectors
 * over Game, PlaylistFilter, strings or dictionary pairs, and they can be passed as delegates.
 * They test completion, install state, how recently a game was added or changed, star-rating bands
 * and missing media. A few UI helpers raise property notifications, handle the tree's context-menu
 * key, and turn hit testing on or off on the main content view: BeginRepopulate and
 * DisableContentHitTest switch it off, and EnableContentHitTest switches it back on.
 */
using Caliburn.Micro;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public partial class SideBarViewModel : ViewModelBase
	{
		/// <summary>
		/// Checks SelectedFilterType against each filter type in turn and returns the key of the
		/// matching Fields entry. MameHighScoreSupport maps to Fields.HighScoreSupport.
		/// </summary>
		private string GetSelectedFilterFieldKey()
		{
			if (SelectedFilterType == FilterTypes.Complete)
				return Fields.Complete.Key;
			if (SelectedFilterType == FilterTypes.DateAdded)
				return Fields.DateAdded.Key;
			if (SelectedFilterType == FilterTypes.DateModified)
				return Fields.DateModified.Key;
			if (SelectedFilterType == FilterTypes.Developer)
				return Fields.Developer.Key;
			if (SelectedFilterType == FilterTypes.Favorite)
				return Fields.Favorite.Key;
			if (SelectedFilterType == FilterTypes.Genre)
				return Fields.Genre.Key;
			if (SelectedFilterType == FilterTypes.Installed)
				return Fields.Installed.Key;
			if (SelectedFilterType == FilterTypes.ValtaLorId)
				return Fields.ValtaLorId.Key;
			if (SelectedFilterType == FilterTypes.MameHighScoreSupport)
				return Fields.HighScoreSupport.Key;
			if (SelectedFilterType == FilterTypes.MaxPlayers)
				return Fields.MaxPlayers.Key;
			if (SelectedFilterType == FilterTypes.Platform)
				return Fields.Platform.Key;
			if (SelectedFilterType == FilterTypes.PlayMode)
				return Fields.PlayMode.Key;
			if (SelectedFilterType == FilterTypes.Portable)
				return Fields.Portable.Key;
			if (SelectedFilterType == FilterTypes.Publisher)
				return Fields.Publisher.Key;
			if (SelectedFilterType == FilterTypes.Rating)
				return Fields.Rating.Key;
			if (SelectedFilterType == FilterTypes.Region)
				return Fields.Region.Key;
			if (SelectedFilterType == FilterTypes.ReleaseDate)
				return Fields.ReleaseDate.Key;
			if (SelectedFilterType == FilterTypes.ReleaseType)
				return Fields.ReleaseType.Key;
			if (SelectedFilterType == FilterTypes.Series)
				return Fields.Series.Key;
			if (SelectedFilterType == FilterTypes.Source)
				return Fields.Source.Key;
			if (SelectedFilterType == FilterTypes.StarRating)
				return Fields.StarRating.Key;
			if (SelectedFilterType == FilterTypes.Status)
				return Fields.Status.Key;
			if (SelectedFilterType == FilterTypes.Version)
				return Fields.Version.Key;

			// Any filter type not listed above gets null, so callers must handle a missing key.
			return null;
		}

		/// <summary>
		/// Drops the cached filter data by clearing the reference, so any code that reads
		/// filterCache next sees null.
		/// </summary>
		public void ClearFilterCache()
		{
			filterCache = null;
		}

		/// <summary>
		/// Tells bindings to re-read IconVisibility without setting a new value.
		/// </summary>
		public void RefreshIconVisibility()
		{
			NotifyOfPropertyChange(() => IconVisibility);
		}

		/// <summary>
		/// Runs PopulateGames with every flag false and both reference arguments null.
		/// </summary>
		private void PopulateFromSearch()
		{
			PopulateGames(false, false, null, null, false);
		}

		/// <summary>
		/// Renews the main view model's population instance, refreshes ListTypeItems, then stops
		/// the content view from taking mouse input. With no main view model, only the
		/// ListTypeItems notification happens.
		/// </summary>
		private void BeginRepopulate()
		{
			App.MainViewModel?.RenewPopulationInstance();
			NotifyOfPropertyChange(() => ListTypeItems);
			if (App.MainViewModel?.ContentView is UIElement contentView)
				contentView.IsHitTestVisible = false;
		}

		/// <summary>
		/// Opens the advanced-search help page through Root.OpenWebLink.
		/// </summary>
		private void OpenAdvancedSearchDocs()
		{
			Root.OpenWebLink("https://go.gamedocs.example/DocsAdvancedSearch");
		}

		/// <summary>
		/// Reads App.MainViewModel without a null check, so it must be set here. A content view
		/// that is not a UIElement is left unchanged.
		/// </summary>
		private void DisableContentHitTest()
		{
			if (App.MainViewModel.ContentView is UIElement contentView)
				contentView.IsHitTestVisible = false;
		}

		/// <summary>
		/// Gives null when the item has no game. The item itself must not be null.
		/// </summary>
		private string GetGameId(ItemViewModelBase i)
		{
			return i.Game?.Id;
		}

		/// <summary>
		/// Turns hit testing back on, undoing BeginRepopulate or DisableContentHitTest.
		/// </summary>
		private void EnableContentHitTest()
		{
			if (App.MainViewModel?.ContentView is UIElement contentView)
				contentView.IsHitTestVisible = true;
		}

		/// <summary>
		/// A lifted comparison with null gives false, so a null node or a null Nodes list both
		/// count as having no children.
		/// </summary>
		private bool HasChildNodes(NodeList.Node n)
		{
			return n?.Nodes?.Count > 0;
		}

		/// <summary>
		/// Uses ordinal string equality between the playlist name and the selected node's
		/// BackendValue. selectedNode must not be null.
		/// </summary>
		private bool IsSelectedPlaylist(Playlist item)
		{
			return item.Name == selectedNode.BackendValue;
		}

		/// <summary>
		/// The Apps key opens the side bar menu centred on the source element, or on treeView when
		/// the source is not a UIElement. Setting Handled stops the key from routing any further.
		/// </summary>
		private void OnTreeKeyDown(object item, KeyEventArgs pred)
		{
			if (pred.Key == Key.Apps)
			{
				OpenSideBarMenu(System.Windows.Controls.Primitives.PlacementMode.Center, pred.OriginalSource as UIElement ?? treeView);
				pred.Handled = true;
			}
		}

		private bool IsNotNull(Game g)
		{
			return g != null;
		}

		/// <summary>
		/// Gives the same result as GetSortTitle and GetSortTitleOrTitle.
		/// </summary>
		private string GetGameSortTitle(Game game)
		{
			return game.SortTitleOrTitle;
		}
		private bool IsCompleted(Game game)
		{
			return game.Completed;
		}

		private bool IsNotCompleted(Game game)
		{
			return !game.Completed;
		}

		private bool HasHighScoreSupport(Game game)
		{
			return game.HasMameHighScoreSupport;
		}

		private bool LacksHighScoreSupport(Game game)
		{
			return !game.HasMameHighScoreSupport;
		}

		private bool LacksMaxPlayers(Game game)
		{
			return !game.MaxPlayers.HasValue;
		}

		private bool HasMaxPlayers(Game game)
		{
			return game.MaxPlayers.HasValue;
		}

		/// <summary>
		/// Installed is a nullable bool, and these three predicates split games into true, false
		/// and unknown. Each game passes exactly one of them.
		/// </summary>
		private bool IsInstalled(Game game)
		{
			return game.Installed == true;
		}

		private bool IsNotInstalled(Game game)
		{
			return game.Installed == false;
		}

		private bool IsInstalledUnknown(Game game)
		{
			return game.Installed == null;
		}

		private bool IsFavorite(Game game)
		{
			return game.Favorite;
		}

		private bool IsNotFavorite(Game game)
		{
			return !game.Favorite;
		}

		private bool IsPortable(Game game)
		{
			return game.Portable;
		}

		private bool IsNotPortable(Game game)
		{
			return !game.Portable;
		}

		/// <summary>
		/// Compares only the date parts, so a game added at 00:01 today passes at any time today.
		/// </summary>
		private bool AddedToday(Game game)
		{
			return game.DateAdded.Date == DateTime.Today;
		}

		/// <summary>
		/// Compares full timestamps against now minus seven days. At 15:00 on the 10th, the window
		/// starts at 15:00 on the 3rd.
		/// </summary>
		private bool AddedPastWeek(Game game)
		{
			return game.DateAdded >= DateTime.Now.AddDays(-7);
		}

		private bool AddedPastMonth(Game game)
		{
			// Uses a fixed thirty days rather than a calendar month.
			return game.DateAdded >= DateTime.Now.AddDays(-30);
		}

		private bool AddedPastYear(Game game)
		{
			return game.DateAdded >= DateTime.Now.AddYears(-1);
		}

		/// <summary>
		/// The Modified predicates use the same windows as the Added ones, applied to DateModified.
		/// </summary>
		private bool ModifiedToday(Game game)
		{
			return game.DateModified.Date == DateTime.Today;
		}

		private bool ModifiedPastWeek(Game game)
		{
			return game.DateModified >= DateTime.Now.AddDays(-7);
		}

		private bool ModifiedPastMonth(Game game)
		{
			return game.DateModified >= DateTime.Now.AddDays(-30);
		}

		private bool ModifiedPastYear(Game game)
		{
			return game.DateModified >= DateTime.Now.AddYears(-1);
		}

		/// <summary>
		/// Treats any rating of 0.01 or below as unrated.
		/// </summary>
		private bool IsNotRated(Game game)
		{
			return game.CommunityOrLocalStarRating <= 0.01f;
		}

		/// <summary>
		/// Each exact-star band is an open interval 0.25 either side of a whole number. So 2.2
		/// counts as 2 stars, 2.5 matches no band, and 0.5 is neither unrated nor 1 star.
		/// </summary>
		private bool IsRated1Star(Game game)
		{
			return game.CommunityOrLocalStarRating > 0.75f && game.CommunityOrLocalStarRating < 1.25f;
		}

		private bool IsRated2Stars(Game game)
		{
			return game.CommunityOrLocalStarRating > 1.75f && game.CommunityOrLocalStarRating < 2.25f;
		}

		private bool IsRated3Stars(Game game)
		{
			return game.CommunityOrLocalStarRating > 2.75f && game.CommunityOrLocalStarRating < 3.25f;
		}

		private bool IsRated4Stars(Game game)
		{
			return game.CommunityOrLocalStarRating > 3.75f && game.CommunityOrLocalStarRating < 4.25f;
		}

		private bool IsRated5Stars(Game game)
		{
			return game.CommunityOrLocalStarRating > 4.75f && game.CommunityOrLocalStarRating < 5.25f;
		}

		/// <summary>
		/// The Plus variants keep the same lower bound as the exact bands but have no upper bound,
		/// so 4.9 passes IsRated4StarsPlus.
		/// </summary>
		private bool IsRated1StarPlus(Game game)
		{
			return game.CommunityOrLocalStarRating > 0.75f;
		}

		private bool IsRated2StarsPlus(Game game)
		{
			return game.CommunityOrLocalStarRating > 1.75f;
		}

		private bool IsRated3StarsPlus(Game game)
		{
			return game.CommunityOrLocalStarRating > 2.75f;
		}

		private bool IsRated4StarsPlus(Game game)
		{
			return game.CommunityOrLocalStarRating > 3.75f;
		}

		private string GetSortTitle(Game game)
		{
			return game.SortTitleOrTitle;
		}

		/// <summary>
		/// Each Missing predicate reads the game's own flag directly.
		/// </summary>
		private bool IsMissingBackgroundImage(Game game)
		{
			return game.MissingBackgroundImage;
		}

		private bool IsMissingBoxFrontImage(Game game)
		{
			return game.MissingBoxFrontImage;
		}

		private bool IsMissingBox3dImage(Game game)
		{
			return game.MissingBox3dImage;
		}

		private bool IsMissingCartImage(Game game)
		{
			return game.MissingCartImage;
		}

		private bool IsMissingCart3dImage(Game game)
		{
			return game.MissingCart3dImage;
		}

		private bool IsMissingClearLogoImage(Game game)
		{
			return game.MissingClearLogoImage;
		}

		private bool IsMissingScreenshotImage(Game game)
		{
			return game.MissingScreenshotImage;
		}

		private bool IsMissingManual(Game game)
		{
			return game.MissingManual;
		}

		private bool IsMissingVideo(Game game)
		{
			return game.MissingVideo;
		}

		private bool IsMissingMarqueeImage(Game game)
		{
			return game.MissingMarqueeImage;
		}

		private bool IsMissingMusic(Game game)
		{
			return game.MissingMusic;
		}

		/// <summary>
		/// The Not and Has predicates invert a flag, so a game passes exactly one of each pair,
		/// such as HasVideo and IsMissingVideo.
		/// </summary>
		private bool IsNotHidden(Game g)
		{
			return !g.Hide;
		}

		private bool IsNotBroken(Game g)
		{
			return !g.Broken;
		}

		private bool HasVideo(Game g)
		{
			return !g.MissingVideo;
		}

		private bool HasBoxFrontImage(Game g)
		{
			return !g.MissingBoxFrontImage;
		}

		private bool HasClearLogoImage(Game g)
		{
			return !g.MissingClearLogoImage;
		}

		private bool HasScreenshotImage(Game g)
		{
			return !g.MissingScreenshotImage;
		}

		private bool HasBackgroundImage(Game g)
		{
			return !g.MissingBackgroundImage;
		}

		private string GetSortTitleOrTitle(Game game)
		{
			return game.SortTitleOrTitle;
		}

		/// <summary>
		/// These filter matchers check both FieldKey and ComparisonTypeKey. A filter on the right
		/// field with a different comparison matches neither its Yes nor its No test.
		/// </summary>
		private bool IsAchievementsYesFilter(PlaylistFilter filter)
		{
			return filter.FieldKey == Fields.AnyAchievement.Key && filter.ComparisonTypeKey == FieldComparisonTypes.AchievementsSupported.Key;
		}
		
		private bool IsAchievementsNoFilter(PlaylistFilter filter)
		{
			return filter.FieldKey == Fields.AnyAchievement.Key && filter.ComparisonTypeKey == FieldComparisonTypes.AchievementsNotSupported.Key;
		}
		
		private bool IsCompleteYesFilter(PlaylistFilter filter)
		{
			return filter.FieldKey == Fields.Complete.Key && filter.ComparisonTypeKey == FieldComparisonTypes.IsTrue.Key;
		}
		
		private bool IsCompleteNoFilter(PlaylistFilter filter)
		{
			return filter.FieldKey == Fields.Complete.Key && filter.ComparisonTypeKey == FieldComparisonTypes.IsFalse.Key;
		}

		/// <summary>
		/// Looks for a slash with a space on each side and returns -1 when there is none. Genres
		/// split on a bare slash instead.
		/// </summary>
		private int ControllerSeparatorIndex(string s)
		{
			return s.IndexOf(" / ");
		}

		/// <summary>
		/// Identity selectors, so controller names sort by the whole string.
		/// </summary>
		private string ControllerSortKey(string s)
		{
			return s;
		}
		
		private string ControllerGroupSortKey(KeyValuePair<string, HashSet<string>> g)
		{
			return g.Key;
		}
		
		private string ControllerItemSortKey(string s)
		{
			return s;
		}
		
		private bool IsFavoriteYesFilter(PlaylistFilter filter)
		{
			return filter.FieldKey == Fields.Favorite.Key && filter.ComparisonTypeKey == FieldComparisonTypes.IsTrue.Key;
		}

		private bool IsFavoriteNoFilter(PlaylistFilter filter)
		{
			return filter.FieldKey == Fields.Favorite.Key && filter.ComparisonTypeKey == FieldComparisonTypes.IsFalse.Key;
		}
		
		/// <summary>
		/// True only when the value is a FieldComparisonType with a non-null Key. Null values and
		/// other types give false.
		/// </summary>
		private bool HasComparisonType(KeyValuePair<string, object> p)
		{
			return (p.Value as FieldComparisonType)?.Key != null;
		}

		/// <summary>
		/// Orders the pairs by their string key alone.
		/// </summary>
		private string GameSaveSortKey(KeyValuePair<string, object> s)
		{
			return s.Key;
		}
		
		/// <summary>
		/// Returns the first slash, so "Action/Shooter/Rail" splits into "Action" and
		/// "Shooter/Rail".
		/// </summary>
		private int GenreSeparatorIndex(string s)
		{
			return s.IndexOf('/');
		}
		
		private string GenreSortKey(string s)
		{
			return s;
		}
		
		private string GenreGroupSortKey(KeyValuePair<string, HashSet<string>> g)
		{
			return g.Key;
		}

		private string SubGenreSortKey(string s)
		{
			return s;
		}

		/// <summary>
		/// Matches an Installed filter compared with IsTrue, in the same way as the Favorite and
		/// Complete matchers above.
		/// </summary>
		private bool IsInstalledYesFilter(PlaylistFilter filter)
		{
			return filter.FieldKey == Fields.Installed.Key && filter.ComparisonTypeKey == FieldComparisonTypes.IsTrue.Key;
		}
	}
}
