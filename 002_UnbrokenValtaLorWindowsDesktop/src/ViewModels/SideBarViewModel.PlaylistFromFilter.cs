/*
 * Builds a new playlist from what the sidebar shows now, combining the selected filter type and
 * value with the active filter playlist's rules. The result is either an auto-populating playlist
 * described by filter rules or a static playlist that holds a fixed list of games. The one method
 * reads shared view-model state (filterPlaylist, SelectedFilterType, SelectedFilterValue,
 * selectedNode) and data from Root.DataManager. It then hands the finished playlist to
 * ApplyPlaylistFilter or IncludeSelectedInPlaylist through Threading.PriorityQueue. The static
 * path asks the user first and stops if they decline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Plugins.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public partial class SideBarViewModel : ViewModelBase
    {
        /// <summary>
        /// Chooses between two outputs. The auto-populate path runs when the filter name is
        /// non-blank or createFilter has been cleared, and the filter playlist holds no search-term
        /// filter. That path turns the sidebar selection into at most one rule and then appends
        /// copies of the filter playlist's rules. Otherwise a yes/no prompt comes first, and the
        /// static playlist is filled with the games GetFilteredGames returns for the same
        /// selection.
        /// </summary>
        private void CreatePlaylistFromFilter()
        {
            // With no filter playlist nothing happens at all: no prompt, no playlist and nothing
            // queued.
            if (filterPlaylist != null)
            {
                // Only tested for blankness below; a blank name sends the method to the static
                // path unless createFilter has been cleared.
                var filterName = GetFilterName();
                Playlist playlistToUse = null;
                // Starts true and only the "Playlist" branch can clear it; a false value is what
                // lets the auto-populate path run even when filterName is blank.
                var createFilter = true;
                // Only this sidebar type can carry rules over from another playlist or clear
                // createFilter; the type is compared against a literal string.
                if (SelectedFilterType == "Playlist")
                {
                    // Matches by name only, so the first playlist whose Name equals the selected
                    // value is the one used.
                    var currentPl = Root.DataManager.Playlists.Values.FirstOrDefault(x => x.Name == SelectedFilterValue); // Get the current playlist from the list so we have up-to-date filter info
                    if (currentPl == null)
                    {
                        createFilter = false;    // Do not include selected filter if we could not find the currently selected filter
                    }
                    else if (currentPl.AutoPopulate)
                    {
                        // The assignment and the test run together. When the selected playlist has
                        // any filter flagged IsPlaylistFilter, createFilter becomes true, nothing
                        // is copied and the method goes on as for a non-auto playlist. When none
                        // is flagged, createFilter becomes false and that playlist's own rules are
                        // carried over. A selected playlist that is not auto-populating leaves
                        // createFilter true.
                        if (!(createFilter = currentPl.Filters.Any(x => x.IsPlaylistFilter)))
                        {
                            // Because this playlist now exists, the null check further down leaves
                            // these copied rules in place, and the sidebar rule and
                            // filter-playlist rules are appended after them.
                            playlistToUse = new Playlist {AutoPopulate = true};
                            foreach (var plFltr in currentPl.Filters)
                            {
                                // Adds the selected playlist's existing filter objects directly,
                                // unlike the later loop, which creates fresh filters through
                                // AddNewPlaylistFilter and copies three fields into them.
                                playlistToUse.Filters.Add(plFltr);
                            }
                        }
                    }
                }

                // Example: sidebar type "Playlist" naming an auto-populating playlist with no
                // playlist filters gives createFilter false. This path is then taken even when
                // filterName is blank, as long as the filter playlist holds no search term.
                if ((!string.IsNullOrWhiteSpace(filterName) || !createFilter) && !filterPlaylist.Filters.Any(x => x.IsSearchTermFilter))  // Do not allow auto-populate playlists with a searchterm filter
                {
                    // Null here when no rules were carried over from a selected playlist.
                    if (playlistToUse == null)
                    {
                        playlistToUse = new Playlist {AutoPopulate = true};
                    }

                    // The sidebar's "all" entry adds no rule, so only the carried-over rules and
                    // the filter playlist's rules define the result.
                    if (SelectedFilterValue != Root.DataManager.Settings.SidebarAllText)
                    {
                        // Shared by the text-valued branches below: EqualTo for an ordinary value,
                        // IsEmpty for the sidebar's "none" entry and IsNotEmpty for its "exists"
                        // entry. The boolean, date and star branches ignore it and choose their
                        // own comparison.
                        var filterComparison = FieldComparisonTypes.EqualTo.Key;
                        if (SelectedFilterValue == Root.DataManager.Settings.SidebarNoneText)
                        {
                            filterComparison = FieldComparisonTypes.IsEmpty.Key;
                        }
                        else if (SelectedFilterValue == Root.DataManager.Settings.SidebarExistsText)
                        {
                            filterComparison = FieldComparisonTypes.IsNotEmpty.Key;
                        }

                        // Each branch adds at most one rule for its field, and a type that matches
                        // none of the branches adds no rule here.
                        if (SelectedFilterType == FilterTypes.Complete)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Complete.Key;
                            // Yes maps to IsTrue and every other value, including the none/exists
                            // entries, maps to IsFalse. The value gets the LabelUnused placeholder
                            // because these comparisons take no operand.
                            newFilter.ComparisonTypeKey = SelectedFilterValue == Strings.ValueYes ? FieldComparisonTypes.IsTrue.Key : FieldComparisonTypes.IsFalse.Key;
                            newFilter.Value = Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Developer)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Developer.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            // Only an EqualTo comparison carries the selected text; IsEmpty and
                            // IsNotEmpty get the LabelUnused placeholder. This pattern repeats for
                            // each text-valued field below. For example, choosing the sidebar's
                            // none text under Developer yields field Developer, comparison
                            // IsEmpty, value LabelUnused.
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Favorite)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Favorite.Key;
                            newFilter.ComparisonTypeKey = SelectedFilterValue == Strings.ValueYes ? FieldComparisonTypes.IsTrue.Key : FieldComparisonTypes.IsFalse.Key;
                            newFilter.Value = Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Genre)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Genre.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Installed)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Installed.Key;
                            // Three-way choice: the LabelEmpty entry maps to IsEmpty, Yes to
                            // IsTrue, and anything else to IsFalse.
                            newFilter.ComparisonTypeKey = SelectedFilterValue == Strings.LabelEmpty ? FieldComparisonTypes.IsEmpty.Key
                                                        : SelectedFilterValue == Strings.ValueYes ? FieldComparisonTypes.IsTrue.Key
                                                        : FieldComparisonTypes.IsFalse.Key;
                            newFilter.Value = Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Platform)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Platform.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Rating)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Rating.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Source)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Source.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Status)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Status.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Version)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Version.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Series)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Series.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.PlayMode)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.PlayMode.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Region)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Region.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Portable)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Portable.Key;
                            // Same mapping as Complete: Yes gives IsTrue, anything else IsFalse,
                            // with no operand.
                            newFilter.ComparisonTypeKey = SelectedFilterValue == Strings.ValueYes ? FieldComparisonTypes.IsTrue.Key : FieldComparisonTypes.IsFalse.Key;
                            newFilter.Value = Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.MaxPlayers)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.MaxPlayers.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.ReleaseType)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.ReleaseType.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.ValtaLorId)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.ValtaLorId.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.DateAdded)
                        {
                            // The value is a day count for RecentDays: today gives 1, past week 7,
                            // past month 30 and past year 365. Any other selection adds no date
                            // rule.
                            if (SelectedFilterValue == Strings.ValueToday)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateAdded.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "1";
                            }
                            else if (SelectedFilterValue == Strings.ValuePastWeek)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateAdded.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "7";
                            }
                            else if (SelectedFilterValue == Strings.ValuePastMonth)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateAdded.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "30";
                            }
                            else if (SelectedFilterValue == Strings.ValuePastYear)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateAdded.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "365";
                            }
                        }
                        else if (SelectedFilterType == FilterTypes.DateModified)
                        {
                            // Same day-count mapping as the date-added branch, applied to the
                            // modified date.
                            if (SelectedFilterValue == Strings.ValueToday)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateModified.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "1";
                            }
                            else if (SelectedFilterValue == Strings.ValuePastWeek)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateModified.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "7";
                            }
                            else if (SelectedFilterValue == Strings.ValuePastMonth)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateModified.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "30";
                            }
                            else if (SelectedFilterValue == Strings.ValuePastYear)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.DateModified.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.RecentDays.Key;
                                newFilter.Value = "365";
                            }
                        }
                        else if (SelectedFilterType == FilterTypes.ReleaseDate)
                        {
                            // A value that parses as an integer is treated as a year. Any other
                            // value only matches the sidebar's none/exists entries, and anything
                            // else adds no rule.
                            if (!int.TryParse(SelectedFilterValue, out _))
                            {
                                if (SelectedFilterValue == Root.DataManager.Settings.SidebarNoneText)
                                {
                                    var newFilter = playlistToUse.AddNewPlaylistFilter();
                                    newFilter.FieldKey = Fields.ReleaseDate.Key;
                                    newFilter.ComparisonTypeKey = FieldComparisonTypes.IsEmpty.Key;
                                    // No year was given, so the none entry maps to an empty check
                                    // with no operand.
                                    newFilter.Value = Strings.LabelUnused;
                                }
                                else if (SelectedFilterValue == Root.DataManager.Settings.SidebarExistsText)
                                {
                                    var newFilter = playlistToUse.AddNewPlaylistFilter();
                                    newFilter.FieldKey = Fields.ReleaseDate.Key;
                                    newFilter.ComparisonTypeKey = FieldComparisonTypes.IsNotEmpty.Key;
                                    newFilter.Value = Strings.LabelUnused;
                                }
                            }
                            else
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.ReleaseDate.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.IsBetweenDates.Key;
                                // Wraps the year into a month/day/year range that spans the whole
                                // year: selecting 1994 gives "1/1/1994 AND 12/31/1994" with
                                // IsBetweenDates.
                                newFilter.Value = "1/1/" + SelectedFilterValue + " AND 12/31/" + SelectedFilterValue;
                            }
                        }
                        else if (SelectedFilterType == FilterTypes.MameHighScoreSupport)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.HighScoreSupport.Key;
                            // The MameHighScoreSupport sidebar type maps to the HighScoreSupport
                            // field, with the same Yes-or-else boolean mapping.
                            newFilter.ComparisonTypeKey = SelectedFilterValue == Strings.ValueYes ? FieldComparisonTypes.IsTrue.Key : FieldComparisonTypes.IsFalse.Key;
                            newFilter.Value = Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.Publisher)
                        {
                            var newFilter = playlistToUse.AddNewPlaylistFilter();
                            newFilter.FieldKey = Fields.Publisher.Key;
                            newFilter.ComparisonTypeKey = filterComparison;
                            newFilter.Value = filterComparison == FieldComparisonTypes.EqualTo.Key ? SelectedFilterValue : Strings.LabelUnused;
                        }
                        else if (SelectedFilterType == FilterTypes.StarRating)
                        {
                            // Star values are matched by string against the labels in Strings; an
                            // unrecognized label adds no rule.
                            if (SelectedFilterValue == Strings.ValueNotRated)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.IsEmpty.Key;
                                newFilter.Value = Strings.LabelUnused;
                            }
                            else if (SelectedFilterValue == Strings.Value1Star)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.IsBetweenNumeric.Key;
                                // Exact-star choices use a window of 0.25 on either side of the
                                // whole number. So 1 star matches ratings from 0.75 to 1.25, and 3
                                // stars matches 2.75 to 3.25.
                                newFilter.Value = "0.75 AND 1.25";
                            }
                            else if (SelectedFilterValue == Strings.Value2Stars)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.IsBetweenNumeric.Key;
                                newFilter.Value = "1.75 AND 2.25";
                            }
                            else if (SelectedFilterValue == Strings.Value3Stars)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.IsBetweenNumeric.Key;
                                newFilter.Value = "2.75 AND 3.25";
                            }
                            else if (SelectedFilterValue == Strings.Value4Stars)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.IsBetweenNumeric.Key;
                                newFilter.Value = "3.75 AND 4.25";
                            }
                            else if (SelectedFilterValue == Strings.Value5Stars)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.IsBetweenNumeric.Key;
                                newFilter.Value = "4.75 AND 5.25";
                            }
                            else if (SelectedFilterValue == Strings.Value1StarPlus)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.GreaterThan.Key;
                                // The "plus" choices start a quarter star below the number so that
                                // the exact rating itself counts. 1+ uses GreaterThan 0.75, which
                                // includes a rating of 1.0, and 4+ uses 3.75.
                                newFilter.Value = "0.75";
                            }
                            else if (SelectedFilterValue == Strings.Value2StarsPlus)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.GreaterThan.Key;
                                newFilter.Value = "1.75";
                            }
                            else if (SelectedFilterValue == Strings.Value3StarsPlus)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.GreaterThan.Key;
                                newFilter.Value = "2.75";
                            }
                            else if (SelectedFilterValue == Strings.Value4StarsPlus)
                            {
                                var newFilter = playlistToUse.AddNewPlaylistFilter();
                                newFilter.FieldKey = Fields.StarRating.Key;
                                newFilter.ComparisonTypeKey = FieldComparisonTypes.GreaterThan.Key;
                                newFilter.Value = "3.75";
                            }
                        }
                    }

                    // The filter playlist's rules are appended after the sidebar rule.
                    var playlistFilters = filterPlaylist.GetAllPlaylistFilters();
                    foreach (var filter in playlistFilters)
                    {
                        // Each copy is a new filter carrying the same field, comparison and value
                        // as its source.
                        var newFilter = playlistToUse.AddNewPlaylistFilter();
                        newFilter.FieldKey = filter.FieldKey;
                        newFilter.ComparisonTypeKey = filter.ComparisonTypeKey;
                        newFilter.Value = filter.Value;
                    }

                    // Enqueue using the PriorityQueue so this is reprioritized to come before any non-priority management queue
                    Threading.PriorityQueue(() => ApplyPlaylistFilter(playlistToUse));
                }
                else
                {
                    // Static path, reached when the filter name is blank and createFilter is true,
                    // or when the filter playlist holds a search-term filter. The prompt defaults
                    // to No, and any answer other than Yes returns without creating anything.
                    if (MessageBoxManager.PromptYesNo(App.MainView, Strings.MessageCreatingStaticPlaylist, MessageBoxResult.No) !=
                        MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // Not auto-populating: its content is the fixed set of games gathered below,
                    // not filter rules.
                    playlistToUse = new Playlist {AutoPopulate = false};

                    // Uses the same selection type and value as the rule path, plus the filter
                    // playlist and the UniqueId of the selected sidebar node.
                    var games = GetFilteredGames(SelectedFilterType, SelectedFilterValue, null, filterPlaylist, selectedNode.UniqueId);
                    foreach (var game in games)
                    {
                        // Each game is added one at a time. The playlist then goes to
                        // IncludeSelectedInPlaylist on the priority queue, the same way the
                        // auto-populate path queues ApplyPlaylistFilter.
                        playlistToUse.AddGame(game);
                    }

                    // Enqueue using the PriorityQueue so this is reprioritized to come before any non-priority management queue
                    Threading.PriorityQueue(() => IncludeSelectedInPlaylist(playlistToUse));
                }
            }
        }
    }
}
