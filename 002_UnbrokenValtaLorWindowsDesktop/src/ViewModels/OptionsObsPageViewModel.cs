/*
 * Backs an options page that edits four settings (an executable path, a recordings folder and two
 * flags). The constructor copies them from Root.DataManager.Settings, the bound properties hold
 * the user's edits, and only Save writes them back. The Browse methods open pickers seeded from
 * the current value and store the choice as a path passed through FileHelper.GetRelativePath.
 * AttachView looks up two named text boxes in the view, turning either flag on hands a
 * focus-and-select of the matching box to Threading.Invoke, and Dispose drops those references.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class OptionsObsPageViewModel : OptionsPageViewModelBase
	{
		private string _obsExePath;
		private string _obsRecordingsFolder;
		private bool _startObsWithGames;
		private TextBox _obsRecordingsFolderTextBox;
		private TextBox _obsExePathTextBox;
		private bool _autoAddObsRecordings;

		public OptionsObsPageViewModel(string title)
			: base(title)
		{
			// Assigning through the properties rather than the fields raises a change notification
			// for each loaded value.
			ObsExePath = Root.DataManager.Settings.ObsExePath;
			ObsRecordingsFolder = Root.DataManager.Settings.ObsRecordingsFolder;
			AutoAddObsRecordings = Root.DataManager.Settings.AutoAddObsRecordings;
			StartObsWithGames = Root.DataManager.Settings.StartObsWithGames;
		}

		public string ObsStudioAvailableHereLabel => Strings.LabelObsStudioAvailableHere;
		public string ObsStudioTutorialLabel => Strings.LabelObsStudioTutorial;
		public string AutoAddObsRecordingsLabel => Strings.LabelAutoAddObsRecordings;
		public string ObsRecordingsFolderLabel => Strings.LabelObsRecordingsFolder;
		public string ObsExecutablePathLabel => Strings.LabelObsExecutablePath;
		public string AutoStartObsLabel => Strings.LabelAutoStartObs;
		public string BrowseLabel => Strings.LabelBrowseEllipsis;

		public string ObsExePath
		{
			get { return _obsExePath; }
			set
			{
				// Setting the same string again returns without a notification, so a binding that
				// writes back an unchanged value does not re-fire.
				if (value != _obsExePath)
				{
					_obsExePath = value;
					NotifyOfPropertyChange(() => ObsExePath);
				}
			}
		}

		public string ObsRecordingsFolder
		{
			get { return _obsRecordingsFolder; }
			set
			{
				if (value == _obsRecordingsFolder)
				{
					return;
				}

				_obsRecordingsFolder = value;
				NotifyOfPropertyChange(() => ObsRecordingsFolder);
			}
		}

		public bool AutoAddObsRecordings
		{
			get { return _autoAddObsRecordings; }
			set
			{
				if (value == _autoAddObsRecordings)
				{
					return;
				}

				_autoAddObsRecordings = value;
				NotifyOfPropertyChange(() => AutoAddObsRecordings);
				// Only a change to true moves focus, so the folder box is selected for typing
				// right after the option is enabled; turning it off leaves focus alone.
				if (value)
				{
					Threading.Invoke(new Action(FocusRecordingsFolderTextBox), System.Windows.Threading.DispatcherPriority.Input);
				}
			}
		}

		public bool StartObsWithGames
		{
			get { return _startObsWithGames; }
			set
			{
				if (value == _startObsWithGames)
				{
					return;
				}

				_startObsWithGames = value;
				NotifyOfPropertyChange(() => StartObsWithGames);
				// Same pattern as AutoAddObsRecordings, but it focuses the executable-path box.
				if (value)
				{
					Threading.Invoke(new Action(FocusExePathTextBox), System.Windows.Threading.DispatcherPriority.Input);
				}
			}
		}

		/// <summary>
		/// Copies all four values to the settings object; the settings are not touched until this
		/// runs.
		/// </summary>
		public override void Save()
		{
			Root.DataManager.Settings.ObsExePath = ObsExePath;
			Root.DataManager.Settings.ObsRecordingsFolder = ObsRecordingsFolder;
			Root.DataManager.Settings.StartObsWithGames = StartObsWithGames;
			Root.DataManager.Settings.AutoAddObsRecordings = AutoAddObsRecordings;
		}

		public void BrowseRecordingsFolder()
		{
			// A blank value, or one whose full path is not an existing directory, falls back to
			// the user's Videos folder. For example, a saved folder that has since been deleted
			// opens the picker in Videos.
			var suggestedPath = string.IsNullOrWhiteSpace(ObsRecordingsFolder)
													|| !Directory.Exists(FileHelper.GetFullPath(ObsRecordingsFolder))
								? Environment.GetFolderPath(Environment.SpecialFolder.MyVideos)
								: FileHelper.GetFullPath(ObsRecordingsFolder);

			var dialog = new CommonOpenFileDialog
			{
				Title = Strings.LabelSelectFolder,
				IsFolderPicker = true,
				AddToMostRecentlyUsedList = false,
				AllowNonFileSystemItems = false,
				EnsureFileExists = true,
				EnsurePathExists = true,
				EnsureReadOnly = false,
				EnsureValidNames = true,
				Multiselect = false,
				ShowPlacesList = true,

				InitialDirectory = suggestedPath,
				DefaultDirectory = suggestedPath,
			};

			// The owner is the one active application window, or null if none is active; only an
			// OK result changes the property.
			if (dialog.ShowDialog(Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)) == CommonFileDialogResult.Ok)
			{
				// The chosen folder is stored in relative form, and the reads above turn it back
				// into a full path with FileHelper.GetFullPath.
				ObsRecordingsFolder = FileHelper.GetRelativePath(dialog.FileName);
			}
		}

		public void BrowseExecutablePath()
		{
			// Only an existing file seeds the dialog; otherwise initialPath is null and the first
			// dialog variant is used.
			var initialPath = string.IsNullOrWhiteSpace(ObsExePath)
							  || !File.Exists(FileHelper.GetFullPath(ObsExePath))
				? null
				: FileHelper.GetFullPath(ObsExePath);

			// With no usable path the dialog opens in Program Files with no preselected name;
			// otherwise it opens in the file's own folder with that file name filled in.
			var dialog = string.IsNullOrEmpty(initialPath)
							  ? new OpenFileDialog
							  {
								  Filter = "OBS EXE Files (obs*.exe)|obs*.exe",
								  Multiselect = false,
								  InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
							  }
							  : new OpenFileDialog
							  {
								  Filter = "OBS EXE Files (obs*.exe)|obs*.exe",
								  Multiselect = false,
								  InitialDirectory = Path.GetDirectoryName(initialPath) ?? string.Empty,
								  FileName = Path.GetFileName(initialPath),
							  };

			// ShowDialog returns a nullable bool, and GetValueOrDefault treats both null and false
			// as a cancel.
			if (dialog.ShowDialog().GetValueOrDefault())
			{
				ObsExePath = FileHelper.GetRelativePath(dialog.FileName);
			}
		}

		public override void AttachView(object view, object context = null)
		{
			base.AttachView(view, context);

			// If the view is not a UserControl whose Content is a FrameworkElement, the text-box
			// fields stay null and the focus helpers do nothing.
			if (!(View is System.Windows.Controls.UserControl viewControl)) return;

			if (!(viewControl.Content is FrameworkElement viewContents)) return;

			_obsRecordingsFolderTextBox = viewContents.FindName("ObsRecordingsFolderTextBox") as TextBox;
			_obsExePathTextBox = viewContents.FindName("ObsExePathTextBox") as TextBox;
		}

		protected override void Dispose(bool disposing)
		{
			// The control references are cleared before base disposal, so this object no longer
			// holds the view's text boxes.
			_obsRecordingsFolderTextBox = null;
			_obsExePathTextBox = null;
			base.Dispose(disposing);
		}

		private void FocusRecordingsFolderTextBox()
		{
			// Focus followed by SelectAll means the next keystrokes replace the existing text.
			_obsRecordingsFolderTextBox?.Focus();
			_obsRecordingsFolderTextBox?.SelectAll();
		}

		private void FocusExePathTextBox()
		{
			_obsExePathTextBox?.Focus();
			_obsExePathTextBox?.SelectAll();
		}
	}
}
