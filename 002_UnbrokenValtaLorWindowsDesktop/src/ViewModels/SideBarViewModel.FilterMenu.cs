/*
 * Builds and opens the side bar's filter context menu from the per-field value tables in
 * _FilterValues. ShowFilterMenu walks a fixed sequence of field sections. Each section adds a
 * submenu of values whose click handlers and checked tests come from small scope objects or from
 * the owning request, m_Request. Checked states are tested against the side bar's current filter
 * playlist. Between sections the side bar's filterMenuInstance is compared with the request's
 * menuInstance, and building stops once they differ. Custom fields follow the fixed sections, then
 * the clear and save actions, and only at the end is the menu positioned from the request and
 * opened.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Image = System.Drawing.Image;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class SideBarViewModel :
        ViewModelBase
    {
        private sealed partial class FilterMenu
        {
        /// <summary>
        /// Rebuilds the whole menu on each call and opens it only if every stage completes; an
        /// early return leaves the half-built menu in m_Menu without showing it.
        /// </summary>
        internal void ShowFilterMenu()
{
// A fresh ContextMenu replaces any previous one, so items from an earlier call never carry over.
m_Menu = new ContextMenu();

// Yes/No sections appear only when the field has more than one distinct value, since a single
// value would not narrow the list.
if (_FilterValues.TryGetValue(Fields.AnyAchievement.Key, out var achievementValues) && achievementValues.Count > 1)
{
var achievementsMenuItem = ContentViewModelBase.AddMenuItem(m_Menu, Strings.LabelAchievements);
// The checked flag is true only when a filter playlist exists and one of its filters matches; a
// null playlist makes the comparison with true fail, so the item shows unchecked.
ContentViewModelBase.AddMenuItem(achievementsMenuItem, Strings.ValueYes, null, null, true, m_Request.OnAchievementsYes, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsAchievementsYesFilter) == true, true);
ContentViewModelBase.AddMenuItem(achievementsMenuItem, Strings.ValueNo, null, null, true, m_Request.OnAchievementsNo, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsAchievementsNoFilter) == true, true);
}

// Repeated between sections: if the side bar's current menu instance no longer equals this
// request's, the rest is abandoned and this menu is never opened.
if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Complete.Key, out var completeValues) && completeValues.Count > 1)
{
var menuItem = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldComplete);
ContentViewModelBase.AddMenuItem(menuItem, Strings.ValueYes, null, null, true, m_Request.OnCompleteYes, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsCompleteYesFilter) == true, true);
ContentViewModelBase.AddMenuItem(menuItem, Strings.ValueNo, null, null, true, m_Request.OnCompleteNo, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsCompleteNoFilter) == true, true);
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.ControllerSupport.Key, out var controllerSupportValues) && controllerSupportValues.Count > 1)
{
var menuItem = ContentViewModelBase.AddMenuItem(m_Menu, Strings.LabelControllerSupport);
// Maps each group name to its sub-values; an empty set marks a plain value with no sub-values.
var groups = new Dictionary<string, HashSet<string>>();
// Ordering by separator position first is meant to process bare values before their " / "
// variants.
foreach (var key in controllerSupportValues.Keys.OrderBy(Lambdas.Instance.ControllerSeparatorIndex).ThenBy(Lambdas.Instance.ControllerSortKey))
{
if (!string.IsNullOrWhiteSpace(key))
{
int index;
// Keys without the three-character " / " separator become groups of their own with no sub-values.
if ((index = key.IndexOf(" / ")) == -1)
{
groups.TryAdd(key, new());
continue;
}
var groupKey = key.Substring(0, index).Trim();
// Skips the three separator characters; both halves are trimmed.
var value = key.Substring(index + 3).Trim();
groups.TryAdd(groupKey, new());
// When the bare group name is also a value of its own, it is added to its set as a marker. For
// example, keys "Gamepad" and "Gamepad / Xbox" give Gamepad → {Gamepad, Xbox}, and the marker is
// skipped later when items are listed.
if (controllerSupportValues.ContainsKey(groupKey))
groups[groupKey].Add(groupKey);
groups[groupKey].Add(value);
}
}
foreach (var group in groups.OrderBy(Lambdas.Instance.ControllerGroupSortKey))
{
var groupScope = new ControllerGroup { _Menu = this, _Group = group };
var menuScope = new ControllerGroupMenu { m_Group = groupScope };
// A group with no sub-values becomes a single checkable leaf that filters on the group itself.
if (group.Value.Count == 0)
{
ContentViewModelBase.AddMenuItem(menuItem, group.Key, null, null, true, groupScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(groupScope.IsChecked) == true, true);
continue;
}
// Parent items get no click action; clicks on them are caught through PreviewMouseLeftButtonUp
// instead, and they show checked when the group or any of its items is filtered.
menuScope.menuItem = ContentViewModelBase.AddMenuItem(menuItem, group.Key, null, null, true, null, m_Request._SideBar.filterPlaylist?.Filters.Any(groupScope.IsGroupOrItemChecked) == true, true);
menuScope.menuItem.PreviewMouseLeftButtonUp += menuScope.OnMouseLeftButtonUp;
foreach (var itemValue in group.Value.OrderBy(Lambdas.Instance.ControllerItemSortKey))
{
var itemScope = new ControllerItem { _GroupMenu = menuScope, _Controller = itemValue };
// Drops the marker entry so the bare group name is not repeated as its own child.
if (itemValue == group.Key) continue;
ContentViewModelBase.AddMenuItem(menuScope.menuItem, itemValue, null, null, true, itemScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(itemScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Favorite.Key, out var favoriteValues) && favoriteValues.Count > 1)
{
var favoriteMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldFavorite);
ContentViewModelBase.AddMenuItem(favoriteMenu, Strings.ValueYes, null, null, true, m_Request.OnFavoriteYes, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsFavoriteYesFilter) == true, true);
ContentViewModelBase.AddMenuItem(favoriteMenu, Strings.ValueNo, null, null, true, m_Request.OnFavoriteNo, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsFavoriteNoFilter) == true, true);
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.GameSaves.Key, out var gameSavesValues))
{
// The section is shown only if at least one value passes the HasComparisonType test.
if (gameSavesValues.Any(Lambdas.Instance.HasComparisonType))
{
var gameSavesMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldGameSaves);
foreach (var gameSave in gameSavesValues.OrderBy(Lambdas.Instance.GameSaveSortKey))
{
// The value is cast with as, so values that are not FieldComparisonType give a null kind, and the
// line below skips them.
var saveScope = new GameSavesItem { _Menu = this, m_SaveKind = gameSave.Value as FieldComparisonType };
if (saveScope.m_SaveKind?.Key != null)
ContentViewModelBase.AddMenuItem(gameSavesMenu, saveScope.m_SaveKind?.Label, null, null, true, saveScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(saveScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Genre.Key, out var genreValues))
{
// The section is skipped only when genre is the selected filter and its single value is the one
// already selected, since it would offer nothing new.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.Genre || genreValues.Count != 1 || genreValues.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var genreMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldGenre);
var groups = new Dictionary<string, HashSet<string>>();
foreach (var key in genreValues.Keys.OrderBy(Lambdas.Instance.GenreSeparatorIndex).ThenBy(Lambdas.Instance.GenreSortKey))
{
// Blank keys and the currently selected genre are left out of the grouping.
if (!string.IsNullOrWhiteSpace(key) && (m_Request._SideBar.SelectedFilterType != FilterTypes.Genre || m_Request._SideBar.SelectedFilterValue != key))
{
int index;
// Genres split on a single '/' character, unlike controller support, so the value starts one
// character after the separator.
if ((index = key.IndexOf('/')) == -1)
{
groups.TryAdd(key, new());
continue;
}
var groupKey = key.Substring(0, index).Trim();
var value = key.Substring(index + 1).Trim();
groups.TryAdd(groupKey, new());
// Same marker rule as controller support: a bare genre that also has sub-genres is recorded inside
// its own group.
if (genreValues.ContainsKey(groupKey))
groups[groupKey].Add(groupKey);
groups[groupKey].Add(value);
}
}
foreach (var group in groups.OrderBy(Lambdas.Instance.GenreGroupSortKey))
{
var groupScope = new GenreGroup { _Menu = this, _Group = group };
var menuScope = new GenreGroupMenu { _Group = groupScope };
if (group.Value.Count == 0)
{
ContentViewModelBase.AddMenuItem(genreMenu, group.Key, null, null, true, groupScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(groupScope.IsChecked) == true, true);
continue;
}
menuScope.menuItem = ContentViewModelBase.AddMenuItem(genreMenu, group.Key, null, null, true, null, m_Request._SideBar.filterPlaylist?.Filters.Any(groupScope.IsGroupOrItemChecked) == true, true);
menuScope.menuItem.PreviewMouseLeftButtonUp += menuScope.OnMouseLeftButtonUp;
// The marker means games exist with the bare genre, so a "no sub-genre" choice is offered above
// the sub-genres, separated from them.
if (group.Value.Contains(group.Key))
{
ContentViewModelBase.AddMenuItem(menuScope.menuItem, Strings.ValueParensNoSubGenre, null, null, true, menuScope.OnNoSubGenreClick, m_Request._SideBar.filterPlaylist?.Filters.Any(groupScope.IsNoSubGenreChecked) == true, true);
menuScope.menuItem.Items.Add(new Separator());
}
foreach (var itemValue in group.Value.OrderBy(Lambdas.Instance.SubGenreSortKey))
{
var itemScope = new SubGenreItem { _GroupMenu = menuScope, m_SubGenre = itemValue };
// Skips the marker; the no-sub-genre item above already covers it.
if (itemValue == group.Key) continue;
ContentViewModelBase.AddMenuItem(menuScope.menuItem, itemValue, null, null, true, itemScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(itemScope.IsChecked) == true, true);
}
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

// Same Yes/No pattern: shown only with more than one distinct value.
if (_FilterValues.TryGetValue(Fields.Installed.Key, out var installedValues) && installedValues.Count > 1)
{
var installedMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldInstalled);
ContentViewModelBase.AddMenuItem(installedMenu, Strings.ValueYes, null, null, true, m_Request.OnInstalledYes, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsInstalledYesFilter) == true, true);
ContentViewModelBase.AddMenuItem(installedMenu, Strings.ValueNo, null, null, true, m_Request.OnInstalledNo, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsInstalledNoFilter) == true, true);
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.HighScoreSupport.Key, out var highScoreValues) && highScoreValues.Count > 1)
{
var highScoreMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldMameHighScoreSupported);
ContentViewModelBase.AddMenuItem(highScoreMenu, Strings.ValueYes, null, null, true, m_Request.OnHighScoreYes, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsHighScoreYesFilter) == true, true);
ContentViewModelBase.AddMenuItem(highScoreMenu, Strings.ValueNo, null, null, true, m_Request.OnHighScoreNo, m_Request._SideBar.filterPlaylist?.Filters.Any(Lambdas.Instance.IsHighScoreNoFilter) == true, true);
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.MaxPlayers.Key, out var maxPlayers))
{
// The same selected-filter skip is used by the single-level sections that follow: the section
// vanishes when its only value is the selected one.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.MaxPlayers || maxPlayers.Count != 1 || maxPlayers.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var maxPlayersMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldMaxPlayers);
foreach (var maxPlayer in maxPlayers.Keys.OrderBy(Lambdas.Instance.MaxPlayersSortKey))
{
var valueScope = new MaxPlayersItem { _Menu = this, maxPlayers = maxPlayer };
// The scope object is built before the checks, so a skipped value just leaves it unused.
if (string.IsNullOrWhiteSpace(maxPlayer)) continue;
// The value already selected in the side bar is not offered again.
if (m_Request._SideBar.SelectedFilterType == FilterTypes.MaxPlayers && m_Request._SideBar.SelectedFilterValue == maxPlayer) continue;
ContentViewModelBase.AddMenuItem(maxPlayersMenu, maxPlayer, null, null, true, valueScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Platform.Key, out var platformValues))
{
// Same selected-value rules as max players.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.Platform || platformValues.Count != 1 || platformValues.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var platformMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldPlatform);
foreach (var platform in platformValues.Keys.OrderBy(Lambdas.Instance.PlatformSortKey))
{
var valueScope = new PlatformItem { menu = this, _Platform = platform };
if (string.IsNullOrWhiteSpace(platform)) continue;
if (m_Request._SideBar.SelectedFilterType == FilterTypes.Platform && m_Request._SideBar.SelectedFilterValue == platform) continue;
ContentViewModelBase.AddMenuItem(platformMenu, platform, null, null, true, valueScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.PlayMode.Key, out var playModeValues))
{
// Same selected-value rules as max players.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.PlayMode || playModeValues.Count != 1 || playModeValues.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var playModeMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldPlayMode);
foreach (var playMode in playModeValues.Keys.OrderBy(Lambdas.Instance.PlayModeSortKey))
{
var valueScope = new PlayModeItem { menu = this, m_PlayMode = playMode };
if (string.IsNullOrWhiteSpace(playMode)) continue;
if (m_Request._SideBar.SelectedFilterType == FilterTypes.PlayMode && m_Request._SideBar.SelectedFilterValue == playMode) continue;
ContentViewModelBase.AddMenuItem(playModeMenu, playMode, null, null, true, valueScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Rating.Key, out var ratingValues))
{
// Same selected-value rules as max players.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.Rating || ratingValues.Count != 1 || ratingValues.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var ratingMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldRating);
foreach (var rating in ratingValues.Keys.OrderBy(Lambdas.Instance.RatingSortKey))
{
var valueScope = new RatingItem { menu = this, _Rating = rating };
if (string.IsNullOrWhiteSpace(rating)) continue;
if (m_Request._SideBar.SelectedFilterType == FilterTypes.Rating && m_Request._SideBar.SelectedFilterValue == rating) continue;
ContentViewModelBase.AddMenuItem(ratingMenu, rating, null, null, true, valueScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Region.Key, out var regionValues))
{
// Same selected-value rules as max players.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.Region || regionValues.Count != 1 || regionValues.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var regionMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldRegion);
foreach (var region in regionValues.Keys.OrderBy(Lambdas.Instance.RegionSortKey))
{
var valueScope = new RegionItem { menu = this, _Region = region };
if (string.IsNullOrWhiteSpace(region)) continue;
if (m_Request._SideBar.SelectedFilterType == FilterTypes.Region && m_Request._SideBar.SelectedFilterValue == region) continue;
ContentViewModelBase.AddMenuItem(regionMenu, region, null, null, true, valueScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Series.Key, out var seriesValues))
{
// Same selected-value rules as max players.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.Series || seriesValues.Count != 1 || seriesValues.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var seriesMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldSeries);
foreach (var series in seriesValues.Keys.OrderBy(Lambdas.Instance.SeriesSortKey))
{
var valueScope = new SeriesItem { menu = this, series = series };
if (string.IsNullOrWhiteSpace(series)) continue;
if (m_Request._SideBar.SelectedFilterType == FilterTypes.Series && m_Request._SideBar.SelectedFilterValue == series) continue;
ContentViewModelBase.AddMenuItem(seriesMenu, series, null, null, true, valueScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

if (_FilterValues.TryGetValue(Fields.Status.Key, out var statusValues))
{
// Same selected-value rules as max players.
if (m_Request._SideBar.SelectedFilterType != FilterTypes.Status || statusValues.Count != 1 || statusValues.Keys.First() != m_Request._SideBar.SelectedFilterValue)
{
var statusMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldStatus);
foreach (var status in statusValues.Keys.OrderBy(Lambdas.Instance.StatusSortKey))
{
var valueScope = new StatusItem { menu = this, _Status = status };
if (string.IsNullOrWhiteSpace(status)) continue;
if (m_Request._SideBar.SelectedFilterType == FilterTypes.Status && m_Request._SideBar.SelectedFilterValue == status) continue;
ContentViewModelBase.AddMenuItem(statusMenu, status, null, null, true, valueScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true, true);
}
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

// Storefront has no count or selected-value checks; each entry's label comes from its value cast
// as FieldComparisonType.
if (_FilterValues.TryGetValue(Fields.Storefront.Key, out var storefrontValues))
{
var storefrontMenu = ContentViewModelBase.AddMenuItem(m_Menu, Strings.FieldStorefront);
foreach (var storefront in storefrontValues.OrderBy(Lambdas.Instance.StorefrontSortKey))
{
var storefrontScope = new StorefrontItem { _Menu = this, _Store = storefront.Value as FieldComparisonType };
ContentViewModelBase.AddMenuItem(storefrontMenu, storefrontScope._Store?.Label, null, null, true, storefrontScope.OnClick, m_Request._SideBar.filterPlaylist?.Filters.Any(storefrontScope.IsChecked) == true, true);
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

// Tracks whether any custom item has been placed, so the separator above the custom fields is
// added once.
var anyCustomAdded = false;
// Custom fields come after all built-in sections, in CustomFieldSortKey order.
foreach (var e in _FilterValues.Where(Lambdas.Instance.IsCustomField).OrderBy(Lambdas.Instance.CustomFieldSortKey))
{
var fieldScope = new CustomFieldMenu { _Menu = this };
var (fieldKey, dataDictionary) = e;
fieldScope.m_FieldKey = fieldKey;
// Checked per field as well, since a menu can contain many custom fields.
if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;
// The first seven characters of the key are dropped; the rest is both the menu caption and the
// name compared with SelectedFilterType.
var groupMenuItemKey = fieldKey.Substring(7, fieldKey.Length - 7);
var isCorrectFilter = m_Request._SideBar.SelectedFilterType == groupMenuItemKey;
// For the selected custom field, skip it when every value is the selected one; for other fields,
// skip only when they have no values.
if (isCorrectFilter && dataDictionary.Count(m_Request.IsNotSelectedValue) == 0) continue;
if (!isCorrectFilter && dataDictionary.Count == 0) continue;
// The parent item is created lazily, so a field whose values are all blank or selected leaves no
// empty header.
MenuItem? parentControl = null;

foreach (var menuItemValue in dataDictionary.Keys.OrderBy(Lambdas.Instance.CustomValueSortKey))
{
var valueScope = new CustomValueItem { customField = fieldScope, m_Value = menuItemValue };
if (string.IsNullOrWhiteSpace(menuItemValue)) continue;
if (isCorrectFilter && m_Request._SideBar.SelectedFilterValue == menuItemValue) continue;
// Adds the separator before the very first custom value only.
if (!anyCustomAdded)
{
m_Menu.Items.Add(new Separator());
anyCustomAdded = true;
}
if (parentControl is null)
parentControl = ContentViewModelBase.AddMenuItem(m_Menu,
groupMenuItemKey.Trim());
ContentViewModelBase.AddMenuItem(parentControl,
menuItemValue.Trim(),
null, null, true,
valueScope.OnClick,
m_Request._SideBar.filterPlaylist?.Filters.Any(valueScope.IsChecked) == true,
true);
}
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

// Clear and save actions exist only while a filter playlist is active, so their enabled argument
// here is always true.
if (m_Request._SideBar.filterPlaylist is not null)
{
m_Menu.Items.Add(new Separator());
ContentViewModelBase.AddMenuItem(m_Menu, Strings.LabelClearFiltersOptionalPlural, (Image)null, null, m_Request._SideBar.filterPlaylist is not null, m_Request.OnClearFilters);
ContentViewModelBase.AddMenuItem(m_Menu, Strings.LabelSaveFiltersToPlaylist, (Image)null, null, m_Request._SideBar.filterPlaylist is not null, m_Request.OnSaveFiltersToPlaylist);
}

if (m_Request._SideBar.filterMenuInstance != m_Request.menuInstance) return;

// An empty _FilterValues still produces a menu holding one disabled notice.
if (_FilterValues.Count == 0)
ContentViewModelBase.AddMenuItem(m_Menu, Strings.LabelNoFiltersAvailable, (Image)null, null, false, null);

// Placement, rectangle and target are copied from the request before the menu is opened.
m_Menu.Placement = m_Request._Placement;
m_Menu.PlacementRectangle = m_Request.m_PlacementRectangle;
m_Menu.PlacementTarget = m_Request.m_PlacementTarget;
// Setting IsOpen is what shows the menu; it is reached only when no instance check above returned
// early.
m_Menu.IsOpen = true;
}
        }
    }
}
