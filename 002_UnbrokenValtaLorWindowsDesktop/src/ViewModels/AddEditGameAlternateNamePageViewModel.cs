/*
 * An editor page for a game's alternate names, holding editable name/region rows shown in a data
 * grid. OnFormLoad stores the root model, collects the distinct regions of all known games and
 * copies the game's existing alternate names into rows; Save writes the non-blank rows back to the
 * game. AttachView finds the grid and keeps AlternateNameSelected in step with its selection.
 * UseAlternateNameAsGameTitle makes the selected row the title on the metadata page and puts the
 * replaced title back into the list; it does nothing until both AttachView has found the grid and
 * OnFormLoad has set the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{

    public class AddEditGameAlternateNamePageViewModel : AddEditGamePageViewModelBase
    {

        #region AlternateNameData

        /// <summary>
        /// One editable grid row. Save calls Region.Trim() without a null check, so rows should
        /// always hold a non-null Region.
        /// </summary>
        public class AlternateNameData
        {

            public AlternateNameData() {
                Name = string.Empty;
                Region = string.Empty;
            }

            public AlternateNameData(String name, String region = "") {
                Name = name; Region = region;
            }

            public String Name { get; set; }
            public String Region { get; set; }

        }

        #endregion

        private AddEditGameViewModel m_Root;
        private System.Windows.Controls.DataGrid m_AlternateNamesDataGrid;
        private readonly BindableCollection<AlternateNameData> m_AlternateNames;
        private readonly BindableCollection<String> m_Regions;

        public BindableCollection<AlternateNameData> AlternateNames => m_AlternateNames;

        public AddEditGameAlternateNamePageViewModel() : base(Strings.LabelAlternateNames)
        {
            m_AlternateNames = new BindableCollection<AlternateNameData>();
            m_Regions = new BindableCollection<String>();
        }

        public override void AttachView(object view, object context = null)
        {

            base.AttachView(view, context);
            
            var rootElement = view as DependencyObject;
            if (rootElement != null)
            {
                // The grid is looked up by the name "AlternateNames" in the logical tree; if it is
                // not found, the selection flag never changes and promoting a name does nothing.
                var alternateNamesDataGrid = LogicalTreeHelper.FindLogicalNode(rootElement, "AlternateNames") as System.Windows.Controls.DataGrid;
                if (alternateNamesDataGrid != null)
                {
                    this.m_AlternateNamesDataGrid = alternateNamesDataGrid;
                    this.FocusElement = alternateNamesDataGrid;
                    alternateNamesDataGrid.SelectionChanged += (s, e) =>
                    {
                        // True only for exactly one selected row with a non-blank name, so
                        // selecting two rows or an empty new row clears it.
                        this.AlternateNameSelected = 1 == alternateNamesDataGrid.SelectedItems.Count && !String.IsNullOrWhiteSpace((alternateNamesDataGrid.SelectedItem as AlternateNameData)?.Name);
                    };
                }
            }

        }

        private bool m_AlternateNameSelected;
        public bool AlternateNameSelected
        {
            get { return this.m_AlternateNameSelected; }
            set
            {
                this.m_AlternateNameSelected = value;
                this.NotifyOfPropertyChange(() => this.AlternateNameSelected);
            }
        }

        public string NameLabel => Strings.LabelName;

        public string RegionLabel => Strings.FieldRegion;

        public BindableCollection<String> Regions => this.m_Regions;

        public String UseAlternateNameAsGameTitleLabel => Strings.LabelSetSelectedNameAsTitle;

        public override void OnFormLoad(AddEditGameViewModel rootModel)
        {
            this.m_Root = rootModel;
            // The set removes repeats after trimming, so "Europe " and "Europe" become one entry,
            // while "europe" stays separate because the comparison is case-sensitive.
            HashSet<String> regions = new HashSet<string>();
            foreach (var game in Root.DataManager.Games.Values)
            {
                if (!String.IsNullOrWhiteSpace(game.Region))
                {
                    regions.Add(game.Region.Trim());
                }
            }
            foreach (var region in regions.OrderBy(i => i.ToString()))
            {
                this.Regions.Add(region);
            }
            // The null-conditional chain treats a missing root, game or name list as empty. Null
            // names or regions become empty strings.
            if ((rootModel?.Game?.AlternateNames?.Count ?? 0) > 0)
            {
                foreach (var name in rootModel.Game.AlternateNames)
                {
                    this.AlternateNames.Add(new AlternateNameData(name.Name ?? String.Empty, name.Region ?? String.Empty));
                }
            }
        }

        public override void Save(Game game)
        {
            if (game == null)
            {
                return;
            }
            // The game's list is emptied first so that it ends up matching the rows exactly,
            // including rows the user deleted.
            while (game.AlternateNames.Count > 0)
            {
                game.AlternateNames.Take();
            }
            foreach (var alternateName in this.AlternateNames)
            {
                // Blank-named rows, such as a grid's unfilled new row, are skipped, and the stored
                // name and region are trimmed.
                if (!String.IsNullOrWhiteSpace(alternateName.Name))
                {
                    game.AlternateNames.Add(new ValtaLor.Data.AlternateName(game.Id, alternateName.Name.Trim(), alternateName.Region.Trim()));
                }
            }
        }

        public void UseAlternateNameAsGameTitle()
        {
            // Repeats the single-selection rule from AttachView here instead of relying on the
            // AlternateNameSelected flag.
            var selectedAlternateName = (this.m_AlternateNamesDataGrid?.SelectedItems?.Count ?? 0) == 1 ? (this.m_AlternateNamesDataGrid?.SelectedItem as AlternateNameData) : null;
            if (!String.IsNullOrWhiteSpace(selectedAlternateName?.Name))
            {
                var gameEditorViewModel = this.m_Root?.GetChild<AddEditGameMetadataPageViewModel>();
                if (gameEditorViewModel != null)
                {
                    string previousTitle = gameEditorViewModel.GameTitle;
                    gameEditorViewModel.GameTitle = selectedAlternateName.Name.Trim();
                    // An existing region on the metadata page is kept; the alternate name's region
                    // is used only when that field is blank.
                    if (String.IsNullOrWhiteSpace(gameEditorViewModel.Region))
                    {
                        gameEditorViewModel.Region = selectedAlternateName.Region?.Trim() ?? string.Empty;
                    }
                    this.AlternateNames.Remove(selectedAlternateName);
                    // The old title is returned to the list only if it is non-blank and no
                    // remaining row has exactly the same untrimmed, case-sensitive name.
                    if (!String.IsNullOrWhiteSpace(previousTitle) && !this.AlternateNames.Any(n => previousTitle.Equals(n.Name)))
                    {
                        // When the game is linked to a local database entry, that entry supplies
                        // the region for the old title. If the old title is the entry's main
                        // title, for example "Foo" with region "JP", the row becomes ("Foo",
                        // "JP"). Otherwise the region comes from a matching alternate title of the
                        // entry, or is left empty when none matches.
                        var valtaLorDbGame = gameEditorViewModel.ValtaLorDbId.HasValue ? LocalDb.GetGameById(gameEditorViewModel.ValtaLorDbId.Value) : null;
                        if (valtaLorDbGame != null)
                        {
                            if (!previousTitle.Trim().Equals(valtaLorDbGame.Title))
                            {
                                LocalDbSearchResultGameAlternateTitle newPreviousTitle = valtaLorDbGame.AlternateTitles?.FirstOrDefault(title => previousTitle.Equals(title.Title));
                                if (newPreviousTitle != null)
                                {
                                    this.AlternateNames.Add(new AlternateNameData(newPreviousTitle.Title.Trim(), newPreviousTitle.Region?.Trim() ?? String.Empty));
                                }
                                else
                                {
                                    this.AlternateNames.Add(new AlternateNameData(previousTitle.Trim(), ""));
                                }
                            }
                            else
                            {
                                this.AlternateNames.Add(new AlternateNameData(valtaLorDbGame.Title.Trim(), valtaLorDbGame.Region?.Trim() ?? String.Empty));
                            }
                        }
                        else
                        {
                            this.AlternateNames.Add(new AlternateNameData(previousTitle.Trim(), ""));
                        }
                    }
                }
            }
        }

        public override bool ValidateValues()
        {
            // This page imposes no checks, so it never blocks saving.
            return true;
        }
    }

}
