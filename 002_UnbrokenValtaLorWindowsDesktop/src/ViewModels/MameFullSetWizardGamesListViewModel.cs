namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	using System;
	using System.Linq;
	using Caliburn.Micro;
	using Unbroken.ValtaLor.Properties;
	using Unbroken.ValtaLor.Search;
	using Unbroken.ValtaLor.Windows.Processes;

	/// <summary>
	/// MAME full set wizard, last page: the sets found by the parse page, each with a check box; GetTask builds the
	/// import task from the checked sets and the choices of the wizard's other pages.
	/// </summary>
	public class MameFullSetWizardGamesListViewModel : WizardPageViewModelBase
	{
		public class GameItem : PropertyChangedBase
		{
			private Boolean m_Import = true;

			public GameItem(MameFileResult result)
			{
				this.Result = result;
			}

			public MameFileResult Result { get; }

			public String Name => this.Result?.Name ?? this.Result?.FileNameWithoutExtension;

			public String FileName => this.Result?.FileNameWithoutExtension;

			public String Year => this.Result?.Year;

			public String Genre => this.Result?.Genre;

			public Boolean Import
			{
				get { return this.m_Import; }
				set
				{
					this.m_Import = value;
					this.NotifyOfPropertyChange(() => this.Import);
				}
			}
		}

		public MameFullSetWizardGamesListViewModel()
		{
			this.Title = Strings.LabelImportMameFullset;
			this.Games = new BindableCollection<GameItem>();
			this.IsFinish = true;
		}

		public BindableCollection<GameItem> Games { get; }

		public String CheckAllLabel => Strings.LabelCheckAll;

		public String UncheckAllLabel => Strings.LabelUncheckAll;

		public void CheckAll()
		{
			foreach (var game in this.Games)
			{
				game.Import = true;
			}
		}

		public void UncheckAll()
		{
			foreach (var game in this.Games)
			{
				game.Import = false;
			}
		}

		public override void OnActivated()
		{
			this.BackType = typeof(MameFullSetWizardInputFilterViewModel);
			this.Games.Clear();
			var results = this.WizardViewModel?.GetPage<MameFullSetWizardParseViewModel>()?.Results;
			if (results != null)
			{
				this.Games.AddRange(results.Where(r => r != null).Select(r => new GameItem(r)));
			}

			this.NextButtonEnabled = this.Games.Count > 0;
		}

		public override void OnCancelled()
		{
		}

		public override void OnDeactivated()
		{
		}

		public override Boolean Validate()
		{
			return this.Games.Any(g => g.Import);
		}

		/// <summary>The import of the checked sets with the wizard's platform, folder, emulator and media choices.</summary>
		public MameArcadeFullSetImportTask GetTask()
		{
			var wizard = this.WizardViewModel;
			var images = wizard?.GetPage<ImportWizardImageTypesViewModel>();
			var movies = wizard?.GetPage<ImportWizardEmuMoviesViewModel>();
			var bezels = wizard?.GetPage<BezelProjectWizardPageViewModel>();
			var bezelOption = bezels != null && bezels.IsApplicable && bezels.DownloadBezels ? bezels.SelectedOption : null;

			var task = new MameArcadeFullSetImportTask
			{
				Platform = wizard?.GetPage<MameFullSetWizardPlatformSelectViewModel>()?.Platform,
				RomFolderPath = wizard?.GetPage<MameFullSetWizardRomLocationViewModel>()?.FolderPath,
				EmulatorId = wizard?.GetPage<MameFullSetWizardEmulatorViewModel>()?.Emulator?.Id,
				SearchLocalDb = wizard?.GetPage<MameFullSetWizardMetadataOptionsViewModel>()?.SearchLocalDb ?? Root.DataManager.Settings.ImportDefaultSearchGamesDatabase,
				RemoveRoughDuplicates = images?.RemoveRoughMatches ?? Root.DataManager.Settings.ImportDefaultRemoveRoughMatches,
				MediaLimit = images?.MediaLimit,
				DownloadSystemBezels = bezelOption?.DownloadSystemBezels ?? false,
				DownloadThemeBezels = bezelOption?.DownloadThemeBezels ?? false,
				PreferThemeBezels = bezelOption?.PreferThemeBezels ?? false,
			};

			var playlists = wizard?.GetPage<MameFullSetWizardInputFilterViewModel>();
			task.CreateMamePlaylists = playlists?.CreateSubcategoryPlaylists == true;
			task.CreateGenrePlaylists = playlists?.CreateGenrePlaylists == true;
			task.CreatePlayerPlaylists = playlists?.CreatePlayerCountPlaylists == true;
			task.CreateChdPlaylist = playlists?.CreateChdPlaylist == true;
			task.CreateOrientationPlaylists = playlists?.CreateScreenOrientationPlaylists == true;

			task.MameFiles.AddRange(this.Games.Where(g => g.Import).Select(g => g.Result));
			if (images?.ImageTypes != null)
			{
				task.ImageTypesToDownload.AddRange(images.ImageTypes.Where(i => i.Download).Select(i => i.ImageType));
			}

			if (movies?.MediaTypes != null)
			{
				task.EmuMoviesMediaTypes.AddRange(movies.MediaTypes.Where(m => m.Download && m.Type != null).Select(m => m.Type.Name));
			}

			return task;
		}
	}
}
