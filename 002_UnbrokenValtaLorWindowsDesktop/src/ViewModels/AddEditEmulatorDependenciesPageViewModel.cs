/*
 * Lists the dependency files an emulator needs for one platform picked from the platforms page.
 * OnPageEnter rebuilds a sorted platform list and chooses a selection; setting SelectedPlatform
 * clears the ungrouped list and queues PopulateDependencies. That method asks the best emulator
 * controller for the platform's BIOS files, then on the dispatcher splits them into group wrappers
 * and individual wrappers and raises the change notifications. While the page is active, each
 * window activation clears the MD5 cache and refreshes every indicator so files changed outside
 * the application are picked up; leaving the page or saving removes that handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Caliburn.Micro;
using PlatformModel = Unbroken.ValtaLor.Windows.Desktop.ViewModels.AddEditEmulatorPlatformsPageViewModel.PlatformRecord;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddEditEmulatorDependenciesPageViewModel : AddEditEmulatorPageViewModelBase
    {
        private readonly string m_OpenToPlatform;
        private AddEditEmulatorViewModel m_RootModel;
        private PlatformModel m_SelectedPlatform;
        private bool m_LoadedInitialPlatform;
        private BindableCollection<EmulatorDependencies.DependencyGroupWrapper> m_GroupedDependencies;
        private BindableCollection<EmulatorDependencies.DependencyWrapper> m_IndividualDependencies;
        private BindableCollection<PlatformModel> m_Platforms;

        public BindableCollection<EmulatorDependencies.DependencyGroupWrapper> GroupedDependencies
        {
            get { return m_GroupedDependencies; }
            private set { m_GroupedDependencies = value; }
        }

        public BindableCollection<EmulatorDependencies.DependencyWrapper> IndividualDependencies
        {
            get { return m_IndividualDependencies; }
            private set { m_IndividualDependencies = value; }
        }

        public string PlatformLabel => Strings.LabelPlatformColon;

        public BindableCollection<PlatformModel> Platforms
        {
            get { return m_Platforms; }
            private set { m_Platforms = value; }
        }

		public PlatformModel SelectedPlatform
		{
			get { return m_SelectedPlatform; }
			set {
				// Setting the same platform again returns early, so no second population is
				// queued.
				if (value == m_SelectedPlatform)
					return;
				m_SelectedPlatform = value;
				NotifyOfPropertyChange(() => SelectedPlatform);
				// Emptied at once so files from the previous platform are not shown while the new
				// list is being built.
				IndividualDependencies?.Clear();
                Threading.Queue(OnPlatformSelected);
			}
		}
		public string NoFilesRequiredLabel => Strings.LabelNoDependencyFilesRequired;
		/// <summary>
		/// Visible only when both collections are null or empty.
		/// </summary>
		public Visibility NoFilesRequiredVisibility => GroupedDependencies?.Any() == true || IndividualDependencies?.Any() == true ? Visibility.Collapsed : Visibility.Visible;

		public AddEditEmulatorDependenciesPageViewModel(string openToPlatform = null) : base(Strings.LabelDependencyFiles)
        {
            m_OpenToPlatform = openToPlatform;
        }

        public override void OnFormLoad(AddEditEmulatorViewModel rootModel)
        {
            m_RootModel = rootModel;
        }

        public override void OnPageEnter()
        {
            var platformsPage = m_RootModel?.GetChild<AddEditEmulatorPlatformsPageViewModel>();
            if (platformsPage != null) {
                var lastPlatform = m_SelectedPlatform;
				// Sorted by platform name, then by core, with a null core sorting as an empty
				// string.
				Platforms = new BindableCollection<PlatformModel>(platformsPage.Platforms.OrderBy(r => r.PlatformName).ThenBy(r => r.Core ?? string.Empty));
				NotifyOfPropertyChange(() => Platforms);

				// The requested platform is applied only on the first entry, falling back to the
				// first platform if no name matches; later entries keep the previous selection
				// when it is still in the list, else take the first.
				if (!string.IsNullOrWhiteSpace(m_OpenToPlatform) && !m_LoadedInitialPlatform)
				{
					m_LoadedInitialPlatform = true;
					SelectedPlatform = Platforms.FirstOrDefault(i => i.PlatformName == m_OpenToPlatform) ?? Platforms.FirstOrDefault();
				}
				else
					SelectedPlatform = Platforms.Contains(lastPlatform) ? lastPlatform : Platforms.FirstOrDefault();

                // Subscribed on each entry; OnPageLeave and Save remove the handler.
                if (m_RootModel?.Window != null)
					m_RootModel.Window.Activated += Window_Activated;
			}
			else {
                Platforms?.Clear();
                SelectedPlatform = null;
            }
		}

        private void Window_Activated(object sender, EventArgs e)
        {
			if ((IndividualDependencies == null) && (GroupedDependencies == null))
				return;

			// Dropping cached hashes makes the indicator refresh read the files again rather than
			// reuse earlier results.
			EmulatorDependencies.ClearMd5Cache();

			if (IndividualDependencies != null)
				foreach (var d in IndividualDependencies)
					d.UpdateIndicator(hasChangedOnDisk: true);

			if (GroupedDependencies != null)
				foreach (var d in GroupedDependencies)
					d.UpdateIndicator();
		}

        public override void OnPageLeave()
        {
			if (m_RootModel?.Window != null)
				m_RootModel.Window.Activated -= Window_Activated;
		}

        public override void Save(Emulator emulator)
        {
			if (m_RootModel?.Window != null)
				m_RootModel.Window.Activated -= Window_Activated;
		}

        /// <summary>
        /// Example: core "snes9x" and command line "-f" give -L "cores\snes9x.dll" -f; a core with
        /// a null command line keeps only the -L part, its trailing space removed by Trim.
        /// </summary>
        private static string BuildDefaultCommandLine(string core, string commandLine)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(core))
                sb.Append($"-L \"cores\\{core}.dll\" ");
            if (commandLine != null)
                sb.Append(commandLine);
            return sb.ToString().Trim();
        }

        private void PopulateDependencies(PlatformModel platform)
        {
            // The selection is compared again after each slow step, so results for a platform the
            // user has since moved away from are discarded.
            if (platform == null || platform != m_SelectedPlatform)
                return;
			var platform_name = m_RootModel.GetChild<AddEditEmulatorDetailsPageViewModel>();
			var emulator_name = platform_name?.EmulatorName;
			if (string.IsNullOrWhiteSpace(emulator_name))
                return;

            // No controller for the emulator name means the lists stay as they are.
            var emu = Root.GetBestEmulatorController(emulator_name);
            if (emu == null)
                return;

			if (platform != m_SelectedPlatform)
				return;

			var applicationPath = platform_name.ApplicationPath;
            var commandLine = BuildDefaultCommandLine(platform?.Core, platform?.CommandLine);

			var biosFiles = emu.GetBiosFilesForPlatform(applicationPath, platform.PlatformName, commandLine);
			if (platform != m_SelectedPlatform)
				return;
			if (biosFiles == null)
				return;

			// The collections are built and announced inside Threading.Invoke at dispatcher Input
			// priority.
			Threading.Invoke(() =>
			{
				var groups = new List<EmulatorDependencies.DependencyGroupWrapper>();

				// Files with a group are gathered by group Id, and each wrapper takes its group
				// object from the first file in that group.
				var groupedDependencies = biosFiles.Where(i => i.ApplicableGroup != null).GroupBy(i => i.ApplicableGroup.Id);
				foreach (var gd in groupedDependencies)
				{
					var justFiles = gd.ToList();

					groups.Add(new EmulatorDependencies.DependencyGroupWrapper(
						applicationPath,
						justFiles.FirstOrDefault()?.ApplicableGroup,
						justFiles.ToArray()));
				}
				// Null rather than an empty collection when there are no groups;
				// NoFilesRequiredVisibility treats both the same.
				GroupedDependencies = groups.Any() ? new BindableCollection<EmulatorDependencies.DependencyGroupWrapper>(groups) : null;
				// Files without a group come first if required, then sorted by description.
				IndividualDependencies = new BindableCollection<EmulatorDependencies.DependencyWrapper>(
					biosFiles.Where(i => i.ApplicableGroup == null).OrderBy(i => i.Required ? 0 : 1).ThenBy(b => b.Description).Select(b => new EmulatorDependencies.DependencyWrapper(b, applicationPath, null)));


				NotifyOfPropertyChange(() => GroupedDependencies);
				NotifyOfPropertyChange(() => IndividualDependencies);
				NotifyOfPropertyChange(() => NoFilesRequiredVisibility);
				// Called directly so the new wrappers get their indicators right away instead of
				// waiting for the next activation.
				Window_Activated(null, null);
			}, System.Windows.Threading.DispatcherPriority.Input);
       }

        public override bool ValidateValues()
        {
            return true;
        }

        private void OnPlatformSelected()
        {
            PopulateDependencies(m_SelectedPlatform);
        }
    }
}
