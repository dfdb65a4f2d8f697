/*
 * A wizard's last page lists the games found by the account-parse page, lets the user tick which
 * to import, and turns those choices into an import task. On activation it builds one record per
 * game, with installed games ticked. Each record's selection change calls back so the "X of Y
 * selected" text refreshes. The bulk check methods turn that refresh off until their loop ends, so
 * it fires once. GetTask reads the other pages' options through WizardViewModel.GetPage, files the
 * ticked games under one platform key, and in every outcome queues a save of those options as
 * import defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Integrations.Uplay.Models;
using Unbroken.ValtaLor.Windows.Processes;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class UbisoftImportGameSelectViewModel : WizardPageViewModelBase
	{
		/// <summary>
		/// One grid row per game. Its IsSelected setter raises its own change and asks the owning
		/// page to refresh GameCount. When m_Model is null, only the row's own notification fires.
		/// </summary>
		public class GameRecord : PropertyChangedBase
		{
			private readonly UbisoftImportGameSelectViewModel m_Model;

			private bool _selected;

			private readonly UplayGame m_Game;

			private readonly bool m_IsInstalled;

			private string _title;

			public UplayGame Game => m_Game;

			public bool IsInstalled => m_IsInstalled;

			public bool IsSelected
			{
				get
				{
					return _selected;
				}
				set
				{
					_selected = value;
					NotifyOfPropertyChange(() => IsSelected);
					m_Model?.UpdateGameCount();
				}
			}

			public string Title
			{
				get
				{
					return _title;
				}
				set
				{
					_title = value;
				}
			}

			/// <summary>
			/// IsSelected is set through the property, so building a record already calls the
			/// parent's UpdateGameCount. An installed game starts ticked and an uninstalled one
			/// starts unticked.
			/// </summary>
			public GameRecord(UbisoftImportGameSelectViewModel parentModel, UplayGame game)
			{
				m_Model = parentModel;
				m_Game = game;
				Title = game.Name;
				m_IsInstalled = game.IsInstalled;
				IsSelected = game.IsInstalled;
			}
		}

		/// <summary>
		/// Set to true by the bulk check methods so that each row's setter skips the GameCount
		/// notification. The methods reset it and then notify once. If a loop throws, the flag
		/// stays true and later count refreshes are skipped.
		/// </summary>
		private bool _suppressCountChange;

		private readonly BindableCollection<GameRecord> _games;

		public string CheckAllLabel => Strings.LabelCheckAll;

		public string CheckInstalledLabel => Strings.LabelCheckInstalled;

		public string CheckNoneLabel => Strings.LabelCheckNone;

		public string CheckNotInstalledLabel => Strings.LabelCheckNotInstalled;

		/// <summary>
		/// Each read of these properties creates a new command object.
		/// </summary>
		public ICommand ContextDeselect => new InlineCommand(DeselectHighlighted);

		public ICommand ContextSelect => new InlineCommand(SelectHighlighted);

		public string DeselectContextLabel => Strings.LabelUncheckHighlighted;

		public string GameLabel => Strings.LabelGame;

		public BindableCollection<GameRecord> Games => _games;

		/// <summary>
		/// The first argument counts ticked rows and the second counts all rows, so 3 ticked out of
		/// 10 games formats with 3 and 10.
		/// </summary>
		public string GameCount => string.Format(Strings.LabelXOfYGamesSelected, Games?.Count((GameRecord g) => g.IsSelected), Games?.Count ?? 0);

		public string PageContent => Strings.MessageUplayUbisoftConnectImportReady;

		public string SelectLabel => Strings.LabelSelect;

		public string SelectContextLabel => Strings.LabelCheckHighlighted;

		/// <summary>
		/// The page is marked as the finish page, and Back returns to the custom-options page.
		/// </summary>
		public UbisoftImportGameSelectViewModel()
		{
			Title = Strings.LabelReadyToImport;
			_games = new BindableCollection<GameRecord>();
			BackType = typeof(UbisoftImportCustomOptionsViewModel);
			IsFinish = true;
			NextButtonLabel = Strings.LabelFinish;
		}

		public void CheckAll()
		{
			_suppressCountChange = true;
			foreach (GameRecord item in Games)
			{
				item.IsSelected = true;
			}
			_suppressCountChange = false;
			UpdateGameCount();
		}

		public void CheckInstalled()
		{
			_suppressCountChange = true;
			foreach (GameRecord item in Games)
			{
				// Rows that are not installed are unticked, so this replaces the current selection
				// rather than adding to it.
				item.IsSelected = item.IsInstalled;
			}
			_suppressCountChange = false;
			UpdateGameCount();
		}

		public void CheckNotInstalled()
		{
			_suppressCountChange = true;
			foreach (GameRecord item in Games)
			{
				item.IsSelected = !item.IsInstalled;
			}
			_suppressCountChange = false;
			UpdateGameCount();
		}

		/// <summary>
		/// Applies the choice to rows that have highlighted cells in the first DataGrid found under
		/// View. Without a grid it does nothing. Selection works by cell, so a row with several
		/// highlighted cells is set more than once, with the same result. Items that are not
		/// GameRecord, such as a grid's placeholder row, are skipped.
		/// </summary>
		private void SetHighlightedSelection(bool isSelected)
		{
			DataGrid dataGrid = ViewModelBase.FindVisualChildren<DataGrid>(View)?.FirstOrDefault();
			if (dataGrid == null)
			{
				return;
			}
			foreach (GameRecord item in from c in dataGrid.SelectedCells
				select c.Item as GameRecord)
			{
				if (item != null)
				{
					item.IsSelected = isSelected;
				}
			}
		}

		/// <summary>
		/// Returns null when the platform page is missing or when building throws. The finally
		/// block queues SaveImportDefaults on every path, including those null returns.
		/// </summary>
		public UplayImportTask GetTask()
		{
			try
			{
				ImportWizardPlatformSelectViewModel selectViewModel = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
				if (selectViewModel == null)
				{
					return null;
				}
				if (!string.IsNullOrWhiteSpace(selectViewModel.ScrapeAs))
				{
					// Runs as a background reload-and-save. It fetches or creates the platform
					// under its trimmed name and stores the trimmed ScrapeAs on it.
					Root.DataManager.BackgroundReloadSave(delegate
					{
						Root.DataManager.Platforms.GetOrAdd(selectViewModel.Platform.Trim(), (string s) => new Platform(s)).ScrapeAs = selectViewModel.ScrapeAs.Trim();
					});
				}
				ImportWizardImageTypesViewModel imagesViewModel = WizardViewModel.GetPage<ImportWizardImageTypesViewModel>();
				UbisoftImportCustomOptionsViewModel importCustomOptionsViewModel = WizardViewModel?.GetPage<UbisoftImportCustomOptionsViewModel>();
				UbisoftImportMetadataOptionsViewModel importMetadataOptionsViewModel = WizardViewModel?.GetPage<UbisoftImportMetadataOptionsViewModel>();
				ImportWizardEmuMoviesViewModel importWizardEmuMoviesViewModel = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>();
				// When a page is missing, duplicates and manuals default to false and the local
				// database search defaults to true.
				bool importDuplicates = importCustomOptionsViewModel != null && importCustomOptionsViewModel.ImportDuplicates;
				bool searchLocalDatabase = importMetadataOptionsViewModel?.SearchLocalDb ?? true;
				bool lookForManuals = importCustomOptionsViewModel != null && importCustomOptionsViewModel.LookForManuals;
				List<string> list = importWizardEmuMoviesViewModel?.MediaTypes?.Where((ImportWizardEmuMoviesViewModel.MediaType t) => t.Download).Select((ImportWizardEmuMoviesViewModel.MediaType t) => t.Type?.Name).ToList();
				// The cinematic theme video is left out of the image-type list and sent separately
				// as the isDownloadTheme flag.
				IEnumerable<string> imageTypes = imagesViewModel?.ImageTypes?.Where((ImportWizardImageTypesViewModel.ImageTypeDownload i) => i.Download && i.ImageType != Strings.ValueBigBoxCinematixThemeVideo).Select((ImportWizardImageTypesViewModel.ImageTypeDownload i) => i.ImageType);
				bool isDownloadTheme = imagesViewModel?.ImageTypes?.Any((ImportWizardImageTypesViewModel.ImageTypeDownload i) => i.Download && i.ImageType == Strings.ValueBigBoxCinematixThemeVideo) == true;
				IReadOnlyList<UplayGame> allGames = WizardViewModel?.GetPage<UbisoftImportAccountParseViewModel>()?.Games;
				// When the image page is missing, RemoveRoughMatches falls back to the saved
				// setting and the media limit passes as null.
				UplayImportTask uplayImportTask = new UplayImportTask(importDuplicates, searchLocalDatabase, lookForManuals, list, imageTypes, isDownloadTheme, allGames, imagesViewModel?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches, imagesViewModel?.MediaLimit);
				// A blank or whitespace platform name falls back to the key "Windows".
				string platformKey = (string.IsNullOrWhiteSpace(selectViewModel.Platform) ? "Windows" : selectViewModel.Platform);
				if (!uplayImportTask.Operations.ContainsKey(platformKey))
				{
					uplayImportTask.Operations.TryAdd(platformKey, new System.Collections.Concurrent.ConcurrentBag<ImportOperation>());
				}
				// ToList takes a snapshot of the ticked rows first. Rows with no game are skipped.
				foreach (UbisoftImportGameSelectViewModel.GameRecord game in Games.Where((UbisoftImportGameSelectViewModel.GameRecord g) => g.IsSelected && g.Game != null).ToList())
				{
					uplayImportTask.Operations[platformKey].Add(new UplayImportOperation(game.Game.UplayId, game.Title, game.IsInstalled));
				}
				return uplayImportTask;
			}
			catch (Exception exception)
			{
				Root.Logging?.PublishError("Encountered error while building Ubisoft import task");
				Root.Logging?.PublishIgnoredException(exception);
			}
			finally
			{
				Root.DataManager.BackgroundReloadSave(SaveImportDefaults);
			}
			return null;
		}

		public override void OnActivated()
		{
			// Each visit rebuilds the rows, so earlier ticks are lost and reset from install
			// state. Every new record already refreshes the count, and the final call covers an
			// empty list.
			Games.Clear();
			Games.AddRange((WizardViewModel?.GetPage<UbisoftImportAccountParseViewModel>()?.Games ?? new List<UplayGame>()).Select(CreateGameRecord));
			UpdateGameCount();
		}

		public override void OnCancelled()
		{
		}

		public override void OnDeactivated()
		{
		}

		public void UncheckAll()
		{
			_suppressCountChange = true;
			foreach (GameRecord item in Games)
			{
				item.IsSelected = false;
			}
			_suppressCountChange = false;
			UpdateGameCount();
		}

		/// <summary>
		/// Raises GameCount only when no bulk change is running.
		/// </summary>
		public void UpdateGameCount()
		{
			if (!_suppressCountChange)
			{
				NotifyOfPropertyChange(() => GameCount);
			}
		}

		public override bool Validate()
		{
			return true;
		}

		private void DeselectHighlighted()
		{
			SetHighlightedSelection(isSelected: false);
		}

		private void SelectHighlighted()
		{
			SetHighlightedSelection(isSelected: true);
		}

		/// <summary>
		/// Writes the wizard's current choices back as import defaults. An image type that has
		/// settings gets IsDefault set to its Download flag. The theme video, which has no such
		/// entry, goes to its own setting. Any other unknown name is ignored.
		/// </summary>
		private void SaveImportDefaults()
		{
			List<ImportWizardImageTypesViewModel.ImageTypeDownload> obj = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.ImageTypes?.ToList() ?? new List<ImportWizardImageTypesViewModel.ImageTypeDownload>();
			string name = default(string);
			ImageTypeSettings value2 = default(ImageTypeSettings);
			foreach (ImportWizardImageTypesViewModel.ImageTypeDownload item in obj)
			{
				if (Root.DataManager.ImageTypeSettings.TryGetValue(item.ImageType, out ImageTypeSettings value))
				{
					value.IsDefault = item.Download;
				}
				else if (item.ImageType == Strings.ValueBigBoxCinematixThemeVideo)
				{
					Root.DataManager.Settings.ImportDefaultCinematicThemeVideo = item.Download;
				}
			}
			List<ImportWizardEmuMoviesViewModel.MediaType> list = WizardViewModel?.GetPage<ImportWizardEmuMoviesViewModel>()?.MediaTypes?.ToList() ?? new List<ImportWizardEmuMoviesViewModel.MediaType>();
			foreach (ImportWizardEmuMoviesViewModel.MediaType item2 in list)
			{
				// The settings key is a fixed prefix plus a type name. For example, a type name
				// containing "cd" or "disc" uses FriendlyName. Otherwise ImageType is used, with
				// FriendlyName as the fallback. Names with no matching settings entry are ignored.
				name = ((!(item2.Type.Name.Contains("cd", StringComparison.InvariantCultureIgnoreCase) | item2.Type.Name.Contains("disc", StringComparison.InvariantCultureIgnoreCase))) ? ("EmuMovies " + (item2.Type.ImageType ?? item2.Type.FriendlyName)) : ("EmuMovies " + item2.Type.FriendlyName));
				if (Root.DataManager.ImageTypeSettings.TryGetValue(name, out value2))
				{
					value2.IsDefault = item2.Download;
				}
			}
			// Each default keeps its current value when its page is missing, except the media
			// limit, which is overwritten even when that means null.
			Root.DataManager.Settings.ImportDefaultLookForPdfFiles = WizardViewModel?.GetPage<UbisoftImportCustomOptionsViewModel>()?.LookForManuals ?? Root.DataManager.Settings.ImportDefaultLookForPdfFiles;
			Root.DataManager.Settings.ImportDefaultSearchGamesDatabase = WizardViewModel?.GetPage<UbisoftImportMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase;
			Root.DataManager.Settings.ImportDefaultRemoveRoughMatches = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches;
			Root.DataManager.Settings.ImportDefaultMediaLimit = WizardViewModel?.GetPage<ImportWizardImageTypesViewModel>()?.MediaLimit;
		}

		private GameRecord CreateGameRecord(UplayGame game)
		{
			return new GameRecord(this, game);
		}
	}
}
