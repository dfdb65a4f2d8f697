/*
 * Wizard page that finds the BIOS and other dependency files an emulator needs for the platform
 * picked earlier in the import wizard, and checks whether they are present. On activation it reads
 * the platform from the platform-select page and resolves an emulator controller, first from the
 * install-emulator page and otherwise from the emulator page. It then asks that controller for the
 * platform's BIOS files and splits them into required groups and required ungrouped files. While
 * the page stays active, each activation of the wizard window re-checks the files and may advance
 * automatically. Validate asks the user before moving on with files missing, and
 * GetBiosFilesToCopy hands on the files the user picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using MessageBoxResult = Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls.MessageBoxResult;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
	public class ImportWizardEmulatorBiosViewModel : WizardPageViewModelBase
	{
		/// <summary>
		/// The delegate is stored rather than called here, so BackType is worked out again on every
		/// activation.
		/// </summary>
		public ImportWizardEmulatorBiosViewModel(Func<Type> backTypeFunc)
		{
			m_BackTypeFunc = backTypeFunc;
		}

		/// <summary>
		/// Stays null, not empty, when the controller reports no required group.
		/// </summary>
		public BindableCollection<EmulatorDependencies.DependencyGroupWrapper> GroupedDependencies
		{
			get => m_GroupedDependencies;
			private set => m_GroupedDependencies = value;
		}

		public BindableCollection<EmulatorDependencies.DependencyWrapper> IndividualDependencies
		{
			get => m_IndividualDependencies;
			private set => m_IndividualDependencies = value;
		}

		/// <summary>
		/// The setter always notifies and re-runs UpdateDependencies, even when the value is
		/// unchanged, so browsing to the same folder again still re-checks the files.
		/// </summary>
		public string BiosFileLocation
		{
			get => m_BiosFileLocation;
			set
			{
				m_BiosFileLocation = value;
				NotifyOfPropertyChange(() => BiosFileLocation);
				UpdateDependencies();
			}
		}

		public string BiosRequiredLabel
		{
			get => m_BiosRequiredLabel;
			set
			{
				if (m_BiosRequiredLabel == value)
					return;
				m_BiosRequiredLabel = value;
				NotifyOfPropertyChange(() => BiosRequiredLabel);
			}
		}

		public string BrowseLabel => Strings.LabelBrowseEllipsis;

		/// <summary>
		/// A new command instance is created on each read; picking a folder routes to
		/// DoBrowseFolder.
		/// </summary>
		public ICommand BrowseFolderCommand => new BrowseFolderCommand(DoBrowseFolder, null);

		public string BrowseFolderLabel => Strings.LabelBrowseEllipsis;

		/// <summary>
		/// Collapsed by default and only shown when no emulator application path is known, so the
		/// user must point to a folder.
		/// </summary>
		public Visibility BrowseFolderVisibility
		{
			get => m_BrowseFolderVisibility;
			private set => m_BrowseFolderVisibility = value;
		}

		public bool CanSkipPage
		{
			get => m_CanSkipPage;
			private set => m_CanSkipPage = value;
		}

		/// <summary>
		/// Maps each grouped or individual dependency that has a non-blank TempFileLocation to that
		/// location; returns an empty dictionary when neither collection exists.
		/// </summary>
		public Dictionary<EmulatorBiosFile, string> GetBiosFilesToCopy()
		{
			var dict = new Dictionary<EmulatorBiosFile, string>();

			if (GroupedDependencies != null)
			{
				foreach (var group in GroupedDependencies)
				{
					foreach (var dep in group.Items)
					{
						if (!string.IsNullOrWhiteSpace(dep.TempFileLocation))
							dict.Add(dep.Bios, dep.TempFileLocation);
					}
				}
			}

			if (IndividualDependencies != null)
			{
				foreach (var dep in IndividualDependencies)
				{
					if (!string.IsNullOrWhiteSpace(dep.TempFileLocation))
						dict.Add(dep.Bios, dep.TempFileLocation);
				}
			}

			return dict;
		}

		public override void OnActivated()
		{
			// BackType is refreshed on each activation because the earlier pages may have changed.
			BackType = m_BackTypeFunc?.Invoke();

			var platformSelectViewModel = WizardViewModel.GetPage<ImportWizardPlatformSelectViewModel>();
			// A non-blank ScrapeAs overrides Platform: Platform "A" with ScrapeAs "B" gives "B",
			// and ScrapeAs "" gives "A".
			var platform = string.IsNullOrWhiteSpace(platformSelectViewModel?.ScrapeAs)
				? platformSelectViewModel?.Platform
				: platformSelectViewModel.ScrapeAs;

			if (string.IsNullOrWhiteSpace(platform))
			{
				WizardViewModel.NextPage();
				return;
			}

			Title = Strings.LabelMissingDependencyFiles;

			FindDependencies(platform);

			// This handler is removed in OnDeactivated and OnCancelled, or by the handler itself
			// once this page is no longer active.
			WizardViewModel.Window.Activated += RefindDependenciesWhenActivated;
		}

		private void FindDependencies(string platform)
		{
			if (string.IsNullOrWhiteSpace(platform))
			{
				WizardViewModel.NextPage();
				return;
			}

			// A controller from the install-emulator page leaves emulatorApplicationPath null,
			// which switches the page into browse-to-folder mode below.
			var emulatorPlugin = WizardViewModel.GetPage<ImportWizardInstallEmulatorViewModel>()?.Controller;
			string emulatorApplicationPath = null;
			string commandLine = null;

			if (emulatorPlugin == null)
			{
				var emulator = WizardViewModel.GetPage<ImportWizardEmulatorViewModel>()?.Emulator;
				if (emulator == null)
				{
					WizardViewModel.NextPage();
					return;
				}

				emulatorApplicationPath = emulator.ApplicationPath;
				// Sorting default entries first makes FirstOrDefault prefer the default command
				// line when several entries match the platform.
				var emulatorPlatform = emulator.Platforms.OrderBy(p => p.IsDefault ? 0 : 1)
					.FirstOrDefault(p => p.Platform == platform);

				if (emulatorPlatform != null)
					commandLine = emulatorPlatform.CommandLine;

				emulatorPlugin = Root.GetBestEmulatorController(emulator, platform);

				if (emulatorPlugin == null)
				{
					WizardViewModel.NextPage();
					return;
				}
			}

			if (emulatorApplicationPath == null)
			{
				BrowseFolderVisibility = Visibility.Visible;
				NotifyOfPropertyChange(nameof(BrowseFolderVisibility));
				BiosRequiredLabel = Strings.LabelImportWizardMissingDependenciesBrowseToFolder;
			}
			else
			{
				BiosRequiredLabel = Strings.LabelImportWizardMissingDependencies;
			}

			var biosFiles = emulatorPlugin.GetBiosFilesForPlatform(emulatorApplicationPath, platform, commandLine);

			// A null list from the controller means nothing can be checked, so the page is
			// skipped.
			if (biosFiles == null)
			{
				CanSkipPage = true;
				WizardViewModel.NextPage();
				return;
			}

			// The collections are built and compared on the UI dispatcher at Input priority.
			Threading.Invoke(() =>
			{
				// Only files in groups marked IsGroupRequired are kept, one wrapper per group Id,
				// with the group object taken from the first file.
				var groupedDependencies = biosFiles.Where(i => i.ApplicableGroup != null && i.ApplicableGroup.IsGroupRequired)
					.GroupBy(i => i.ApplicableGroup.Id).ToArray();

				var wrappers = new List<EmulatorDependencies.DependencyGroupWrapper>();
				foreach (var grouping in groupedDependencies)
				{
					var group = new List<EmulatorBiosFile>();
					group.AddRange(grouping);

					wrappers.Add(new EmulatorDependencies.DependencyGroupWrapper(emulatorApplicationPath, group.FirstOrDefault()?.ApplicableGroup, group.ToArray()));
				}

				GroupedDependencies = wrappers.Any() ? new BindableCollection<EmulatorDependencies.DependencyGroupWrapper>(wrappers) : null;

				// Ungrouped files are kept only if Required and are sorted by Description;
				// optional files and files in non-required groups are dropped.
				IndividualDependencies = new BindableCollection<EmulatorDependencies.DependencyWrapper>(
					biosFiles.Where(b => b.ApplicableGroup == null && b.Required).OrderBy(b => b.Description)
						.Select(b => new EmulatorDependencies.DependencyWrapper(b, emulatorApplicationPath, null)));

				NotifyOfPropertyChange(() => GroupedDependencies);
				NotifyOfPropertyChange(() => IndividualDependencies);
				UpdateDependencies();

				// Advance when nothing is needed; with a known application path, also advance when
				// every group and file is satisfied; with no path the user must browse, so the
				// page never skips itself.
				CanSkipPage = (GroupedDependencies?.Count ?? 0) == 0 && (IndividualDependencies?.Count ?? 0) == 0;

				if (CanSkipPage)
					WizardViewModel.NextPage();
				else if (!string.IsNullOrWhiteSpace(emulatorApplicationPath))
				{
					CanSkipPage = GroupedDependencies?.Any(g => !g.IsSatisfied) != true &&
						IndividualDependencies?.Any(d => !d.IsSatisfied) != true;

					if (CanSkipPage)
						WizardViewModel.NextPage();
				}
				else
					CanSkipPage = false;
			}, System.Windows.Threading.DispatcherPriority.Input);
		}

		private void RefindDependenciesWhenActivated(object sender, EventArgs e)
		{
			// The subscription removes itself once another page is active, so later activations of
			// the window leave this page alone.
			if (WizardViewModel.ActivePageViewModel != this)
			{
				WizardViewModel.Window.Activated -= RefindDependenciesWhenActivated;
				return;
			}

			// Re-checks the files, for example after the user copied BIOS files in another window
			// and came back.
			UpdateDependencies();

			var emulatorPlugin = WizardViewModel.GetPage<ImportWizardInstallEmulatorViewModel>()?.Controller;
			string emulatorApplicationPath = null;

			if (emulatorPlugin == null)
			{
				var emulator = WizardViewModel.GetPage<ImportWizardEmulatorViewModel>()?.Emulator;
				if (emulator != null)
					emulatorApplicationPath = emulator.ApplicationPath;
			}

			// Same skip rules as in FindDependencies, with the application path worked out again.
			CanSkipPage =
				(GroupedDependencies?.Count ?? 0) == 0 &&
				(IndividualDependencies?.Count ?? 0) == 0;

			if (CanSkipPage)
				WizardViewModel.NextPage();
			else if (!string.IsNullOrWhiteSpace(emulatorApplicationPath))
			{
				CanSkipPage = GroupedDependencies?.Any(g => !g.IsSatisfied) != true &&
				              IndividualDependencies?.Any(d => !d.IsSatisfied) != true;

				if (CanSkipPage)
					WizardViewModel.NextPage();
			}
			else
				CanSkipPage = false;
		}

		public override void OnCancelled()
		{
			if (WizardViewModel?.Window != null)
				WizardViewModel.Window.Activated -= RefindDependenciesWhenActivated;
		}

		public override void OnDeactivated()
		{
			if (WizardViewModel?.Window != null)
				WizardViewModel.Window.Activated -= RefindDependenciesWhenActivated;
		}

		private void UpdateDependencies()
		{
			if (IndividualDependencies == null && GroupedDependencies == null)
				return;

			// Clearing the MD5 cache makes files that changed on disk get hashed again instead of
			// using stale results.
			EmulatorDependencies.ClearMd5Cache();

			if (IndividualDependencies != null)
			{
				foreach (var dependency in IndividualDependencies)
					dependency.UpdateIndicator(!string.IsNullOrWhiteSpace(m_BiosFileLocation) ? m_BiosFileLocation : null, true);
			}

			if (GroupedDependencies != null)
			{
				foreach (var group in GroupedDependencies)
					group.UpdateIndicator(string.IsNullOrWhiteSpace(m_BiosFileLocation) ? null : m_BiosFileLocation);
			}
		}

		public override bool Validate()
		{
			UpdateDependencies();

			var emulatorPlugin = WizardViewModel.GetPage<ImportWizardInstallEmulatorViewModel>()?.Controller;
			string emulatorApplicationPath = null;

			if (emulatorPlugin == null)
			{
				var emulator = WizardViewModel.GetPage<ImportWizardEmulatorViewModel>()?.Emulator;
				if (emulator != null)
					emulatorApplicationPath = emulator.ApplicationPath;
			}

			CanSkipPage = (GroupedDependencies?.Count ?? 0) == 0 && (IndividualDependencies?.Count ?? 0) == 0;
			if (!CanSkipPage)
			{
				if (!string.IsNullOrWhiteSpace(emulatorApplicationPath))
				{
					CanSkipPage = GroupedDependencies?.Any(g => !g.IsSatisfied) != true &&
						IndividualDependencies?.Any(d => !d.IsSatisfied) != true;
				}
				else
					CanSkipPage = false;

				// All groups and files satisfied lets the page pass whatever CanSkipPage holds;
				// otherwise the user is asked, with No as the default, and any answer but No
				// proceeds.
				if (GroupedDependencies?.Any(g => !g.IsSatisfied) != true && IndividualDependencies?.Any(d => !d.IsSatisfied) != true)
					return true;

				var shouldUseBadBios = MessageBoxManager.PromptYesNo(Strings.MessageMissingDependenciesStillShouldProceed, MessageBoxResult.No);
				return shouldUseBadBios != MessageBoxResult.No;
			}

			return true;
		}

		private void DoBrowseFolder(string initialPath)
		{
			// Goes through the property so the new folder triggers a re-check at once.
			BiosFileLocation = initialPath;
		}

		private readonly Func<Type> m_BackTypeFunc;
		private string m_BiosFileLocation;
		private string m_BiosRequiredLabel;
		private BindableCollection<EmulatorDependencies.DependencyGroupWrapper> m_GroupedDependencies;
		private BindableCollection<EmulatorDependencies.DependencyWrapper> m_IndividualDependencies;
		/// <summary>
		/// Starts collapsed until FindDependencies finds no application path.
		/// </summary>
		private Visibility m_BrowseFolderVisibility = Visibility.Collapsed;
		private bool m_CanSkipPage;
	}
}
