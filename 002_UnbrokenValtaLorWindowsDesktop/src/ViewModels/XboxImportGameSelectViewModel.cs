/*
 * Shows the games found by the Xbox parse page as a checklist and turns the ticked games into an
 * import task when the wizard finishes. The user can tick games in bulk or tick the rows behind
 * highlighted grid cells. OnActivated rebuilds the GameRecord list from the parse page each time
 * the page opens, with installed games pre-ticked. Each GameRecord holds a back-reference to this
 * view model, so any change to its IsSelected refreshes the "X of Y selected" label. GetTask reads
 * options from the other wizard pages, files every ticked game under one platform key, and queues
 * saving those options as import defaults.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.Xbox;
using Unbroken.ValtaLor.Windows.Processes;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class XboxImportGameSelectViewModel
        : WizardPageViewModelBase
    {
        #region Constructors And Destructors

        /// <summary>
        /// IsFinish and the finish label make this the wizard's last page, and Back returns to the
        /// custom options page.
        /// </summary>
        public XboxImportGameSelectViewModel()
        {
            Title = Strings.LabelReadyToImport;
            _Games = new();
            BackType = typeof( XboxImportCustomOptionsViewModel );
            IsFinish = true;
            NextButtonLabel = Strings.LabelFinish;
        }

        #endregion

        #region Events

        public void CheckAll()
        {
            // The flag stops each game's IsSelected change from raising its own count
            // notification, so the label is notified once after the loop. It must be cleared
            // before UpdateGameCount, or that final notification would be skipped too.
            _NoGameCountUpdate = true;
            foreach ( GameRecord game in Games )
                game.IsSelected = true;

            _NoGameCountUpdate = false;
            UpdateGameCount();
        }

        /// <summary>
        /// Leaves exactly the installed games ticked, which is the same state OnActivated starts
        /// with.
        /// </summary>
        public void CheckInstalled()
        {
            _NoGameCountUpdate = true;
            foreach ( GameRecord game in Games )
                game.IsSelected = game.IsInstalled;

            _NoGameCountUpdate = false;
            UpdateGameCount();
        }

        public void CheckNotInstalled()
        {
            _NoGameCountUpdate = true;
            foreach ( GameRecord game in Games )
                game.IsSelected = !game.IsInstalled;

            _NoGameCountUpdate = false;
            UpdateGameCount();
        }

        /// <summary>
        /// Sets the rows behind the highlighted cells of the first DataGrid found in the view. A
        /// row with several highlighted cells is set once per cell. Unlike the bulk methods, this
        /// leaves count updates on, so the label is notified for each cell. It does nothing when no
        /// grid is found.
        /// </summary>
        void SetHighlightedSelection( bool isSelected )
        {
            DataGrid grid = FindVisualChildren<DataGrid>( View )?.FirstOrDefault();
            if( grid is not null )
                foreach( GameRecord t in grid.SelectedCells.Select( c => c.Item as GameRecord ) )
                    if( t is not null )
                        t.IsSelected = isSelected;
        }

        /// <summary>
        /// Returns null when the platform page is absent or any step throws. The finally block
        /// queues SaveImportDefaults on every path, including failure.
        /// </summary>
        public XboxImportTask GetTask()
        {
            try
            {
                ImportWizardPlatformSelectViewModel platformPage = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
                if( platformPage is not null )
                {
                    // The ScrapeAs value is stored on the platform record, which is created if
                    // missing and keyed by the trimmed platform name. This happens inside a
                    // background reload-save.
                    if( !string.IsNullOrWhiteSpace( platformPage.ScrapeAs ) )
                        Root.DataManager.BackgroundReloadSave( () =>
                        {
                            Root.DataManager.Platforms.GetOrAdd( platformPage.Platform.Trim(),
                                s => new Platform( s ) ).ScrapeAs = platformPage.ScrapeAs.Trim();
                        } );

                    ImportWizardImageTypesViewModel imageTypePage = WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();
                    XboxImportCustomOptionsViewModel optionsPage = WizardViewModel?.GetPage<XboxImportCustomOptionsViewModel>();
                    XboxImportWizardMetadataOptionsViewModel metadataPage = WizardViewModel?.GetPage<XboxImportWizardMetadataOptionsViewModel>();
                    ImportWizardEmuMoviesViewModel movieTypePage = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();
                    // When a page is absent, these fall back as follows: duplicates are not
                    // imported, local database search stays on, and rough-match removal comes from
                    // the saved settings.
                    bool overwrite = optionsPage?.ImportDuplicates ?? false;
                    bool searchLocalDb = metadataPage?.SearchLocalDb ?? true;
                    List<string>? mediaTypes = movieTypePage?.MediaTypes?.Where( t => t.Download ).Select( t => t.Type?.Name ).ToList();
                    // The Cinematix theme video entry is left out of the image-type list and
                    // passed as the separate themeVideo flag instead. Both this list and
                    // mediaTypes stay null when their page is absent.
                    IEnumerable<string> imageTypes = imageTypePage?.ImageTypes?.Where( i => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo ).Select( i => i.ImageType );
                    bool themeVideo = imageTypePage?.ImageTypes?.Any( i =>
                                          i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo ) ??
                                      false;
                    bool removeRough = imageTypePage?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
                    int? limit = imageTypePage?.MediaLimit;

                    var task = new XboxImportTask( overwrite, searchLocalDb, mediaTypes, imageTypes,
                        themeVideo, removeRough, limit );
                    // A blank platform name falls back to "Windows". Every selected game goes into
                    // that single platform's bag.
                    string platform = !string.IsNullOrWhiteSpace( platformPage.Platform )
                                          ? platformPage.Platform
                                          : "Windows";
                    if( !task.Operations.ContainsKey( platform ) )
                        task.Operations.TryAdd( platform, new ConcurrentBag<ImportOperation>() );

                    // Only ticked records that carry a game are imported. ToList snapshots the
                    // selection before the operations are added.
                    foreach( XboxGame game in Games.Where( g => g.IsSelected && g.Game is not null ).Select( g => g.Game ).ToList() )
                        task.Operations[platform]
                            .Add( new XboxImportOperation( game.GameId, game.Title, game.IsInstalled ) );

                    return task;
                }
            }
            catch( Exception ex )
            {
                Root.Logging?.PublishError( "Encountered error while building Xbox Games import task" );
                Root.Logging?.PublishIgnoredException( ex );
            }
            finally
            {
                Root.DataManager.BackgroundReloadSave( SaveImportDefaults );
            }

            return null;
        }

        /// <summary>
        /// Writes the wizard's current choices back as defaults. Image types with an entry in
        /// ImageTypeSettings get their IsDefault set. The theme video, which has no entry there,
        /// updates its own setting instead.
        /// </summary>
        void SaveImportDefaults()
        {
            List<ImportWizardImageTypesViewModel.ImageTypeDownload> imageTypes =
                ( WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes )?.ToList() ??
                new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();
            foreach( ImportWizardImageTypesViewModel.ImageTypeDownload imageType in imageTypes )
            {
                if( Root.DataManager.ImageTypeSettings
                    .TryGetValue( imageType.ImageType, out ImageTypeSettings setting ) )
                    setting.IsDefault = imageType.Download;
                else if( imageType.ImageType == Strings.ValueBigBoxCinematixThemeVideo )
                    Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = imageType.Download;
            }

            List<ImportWizardEmuMoviesViewModel.MediaType> mediaTypes =
                WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ??
                new List<ImportWizardEmuMoviesViewModel.MediaType>();
            foreach( ImportWizardEmuMoviesViewModel.MediaType mediaType in mediaTypes )
            {
                // A media type whose Name contains "cd" or "disc" in any case maps to "EmuMovies "
                // plus its FriendlyName. Any other type uses its ImageType, or its FriendlyName
                // when ImageType is null. For example, a type with FriendlyName "Disc" and a Name
                // containing "disc" gives "EmuMovies Disc". Only names that already have a
                // settings entry are updated.
                string name = mediaType.Type.Name.Contains( "cd", StringComparison.InvariantCultureIgnoreCase ) ||
                              mediaType.Type.Name.Contains( "disc", StringComparison.InvariantCultureIgnoreCase )
                                  ? "EmuMovies " + mediaType.Type.FriendlyName
                                  : "EmuMovies " + ( mediaType.Type.ImageType ?? mediaType.Type.FriendlyName );
                if( Root.DataManager.ImageTypeSettings.TryGetValue( name, out ImageTypeSettings setting ) )
                    setting.IsDefault = mediaType.Download;
            }

            // Each of these settings keeps its current value when its page is absent. The PDF
            // setting is read from the Epic Games options page.
            Root.DataManager.Settings.ImportDefaultLookForPdfFiles =
                WizardViewModel?.GetPage<EpicGamesImportCustomOptionsViewModel>()?.LookForManuals ??
                Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
            Root.DataManager.Settings.ImportDefaultSearchGamesDatabase =
                WizardViewModel?.GetPage<XboxImportWizardMetadataOptionsViewModel>()?.SearchLocalDb ??
                Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
            Root.DataManager.Settings.ImportDefaultRemoveRoughMatches =
                WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.RemoveRoughMatches ??
                Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
            // Unlike the settings above, the media limit is overwritten with null when the
            // image-types page is absent.
            Root.DataManager.Settings.ImportDefaultMediaLimit = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit;
        }
        
        #endregion

        public string CheckAllLabel => Strings.LabelCheckAll;

        public string CheckInstalledLabel => Strings.LabelCheckInstalled;

        public string CheckNoneLabel => Strings.LabelCheckNone;

        public string CheckNotInstalledLabel => Strings.LabelCheckNotInstalled;
        /// <summary>
        /// Each read returns a new command that wraps the highlighted-selection handlers.
        /// </summary>
        public ICommand ContextDeselect => new InlineCommand( DeselectHighlighted );
        public ICommand ContextSelect => new InlineCommand( SelectHighlighted );
        public string DeselectContextLabel => Strings.LabelUncheckHighlighted;

        public string GameLabel => Strings.LabelName;

        public BindableCollection<GameRecord> Games => _Games;

        /// <summary>
        /// Formats the ticked count and the total count; for example, 3 ticked out of 10 supplies 3
        /// and 10 to the format string.
        /// </summary>
        public string GameCount => string.Format( Strings.LabelXOfYGamesSelected, Games?.Count( g => g.IsSelected ), Games?.Count ?? 0 );
        public string PageContent => Strings.MessageXboxImportReady;

        public string SelectContextLabel => Strings.LabelCheckHighlighted;

        public string SelectLabel => Strings.LabelSelect;

        /// <summary>
        /// This is true only while a bulk tick method is looping, and it makes UpdateGameCount
        /// return early.
        /// </summary>
        private bool _NoGameCountUpdate;
        readonly BindableCollection<GameRecord> _Games;

        void DeselectHighlighted()
        {
            SetHighlightedSelection( false );
        }

        void SelectHighlighted()
        {
            SetHighlightedSelection( true );
        }

        #region Types

        /// <summary>
        /// Wraps one XboxGame as a checklist row. Title is copied at construction, and its setter
        /// raises no change notification.
        /// </summary>
        public class GameRecord
            : PropertyChangedBase
        {
            readonly       XboxImportGameSelectViewModel                          _Parent;
            private        bool                    _IsSelected;
            readonly       XboxGame                _Game;
            readonly    bool                    _IsInstalled;
            private string _Title;

            public GameRecord( XboxImportGameSelectViewModel parentModel, XboxGame game )
            {
                _Parent = parentModel;
                _Game = game;
                Title = game.Title;
                _IsInstalled = game.IsInstalled;
                // Going through the property also calls the parent's UpdateGameCount once per
                // record during construction.
                IsSelected = game.IsInstalled;
            }

            public XboxGame Game => _Game;
            public bool IsInstalled => _IsInstalled;

            public bool IsSelected
            {
                get => _IsSelected;

                set
                {
                    _IsSelected = value;
                    NotifyOfPropertyChange( () => IsSelected );
                    // Every set, even to the same value, raises the notification and asks the
                    // parent to refresh the count unless the parent is suppressing updates.
                    _Parent?.UpdateGameCount();
                }
            }
            public string Title
            {
                get => _Title;

                set => _Title = value;
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Clears and reloads the list on every activation, so ticks made earlier are lost on
        /// returning to the page. When the parse page is absent, the list is empty.
        /// </summary>
        public override void OnActivated()
        {
            _Games.Clear();
            _Games.AddRange( ( WizardViewModel?.GetPage<XboxImportParseViewModel>()?.Games ?? new List<XboxGame>() )
                .Select( g => new GameRecord( this, g ) ) );
            UpdateGameCount();
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }
        #endregion

        /// <summary>
        /// Suppresses per-game notifications in the same way as CheckAll, then notifies once.
        /// </summary>
        public void UncheckAll()
        {
            _NoGameCountUpdate = true;
            foreach ( GameRecord game in Games )
                game.IsSelected = false;

            _NoGameCountUpdate = false;
            UpdateGameCount();
        }

        /// <summary>
        /// Raises a change for GameCount only, because the label text is computed on read.
        /// </summary>
        public void UpdateGameCount()
        {
            if ( _NoGameCountUpdate )
                return;

            NotifyOfPropertyChange( () => GameCount );
        }

        /// <summary>
        /// The page always validates, even with nothing ticked; an empty selection gives a task
        /// with an empty operations bag.
        /// </summary>
        public override bool Validate() => true;
    }
}
