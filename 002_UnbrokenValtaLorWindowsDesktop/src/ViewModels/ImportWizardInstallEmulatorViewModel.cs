using System;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

/// <summary>
/// Import wizard page: offers to install an emulator for the chosen platform, when an emulator controller can install one
/// that runs it and the library has no emulator set up for the platform yet. Skips itself otherwise.
/// </summary>
public class ImportWizardInstallEmulatorViewModel : WizardPageViewModelBase
{
    private bool _installEmulator;
    private EmulatorPlugin _controller;
    private string _platform;

    public ImportWizardInstallEmulatorViewModel()
    {
        ShowNextButton = false;
        CanInstallEmulator = true;
    }

    public string AbleToInstallEmulatorLabel => string.Format(CultureInfo.CurrentCulture, Strings.LabelAbleToInstallEmulator, _controller?.EmulatorName, _platform);

    public string InstallEmulatorLabel => string.Format(CultureInfo.CurrentCulture, Strings.LabelInstallVersionFormatEllipsis, _controller?.EmulatorName);

    public string DoNotInstallEmulatorLabel => Strings.LabelDoNotInstallRetroArchDesc;

    public bool CanInstallEmulator { get; private set; }

    /// <summary>Whether the user chose to install the emulator; choosing moves on to the next page.</summary>
    public bool InstallEmulator
    {
        get => _installEmulator;
        set
        {
            _installEmulator = value;
            Threading.Invoke(GoToNextPage, DispatcherPriority.Input);
        }
    }

    /// <summary>The controller that installs the emulator, when the user chose to install it; else null.</summary>
    public EmulatorPlugin Controller => _installEmulator && CanInstallEmulator ? _controller : null;

    public override void OnActivated()
    {
        var page = WizardViewModel?.GetPage<ImportWizardPlatformSelectViewModel>();
        _platform = !string.IsNullOrWhiteSpace(page?.ScrapeAs) ? page.ScrapeAs : page?.Platform;
        _controller = string.IsNullOrWhiteSpace(_platform) || HasEmulatorForPlatform(_platform)
            ? null
            : Root.EmulatorPlugins.FirstOrDefault(p => p.SupportsPlatform(_platform) && p.GetInstallableVersions().Any());

        if (_controller == null)
        {
            _installEmulator = false;
            CanInstallEmulator = false;
            WizardViewModel?.NextPage();
            return;
        }

        CanInstallEmulator = true;
        Title = string.Format(CultureInfo.CurrentCulture, Strings.LabelWouldYouLikeToInstallEmulator, _controller.EmulatorName);
        NotifyOfPropertyChange(() => AbleToInstallEmulatorLabel);
        NotifyOfPropertyChange(() => InstallEmulatorLabel);
    }

    public void SelectInstallEmulator() => InstallEmulator = true;

    public void SelectDoNotInstallEmulator() => InstallEmulator = false;

    public override bool Validate() => true;

    private static bool HasEmulatorForPlatform(string platform) =>
        Root.DataManager?.Emulators.Values.Any(e => e.Platforms.Any(p => string.Equals(p.Platform, platform, StringComparison.OrdinalIgnoreCase))) == true;

    private void GoToNextPage() => WizardViewModel?.NextPage();
}
