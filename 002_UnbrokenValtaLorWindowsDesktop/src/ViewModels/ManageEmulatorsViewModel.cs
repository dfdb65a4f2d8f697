/*
 * Lists the configured emulators in a grid, showing each one's version status, and lets the user
 * add, edit or delete entries in Root.DataManager. Each row is an EmulatorWrapper that looks up
 * the best emulator controller for its emulator and works out its version status, raising
 * PropertyChanged so the grid refreshes. Add and edit open AddEditEmulatorViewModel as a dialog;
 * on success they save the data manager, rebuild the list and reselect the row whose Emulator is
 * the dialog's instance. AttachView hooks the grid's double-click, which opens the editor, and its
 * right-click menu, which toggles skipping the version check for one row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Properties;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class ManageEmulatorsViewModel : ViewModelBase
	{
		public class EmulatorWrapper : INotifyPropertyChanged
		{
			/// <summary>
			/// Unknown is also the state left in place while a check is under way, when no
			/// controller or path exists, for MAME, and when no installable version is reported.
			/// </summary>
			public enum VersionStatuses
			{
				Unknown,
				UpdateRequired,
				UpdateNotRequired,
				VersionCheckSkipped
			}

			private readonly EmulatorPlugin m_Plugin;

			private bool m_SkipVersionCheck;

			private EmulatorControllerVersion m_LatestVersion;

			private string m_CurrentVersion;

			/// <summary>
			/// The pass-through properties read Emulator on each access, so they show edits made to
			/// the same instance.
			/// </summary>
			public string ApplicationPath => Emulator.ApplicationPath;

			public string CommandLine => Emulator.CommandLine;

			public string CurrentVersion
			{
				get
				{
					return m_CurrentVersion;
				}
				private set
				{
					m_CurrentVersion = value;
					OnPropertyChanged("CurrentVersion");
				}
			}

			public Emulator Emulator { get; }

			public bool SkipVersionCheck
			{
				get
				{
					return m_SkipVersionCheck;
				}
				set
				{
					// Re-running the check only on a real change keeps a repeated Checked event
					// from queueing redundant work.
					if (m_SkipVersionCheck != value)
					{
						m_SkipVersionCheck = value;
						// The choice is written onto the Emulator itself, but nothing here calls
						// DataManager.Save.
						Emulator.SkipVersionCheck = m_SkipVersionCheck;
						Threading.PriorityQueue(VerifyVersionInformation);
					}
				}
			}

			public VersionStatuses Status { get; private set; }

			public string StatusTooltip { get; private set; }

			public string Title => Emulator.Title;

			public event PropertyChangedEventHandler PropertyChanged;

			public EmulatorWrapper(Emulator emulator)
			{
				Emulator = emulator;
				m_Plugin = Root.GetBestEmulatorController(emulator);
				// A title containing "triforce" in any letter case counts as opted out, even when
				// the emulator's own flag is false.
				m_SkipVersionCheck = emulator?.SkipVersionCheck == true || emulator?.Title?.Contains("triforce", StringComparison.InvariantCultureIgnoreCase) == true;
				// The first status check is handed to Threading.PriorityQueue instead of being run
				// inside the constructor.
				Threading.PriorityQueue(VerifyVersionInformation);
			}

			protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
			{
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			private void VerifyVersionInformation()
			{
				// Status is reset first, so the grid shows a blank, unknown row until the plugin
				// answers.
				if (!m_SkipVersionCheck)
				{
					Status = VersionStatuses.Unknown;
					StatusTooltip = string.Empty;
					CurrentVersion = string.Empty;
					OnPropertyChanged("Status");
					OnPropertyChanged("StatusTooltip");
					OnPropertyChanged("CurrentVersion");
					if (m_Plugin == null || string.IsNullOrWhiteSpace(Emulator?.ApplicationPath))
					{
						return;
					}
					try
					{
						CurrentVersion = m_Plugin.GetCurrentVersion(Emulator.ApplicationPath);
						// For MAME only the current version is read, and Status stays Unknown.
						if (m_Plugin.EmulatorName == "MAME")
						{
							return;
						}
						// The first installable version is only tested for null; the update
						// decision itself comes from IsUpdateAvailable.
						m_LatestVersion = m_Plugin.GetInstallableVersions()?.FirstOrDefault();
						if (m_LatestVersion != null)
						{
							if (m_Plugin.IsUpdateAvailable(Emulator, out var _))
							{
								Status = VersionStatuses.UpdateRequired;
								StatusTooltip = string.Format(Strings.MessageThereAreUpdatesAvailableForEmulator, Title);
							}
							else
							{
								Status = VersionStatuses.UpdateNotRequired;
								StatusTooltip = string.Format(Strings.LabelYouAreOnTheLatestVersionOfEmulator, Title);
							}
							OnPropertyChanged("Status");
							OnPropertyChanged("StatusTooltip");
							// Without this branch CurrentVersion has already raised its own
							// notification through its setter, while Status stays Unknown.
							OnPropertyChanged("CurrentVersion");
						}
					}
					catch (Exception ex)
					{
						Status = VersionStatuses.Unknown;
						StatusTooltip = string.Empty;
						CurrentVersion = string.Empty;
						OnPropertyChanged("Status");
						OnPropertyChanged("StatusTooltip");
						OnPropertyChanged("CurrentVersion");
						Root.Logging?.PublishError(m_Plugin.EmulatorName + " emulator controller threw an exception getting version information");
						Root.Logging?.PublishIgnoredException(ex);
					}
				}
				else
				{
					Status = VersionStatuses.VersionCheckSkipped;
					CurrentVersion = string.Empty;
					StatusTooltip = Strings.LabelValtaLorShouldntCheckForUpdatesIndication;
					OnPropertyChanged("Status");
					OnPropertyChanged("StatusTooltip");
					OnPropertyChanged("CurrentVersion");
				}
			}
		}

		/// <summary>
		/// Guards against subscribing the grid handlers twice; it is set only once the grid is
		/// found, so a later AttachView can still hook it.
		/// </summary>
		private bool _DoneLoaded;

		private EmulatorWrapper m_SelectedEmulator;

		private Window _View;

		private readonly BindableCollection<EmulatorWrapper> _Emulators;

		public string AddLabel => Strings.LabelAddEllipsis;

		public string ApplicationPathHeaderLabel => Strings.LabelApplicationPathNoColon;

		public string CloseLabel => Strings.LabelCloseBare;

		public string CommandLineHeaderLabel => Strings.LabelDefaultCommandLineParameters;

		public string DeleteLabel => Strings.LabelDelete;

		public bool EditDeleteEnabled => SelectedEmulator != null;

		public string EditLabel => Strings.LabelEditEllipsis;

		public BindableCollection<EmulatorWrapper> Emulators => _Emulators;

		public EmulatorWrapper SelectedEmulator
		{
			get
			{
				return m_SelectedEmulator;
			}
			set
			{
				m_SelectedEmulator = value;
				// EditDeleteEnabled derives from the selection, so it is notified too, which
				// re-enables or disables the buttons.
				base.NotifyOfPropertyChange(() => SelectedEmulator);
				base.NotifyOfPropertyChange(() => EditDeleteEnabled);
			}
		}

		public string StatusHeaderLabel => Strings.FieldStatus;

		public string Title => Strings.LabelManageEmulators;

		public string TitleHeaderLabel => Strings.LabelName;

		public string VersionHeaderLabel => Strings.FieldVersion;

		public ManageEmulatorsViewModel()
		{
			_Emulators = new BindableCollection<EmulatorWrapper>();
			PopulateEmulators();
		}

		public void AddEmulator()
		{
			try
			{
				using (new WaitCursor())
				{
					AddEditEmulatorViewModel addEditEmulatorViewModel = new AddEditEmulatorViewModel((string)null, true);
					// GetValueOrDefault treats a null dialog result as cancel.
					if (new WindowManager().ShowDialog(addEditEmulatorViewModel).GetValueOrDefault())
					{
						Root.DataManager.Emulators.TryAdd(addEditEmulatorViewModel.Emulator.Id, addEditEmulatorViewModel.Emulator);
						Root.DataManager.Save();
						PopulateEmulators();
						// The wrappers were all rebuilt, so the new row is located by comparing
						// the underlying Emulator references.
						SelectedEmulator = Emulators.FirstOrDefault((EmulatorWrapper e) => e.Emulator == addEditEmulatorViewModel.Emulator);
					}
				}
			}
			catch (Exception ex)
			{
				Root.Logging.PublishIgnoredException(ex);
			}
		}

		public override void AttachView(object view, object context = null)
		{
			base.AttachView(view, context);
			_View = view as Window;
			if (view is ThemedWindow themedWindow)
			{
				themedWindow.MinMaxVisibility = Visibility.Collapsed;
			}
			if (!_DoneLoaded && view is DependencyObject)
			{
				// The grid is looked up by the name "EmulatorGrid"; if it is absent, the
				// double-click and context-menu features stay off.
				DataGrid dataGrid = LogicalTreeHelper.FindLogicalNode((DependencyObject)view, "EmulatorGrid") as DataGrid;
				if (dataGrid != null)
				{
					dataGrid.MouseDoubleClick += Grid_MouseDoubleClick;
					((FrameworkElement)dataGrid).ContextMenuOpening += Grid_ContextMenuOpening;
					_DoneLoaded = true;
				}
			}
		}

		public void Close()
		{
			_View?.Close();
		}

		public void DeleteEmulator()
		{
			if (SelectedEmulator == null)
			{
				return;
			}
			using (System.Windows.Forms.Cursors.WaitCursor)
			{
				if (MessageBoxManager.PromptYesNo(_View, Strings.MessageAreYouSureDeleteEmulator, MessageBoxResult.No) != MessageBoxResult.Yes)
				{
					return;
				}
				try
				{
					// The static EmulatorsChanged flag is raised before the removal, so it stays
					// set even if the removal or the save throws.
					DataManager.EmulatorsChanged = true;
					Root.DataManager.Emulators.TryRemove(SelectedEmulator.Emulator.Id, out Emulator _);
					Root.DataManager.Save();
					// Only the removed wrapper leaves the list; the other rows are not rebuilt, so
					// their version checks are not re-run.
					Emulators.Remove(SelectedEmulator);
					SelectedEmulator = null;
				}
				catch (Exception ex)
				{
					Root.Logging.PublishIgnoredException(ex);
				}
			}
		}

		public void EditEmulator()
		{
			if (SelectedEmulator == null)
			{
				return;
			}
			try
			{
				using (new WaitCursor())
				{
					AddEditEmulatorViewModel addEditEmulatorViewModel = new AddEditEmulatorViewModel(SelectedEmulator.Emulator);
					if (new WindowManager().ShowDialog(addEditEmulatorViewModel).GetValueOrDefault())
					{
						Root.DataManager.Emulators.TryAdd(addEditEmulatorViewModel.Emulator.Id, addEditEmulatorViewModel.Emulator);
						Root.DataManager.Save();
						PopulateEmulators();
						SelectedEmulator = Emulators.FirstOrDefault((EmulatorWrapper e) => e.Emulator == addEditEmulatorViewModel.Emulator);
					}
				}
			}
			catch (Exception ex)
			{
				Root.Logging.PublishIgnoredException(ex);
			}
		}

		private void Grid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// The row's wrapper comes from the DataContext of the element under the mouse; clicks
			// outside a row return without opening anything.
			if (!(e.OriginalSource is FrameworkElement element))
			{
				return;
			}
			EmulatorWrapper item = element.DataContext as EmulatorWrapper;
			if (item == null)
			{
				return;
			}
			// A fresh menu is built on each opening, so its check mark always shows the row's
			// current SkipVersionCheck.
			System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu
			{
				PlacementTarget = element,
				Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse
			};
			System.Windows.Controls.MenuItem value = new System.Windows.Controls.MenuItem
			{
				IsCheckable = true,
				IsChecked = item.SkipVersionCheck,
				Header = Strings.LabelDontCheckForUpdates
			};
			value.Checked += delegate
			{
				item.SkipVersionCheck = true;
			};
			value.Unchecked += delegate
			{
				item.SkipVersionCheck = false;
			};
			System.Windows.Controls.ItemCollection items = contextMenu.Items;
			System.Windows.RoutedEventArgs routedEventArgs = e;
			items.Add(value);
			// Marking the event handled stops any menu the grid itself defines from opening in
			// place of this one.
			routedEventArgs.Handled = true;
			contextMenu.IsOpen = true;
		}

		public void PopulateEmulators()
		{
			Emulators.Clear();
			// Entries whose Id equals the empty-Guid string are left out, and rows are sorted by
			// Title. Each new wrapper starts its own version check, so every repopulate re-checks
			// all emulators.
			Emulators.AddRange(Unbroken.ValtaLor.Windows.Root.DataManager.Emulators.Values.Where((Emulator e) => !e.Id.Equals(Guid.Empty.ToString())).OrderBy((Emulator emulator) => emulator.Title).Select((Emulator e) => new EmulatorWrapper(e)));
			// The list now holds only new wrapper objects, so any previous selection is cleared
			// here. Callers that need a row selected set it again afterwards.
			if (!Emulators.Contains(SelectedEmulator))
			{
				SelectedEmulator = null;
			}
		}

		private void Grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			EditEmulator();
		}
	}
}
