/*
 * Shows a wizard page asking whether to install RetroArch, but only when it applies to the
 * platform being imported. On activation the page skips itself in three cases: the earlier
 * emulator page could install an emulator, an existing emulator already looks like RetroArch by
 * title or executable name, or the local emulator catalog has no RetroArch entry supporting the
 * chosen platform. When it skips, it clears both flags and advances. Otherwise it refreshes the
 * platform label and waits. Either answer goes through the InstallRetroArch setter, which advances
 * the wizard, since no Next button is shown.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;
using Unbroken.ValtaLor.Windows.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class ImportWizardInstallRetroArchViewModel : WizardPageViewModelBase
{
    private bool _installRetroArch;
    private string _platform;
    private bool _canInstallRetroArch;
    public ImportWizardInstallRetroArchViewModel()
    {
        Title = Strings.LabelWouldYouLikeToInstallRetroArch;
        ShowNextButton = false;
        CanInstallRetroArch = true;
    }
    public string InstallRetroArchLabel => Strings.LabelInstallRetroArch;
    public string InstallRetroArchDescLabel => Strings.LabelInstallRetroArchDesc;
    public string DoNotInstallRetroArchLabel => Strings.LabelDoNotInstallRetroArch;
    public string DoNotInstallRetroArchDescLabel => Strings.LabelDoNotInstallRetroArchDesc;
    /// <summary>
    /// _platform is only set in OnActivated, so before activation the null argument formats as an
    /// empty platform name.
    /// </summary>
    public string AbleToInstallRetroArchLabel => string.Format(CultureInfo.CurrentCulture, Strings.LabelAbleToInstallRetroArch, _platform);
    public bool CanInstallRetroArch
    {
        get => _canInstallRetroArch;
        private set => _canInstallRetroArch = value;
    }
    public bool InstallRetroArch
    {
        get => _installRetroArch;
        set
        {
            _installRetroArch = value;
            // Any assignment, including false, requests NextPage through Threading.Invoke at Input
            // priority, so choosing an answer is what moves the wizard on.
            Threading.Invoke(GoToNextPage, DispatcherPriority.Input);
        }
    }
    public override void OnActivated()
    {
        // not asked again when the page before offered to install an emulator for the platform
        if (WizardViewModel?.GetPage<ImportWizardInstallEmulatorViewModel>()?.CanInstallEmulator != true && !Root.DataManager.Emulators.Values.Any(e => e.Title?.Contains("retroarch", StringComparison.OrdinalIgnoreCase) == true || e.ApplicationPath?.EndsWith("retroarch.exe", StringComparison.OrdinalIgnoreCase) == true))
        {
            var platform = LocalDbWindows.GetEmulators().FirstOrDefault(e => e.Name?.Equals("RetroArch", StringComparison.OrdinalIgnoreCase) == true);
            if (platform == null)
            {
                // The backing field is written directly so the setter's own NextPage request isn't
                // added to the explicit one below.
                _installRetroArch = false;
                CanInstallRetroArch = false;
                WizardViewModel?.NextPage();
            }
            else
            {
                var page = WizardViewModel?.GetPage<ImportWizardPlatformSelectViewModel>();
                // A non-blank ScrapeAs wins over the raw platform name; for example ScrapeAs
                // "Nintendo 64" with Platform "N64 Hacks" is checked as "Nintendo 64".
                _platform = !string.IsNullOrWhiteSpace(page?.ScrapeAs) ? page.ScrapeAs : page?.Platform;
                var platforms = platform.Platforms;
                // The match is case-insensitive, so "nintendo 64" in the catalog matches "Nintendo
                // 64".
                if (platforms.Any(IsMatchingPlatform))
                {
                    NotifyOfPropertyChange(() => AbleToInstallRetroArchLabel);
                }
                else
                {
                    _installRetroArch = false;
                    CanInstallRetroArch = false;
                    WizardViewModel?.NextPage();
                }
            }
        }
        else
        {
            _installRetroArch = false;
            CanInstallRetroArch = false;
            WizardViewModel?.NextPage();
        }
    }

    public override void OnCancelled() { }

    public override void OnDeactivated() { }

    public void SelectInstallRetroArch() => InstallRetroArch = true;

    public void SelectDoNotInstallRetroArch() => InstallRetroArch = false;

    public override bool Validate() => true;
    private void GoToNextPage() => WizardViewModel?.NextPage();

    /// <summary>
    /// Catalog entries with a null Platform never match.
    /// </summary>
    private bool IsMatchingPlatform(LocalDbEmulatorPlatform reference) => reference.Platform?.Equals(_platform, StringComparison.OrdinalIgnoreCase) == true;
}
