/*
 * A window's view model that lists every platform sorted by name and offers add, edit, delete and
 * close actions on it. LoadPlatforms rebuilds Platforms from Root.DataManager and runs again after
 * each change, while SelectedPlatform drives whether edit and delete are enabled. Add and edit are
 * queued with Threading.PriorityQueue and then show a modal dialog on the dispatcher through
 * Threading.Invoke. A rename in EditPlatformInfo rewrites the old name in games, parents and
 * platform links, deletes the old platform XML file and saves. AttachView hooks the grid's
 * double-click to EditPlatform once.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;
using Action = System.Action;
using PlatformCategory = Unbroken.ValtaLor.Windows.Data.PlatformCategory;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class ManagePlatformsViewModel : 
		ViewModelBase
	{
		/// <summary>
		/// Set only after the double-click handler is attached, so repeated AttachView calls do not
		/// attach it twice.
		/// </summary>
		private bool _Initialized;

		private ManagePlatformsViewModel.PlatformInfo _SelectedPlatform;

		/// <summary>
		/// Stays null when the view is not a Window; Close then does nothing, and the delete action
		/// receives null as its owner.
		/// </summary>
		private Window _ParentWindow;

		private readonly BindableCollection<ManagePlatformsViewModel.PlatformInfo> _Platforms;

		public string AddLabel
		{
			get
			{
				return Strings.LabelAddEllipsis;
			}
		}

		public string AssociatedGamesLabel
		{
			get
			{
				return Strings.LabelAssociatedGames;
			}
		}

		public string CloseLabel
		{
			get
			{
				return Strings.LabelCloseBare;
			}
		}

		public string DeleteLabel
		{
			get
			{
				return Strings.LabelDelete;
			}
		}

		public bool EditDeleteEnabled
		{
			get
			{
				return this.SelectedPlatform != null;
			}
		}

		public string EditLabel
		{
			get
			{
				return Strings.LabelEditEllipsis;
			}
		}

		public string FolderLabel
		{
			get
			{
				return Strings.LabelFolder;
			}
		}

		public string PlatformNameLabel
		{
			get
			{
				return Strings.LabelPlatformName;
			}
		}

		public BindableCollection<ManagePlatformsViewModel.PlatformInfo> Platforms
		{
			get
			{
				return this._Platforms;
			}
		}

		public ManagePlatformsViewModel.PlatformInfo SelectedPlatform
		{
			get
			{
				return this._SelectedPlatform;
			}
			set
			{
				this._SelectedPlatform = value;
				base.NotifyOfPropertyChange<ManagePlatformsViewModel.PlatformInfo>(() => this.SelectedPlatform);
				// EditDeleteEnabled is derived from SelectedPlatform, so it must be raised here
				// too or the buttons keep their old state.
				base.NotifyOfPropertyChange<bool>(() => this.EditDeleteEnabled);
			}
		}

		public string Title
		{
			get
			{
				return Strings.LabelManagePlatforms;
			}
		}

		public ManagePlatformsViewModel()
		{
			this._Platforms = new BindableCollection<ManagePlatformsViewModel.PlatformInfo>();
			this.LoadPlatforms();
		}

		public void AddPlatform()
		{
			try
			{
				// Queuing failures are logged and swallowed so the window stays open.
				Threading.PriorityQueue(new Action(this.ShowAddPlatformDialog));
			}
			catch (Exception exception1)
			{
				Exception exception = exception1;
				Root.Logging.PublishIgnoredException(exception, null);
			}
		}

		public override void AttachView(object view, object context = null)
		{
			base.AttachView(view, context);
			this._ParentWindow = view as Window;
			ThemedWindow themedWindow = view as ThemedWindow;
			if (themedWindow != null)
			{
				themedWindow.MinMaxVisibility = Visibility.Collapsed;
			}
			// If the view is not a DependencyObject or has no grid named PlatformGrid,
			// _Initialized stays false and a later AttachView tries again.
			if (!this._Initialized)
			{
				DependencyObject dependencyObject = view as DependencyObject;
				if (dependencyObject == null)
				{
					return;
				}
				DataGrid dataGrid = LogicalTreeHelper.FindLogicalNode(dependencyObject, "PlatformGrid") as DataGrid;
				if (dataGrid != null)
				{
					dataGrid.MouseDoubleClick += new MouseButtonEventHandler(this.PlatformGrid_MouseDoubleClick);
					this._Initialized = true;
				}
			}
		}

		public void Close()
		{
			Window window = this._ParentWindow;
			if (window != null)
			{
				window.Close();
			}
		}

		public void DeletePlatform()
		{
			if (this.SelectedPlatform != null)
			{
				using (System.Windows.Forms.Cursors.WaitCursor)
				{
					DeletePlatformMenuAction.Go(this.SelectedPlatform.Platform, this._ParentWindow);
					// The list is reloaded after the delete action returns so the deleted platform
					// disappears from the grid.
					this.LoadPlatforms();
				}
			}
		}

		public void EditPlatform()
		{
			ManagePlatformsViewModel.PlatformInfo platformInfo = this.SelectedPlatform;
			if (platformInfo != null)
			{
				// platformInfo is captured now, so a selection change before the queued work runs
				// does not change which platform is edited.
				Threading.PriorityQueue(new Action(() => this.EditPlatformInfo(platformInfo)));
			}
		}

		private void LoadPlatforms()
		{
			this.Platforms.Clear();
			Root.DataManager.AddMissingPlatforms(true);
			List<PlatformBase> platformBases = new List<PlatformBase>(Root.DataManager.Platforms.Values);
			// Culture-aware name order, so the grid shows platforms alphabetically for the user's
			// locale.
			platformBases.Sort((PlatformBase platform1, PlatformBase platform2) => string.Compare(platform1.Name, platform2.Name, StringComparison.CurrentCulture));
			// Cast throws InvalidCastException if any stored platform is not a
			// Windows.Data.Platform.
			foreach (Unbroken.ValtaLor.Windows.Data.Platform platform in platformBases.Cast<Unbroken.ValtaLor.Windows.Data.Platform>())
			{
				this.Platforms.Add(new ManagePlatformsViewModel.PlatformInfo(platform));
			}
			// The old selection survives only if that same instance is in the rebuilt list;
			// otherwise it is cleared to null.
			if (this.SelectedPlatform != null && this.Platforms.Contains(this.SelectedPlatform))
			{
				return;
			}
			this.SelectedPlatform = null;
		}

		private void ShowAddPlatformDialog()
		{
			// The wait cursor covers the wait for the dispatcher and is disposed before the modal
			// dialog opens.
			WaitCursor waitCursor = new WaitCursor();
			Threading.Invoke(new Action(() => {
				waitCursor.Dispose();
				AddEditPlatformViewModel addEditPlatformViewModel = new AddEditPlatformViewModel(null, null);
				bool? nullable = (new Caliburn.Micro.WindowManager()).ShowDialog(addEditPlatformViewModel, null, null);
				// A null result (dialog closed) is treated like Cancel: nothing is reloaded.
				if (!nullable.GetValueOrDefault())
				{
					return;
				}
				this.LoadPlatforms();
				// After the reload, the new platform is selected by matching its title; if no name
				// matches, the selection becomes null.
				this.SelectedPlatform = (
					from info in this.Platforms
					where info.Name == addEditPlatformViewModel.PlatformTitle
					select info).FirstOrDefault<ManagePlatformsViewModel.PlatformInfo>();
			}), DispatcherPriority.Input);
		}

		private void EditPlatformInfo(ManagePlatformsViewModel.PlatformInfo platformInfo)
		{
			WaitCursor waitCursor = new WaitCursor();
			bool? dialogResult = null;
			// The old name is read before the dialog can change the platform, so a rename can be
			// detected afterwards.
			string oldName = platformInfo.Platform?.Name ?? string.Empty;
			string newName = oldName;
			bool platformDetailsShown = false;
			Threading.Invoke(new Action(() => {
				waitCursor.Dispose();
				bool flag;
				// Only a real platform shown in the details pane, not a category or playlist,
				// counts; it is swapped out during the dialog and restored in both outcomes.
				if (App.MainViewModel.GameDetailsViewModel is PlatformFiltersDetailsViewModel platformFiltersDetailsViewModel
					&& !(platformFiltersDetailsViewModel.Platform is PlatformCategory)
					&& !(platformFiltersDetailsViewModel.Platform is Unbroken.ValtaLor.Windows.Data.Playlist)
					&& !string.IsNullOrWhiteSpace(platformFiltersDetailsViewModel.Platform?.Name))
				{
					flag = platformFiltersDetailsViewModel.Platform.Name.Equals(oldName);
				}
				else
				{
					flag = false;
				}
				platformDetailsShown = flag;
				if (platformDetailsShown)
				{
					App.MainViewModel.GameDetailsViewModel = new GameDetailsViewModel(null, null, null);
				}
				AddEditPlatformViewModel addEditPlatformViewModel2 = new AddEditPlatformViewModel(platformInfo.Platform, null);
				dialogResult = (new Caliburn.Micro.WindowManager()).ShowDialog(addEditPlatformViewModel2, null, null);
				// On OK the title is trimmed, so "  Arcade " becomes "Arcade"; otherwise the name
				// stays unchanged.
				newName = (!dialogResult.GetValueOrDefault() ? oldName : addEditPlatformViewModel2.PlatformTitle.Trim());
			}), DispatcherPriority.Input);
			// dialogResult and newName are set inside the dispatched action, so this code depends
			// on Threading.Invoke finishing that action before it returns.
			if (dialogResult.GetValueOrDefault())
			{
				waitCursor = new WaitCursor();
				// Ordinal comparison, so "snes" to "SNES" counts as a rename; games are matched
				// case-insensitively below, parents case-sensitively.
				if (oldName != newName)
				{
					foreach (GameBase value in Root.DataManager.Games.Values)
					{
						if (string.IsNullOrEmpty(value.Platform) || !value.Platform.Equals(oldName, StringComparison.OrdinalIgnoreCase))
						{
							continue;
						}
						value.Platform = newName;
					}
					Root.DataManager.RenamePlatformLinks(oldName, newName);
					Unbroken.ValtaLor.Windows.Data.DataManager.RemoveRenamed(Root.DataManager.Platforms, oldName, newName, out PlatformBase _);
					// The old file is RootFolder\Data\Platforms\<coerced old name>.xml; a failed
					// delete is logged and the rename still goes ahead.
					string str = Path.Combine(NamingHelper.RootFolder, "Data", "Platforms", NamingHelper.CoerceValidFileName(oldName) + ".xml");
					try
					{
						if (File.Exists(str))
						{
							File.Delete(str);
						}
					}
					catch (Exception exception1)
					{
						Exception exception = exception1;
						Root.Logging.PublishIgnoredException(exception, null);
					}
					foreach (Unbroken.ValtaLor.Windows.Data.Parent value1 in Root.DataManager.Parents.Values.Where<Unbroken.ValtaLor.Windows.Data.Parent>((Unbroken.ValtaLor.Windows.Data.Parent parent) => parent.ParentPlatformName == oldName))
					{
						value1.ParentPlatformName = newName;
					}
					foreach (Unbroken.ValtaLor.Windows.Data.Parent parent in Root.DataManager.Parents.Values.Where<Unbroken.ValtaLor.Windows.Data.Parent>((Unbroken.ValtaLor.Windows.Data.Parent p) => p.PlatformName == oldName))
					{
						parent.PlatformName = newName;
					}
				}
				// The flags and the save run even without a rename, so other edits made in the
				// dialog are still saved.
				Unbroken.ValtaLor.Windows.Data.DataManager.ParentsChanged = true;
				DataManagerBase.PlatformsChanged = true;
				Root.DataManager.Save(false);
				// LoadPlatforms changes the bound collection, so it runs on the dispatcher.
				Threading.Invoke(new Action(this.LoadPlatforms), DispatcherPriority.Input);
				waitCursor.Dispose();
				if (platformDetailsShown)
				{
					// The details pane is rebuilt for the same platform object, which now carries
					// any new name.
					App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(platformInfo.Platform, null, null);
				}
				return;
			}
			else if (platformDetailsShown)
			{
				App.MainViewModel.GameDetailsViewModel = new PlatformFiltersDetailsViewModel(platformInfo.Platform, null, null);
			}
		}

		private void PlatformGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			this.EditPlatform();
		}

		public class PlatformInfo
		{
			private readonly Unbroken.ValtaLor.Windows.Data.Platform _Platform;

			public int AssociatedGames
			{
				get
				{
					// Recounted on every read by scanning all games: games with a null platform
					// are skipped, and names match case-insensitively.
					return Root.DataManager.Games.Values.Count<GameBase>((GameBase def) => {
						if (def.Platform == null)
						{
							return false;
						}
						return def.Platform.Equals(this.Name, StringComparison.OrdinalIgnoreCase);
					});
				}
			}

			public string Folder
			{
				get
				{
					// The games folder path from GetGamesFolderPath(true), made relative by
					// FileHelper for display.
					return FileHelper.GetRelativePath(this.Platform.GetGamesFolderPath(true), null);
				}
			}

			public string Name
			{
				get
				{
					// Never null, so bindings and the name comparisons above get an empty string
					// instead.
					return this.Platform.Name ?? string.Empty;
				}
			}

			public Unbroken.ValtaLor.Windows.Data.Platform Platform
			{
				get
				{
					return this._Platform;
				}
			}

			public PlatformInfo(Unbroken.ValtaLor.Windows.Data.Platform platform)
			{
				this._Platform = platform;
			}
		}
	}
}
