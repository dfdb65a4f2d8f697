/*
 * Drives the wizard page where the user names the platform being imported and, optionally, a
 * scrape-as platform. Later pages read Platform and ScrapeAs from it. The constructor fills the
 * platform list from the data manager and the scrape-as list from sorted LocalDb platform names,
 * headed by an empty entry. Setting Platform looks up a stored ScrapeAs for that name. The
 * scrape-as choice is hidden and read back as empty whenever the platform is already a LocalDb
 * name. On activation an unchanged or blank platform is guessed from the first import location's
 * folder name. The combo box is focused after a short delay, and Validate requires a non-blank
 * platform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public class ImportWizardPlatformSelectViewModel : WizardPageViewModelBase
{
    private bool _showDefaultPlatforms;

    private ComboBox _platformsBox;
    private string _platform;
    private string _scrapeAs;
    /// <summary>
    /// Lets OnActivated tell whether the user has changed the platform since construction.
    /// </summary>
    private readonly string _initialPlatform;
    private readonly RomImportLocationSelectViewModel _romImportLocationSelectViewModel;
    private readonly BindableCollection<string> _platforms;
    private readonly BindableCollection<string> _scrapeAsPlatforms;
    public ImportWizardPlatformSelectViewModel(string platform, RomImportLocationSelectViewModel romImportLocationSelectViewModel)
        : this(platform) => _romImportLocationSelectViewModel = romImportLocationSelectViewModel;

    public ImportWizardPlatformSelectViewModel(string platform)
    {
        Title = Strings.LabelWhatPlatformAreYouImporting;
        // Must be set before PopulatePlatforms, which reads ShowDefaultPlatforms to pick the
        // source list.
        _showDefaultPlatforms = true;
        _platform = platform?.Trim() ?? string.Empty;
        _initialPlatform = _platform;
        _platforms = new BindableCollection<string>();

        PopulatePlatforms();

        _scrapeAsPlatforms = new BindableCollection<string>();
        // The leading empty entry lets the user choose no scrape-as platform.
        ScrapeAsPlatforms.Add(string.Empty);
        foreach (var scrapeAs in LocalDb.GetPlatforms().OrderBy(p => p.Name))
        {
            if (!string.IsNullOrWhiteSpace(scrapeAs.Name))
            {
                ScrapeAsPlatforms.Add(scrapeAs.Name.Trim());
            }
        }

        if (!string.IsNullOrWhiteSpace(platform))
        {
            var dbPlatform = Root.DataManager?.GetPlatformByName(platform);
            if (!string.IsNullOrWhiteSpace(dbPlatform?.ScrapeAs))
            {
                // The stored value is matched case-insensitively to the list's spelling; if it
                // isn't in the list, ScrapeAs becomes empty.
                ScrapeAs = ScrapeAsPlatforms.FirstOrDefault(sp => sp.Equals(dbPlatform.ScrapeAs, StringComparison.InvariantCultureIgnoreCase));
            }
        }
    }

    public string Platform
    {
        get => _platform;
        set
        {
            _platform = value?.Trim() ?? string.Empty;

            // set scrape as if we know it
            var dbPlatform = Root.DataManager?.GetPlatformByName(_platform);
            var scrapeAs = dbPlatform?.ScrapeAs ?? string.Empty;
            if (!string.IsNullOrWhiteSpace(scrapeAs))
            {
                ScrapeAs = scrapeAs;
            }
            else
            {
                // Without a stored ScrapeAs, the current choice is kept for unknown names and
                // cleared for names that are LocalDb platforms. Contains is case-sensitive, so
                // "snes" doesn't count as a match for "SNES".
                ScrapeAs = !ScrapeAsPlatforms.Contains(_platform) ? _scrapeAs : string.Empty;
            }

            NotifyOfPropertyChange(() => Platform);
            NotifyOfPropertyChange(() => ScrapeAsVisibility);
        }
    }

    public string PlatformLabel => Strings.LabelWhatPlatformAreYouImporting;
    public BindableCollection<string> Platforms => _platforms;

    public string ScrapeAs
    {
        // While the choice is collapsed, readers get empty even if _scrapeAs still holds a value.
        get => ScrapeAsVisibility != Visibility.Visible ? string.Empty : _scrapeAs;
        set
        {
            _scrapeAs = value?.Trim() ?? string.Empty;
            NotifyOfPropertyChange(() => ScrapeAs);
        }
    }

    public string ScrapeAsLabel => Strings.LabelScrapeAsColon;

    public BindableCollection<string> ScrapeAsPlatforms => _scrapeAsPlatforms;

    public Visibility ScrapeAsVisibility => ScrapeAsPlatforms.Contains(_platform) ? Visibility.Collapsed : Visibility.Visible;

    public bool ShowDefaultPlatforms
    {
        get => _showDefaultPlatforms;
        set
        {
            // Unchanged values return early, so the list isn't rebuilt needlessly.
            if (_showDefaultPlatforms == value)
            {
                return;
            }

            // The selection is saved before the list is rebuilt and assigned back afterwards,
            // which also recomputes ScrapeAs.
            var selectedPlatform = _platform;
            _showDefaultPlatforms = value;
            NotifyOfPropertyChange(() => ShowDefaultPlatforms);
            PopulatePlatforms();
            Platform = selectedPlatform;
        }
    }

    public string ShowDefaultPlatformsLabel => Strings.LabelShowDefaultPlatforms;

    public override void AttachView(object view, object context = null)
    {
        base.AttachView(view, context);

        if (view is DependencyObject viewDependencyObject)
        {
            // The combo box is found by name in the view's logical tree; if it isn't there, the
            // focus calls do nothing.
            if ((LogicalTreeHelper.FindLogicalNode(viewDependencyObject, "PlatformsBox") is ComboBox comboBox))
            {
                _platformsBox = comboBox;
                // DelayFocusAfterAttach waits 100 ms, then sets focus through Threading.Invoke at
                // Input priority.
                Threading.Queue(DelayFocusAfterAttach);
            }
        }
    }

    public override void OnActivated()
    {
        // The platform is only guessed when the user hasn't changed it or it is blank.
        if (_platform == _initialPlatform || string.IsNullOrWhiteSpace(_platform))
        {
            var firstLocation = _romImportLocationSelectViewModel?.Locations?.FirstOrDefault();
            if (!string.IsNullOrWhiteSpace(firstLocation))
            {
                try
                {
                    // A directory contributes its own name and a file its parent folder's name, so
                    // both "C:\Roms\SNES" and "C:\Roms\SNES\game.sfc" give "SNES".
                    var testDir = File.GetAttributes(firstLocation).HasFlag(FileAttributes.Directory)
                        ? Path.GetFileName(firstLocation)
                        : Path.GetFileName(Path.GetDirectoryName(firstLocation));
                    var validPlatform = LocalDb.GetValidPlatformName(testDir, false);
                    if (!string.IsNullOrWhiteSpace(validPlatform))
                    {
                        // The field is assigned directly, bypassing the setter, so ScrapeAs isn't
                        // looked up here.
                        _platform = validPlatform;
                    }
                    else if (!string.IsNullOrWhiteSpace(testDir))
                    {
                        // As a fallback, the first LocalDb platform whose name occurs in the
                        // folder name, ignoring case, is used, in the order GetPlatforms returns.
                        foreach (var platform in LocalDb.GetPlatforms())
                        {
                            if (testDir.Contains(platform.Name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                _platform = platform.Name;
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A missing path makes GetAttributes throw; the error is logged as ignored and
                    // the platform stays unchanged.
                    Root.Logging.PublishIgnoredException(e);
                }

                NotifyOfPropertyChange(() => Platform);
            }
        }

        Threading.Queue(DelayFocusAfterActivate);
    }

    public override void OnCancelled() { }

    public override void OnDeactivated() { }

    public void PopulatePlatforms()
    {
        var platforms = !ShowDefaultPlatforms
            ? Root.DataManager.GetAllPlatforms(true, true, false, false, false, false, false, true, false, false)
            : Root.DataManager.GetAllPlatformsWithDefaults(true);

        // The existing collection is cleared and refilled rather than replaced, so the view stays
        // bound to the same instance.
        Platforms.Clear();
        foreach (var platform in platforms)
        {
            Platforms.Add(platform);
        }
    }

    public override bool Validate()
    {
        if (!string.IsNullOrWhiteSpace(Platform))
        {
            return true;
        }

        // A blank platform shows an error, returns focus to the combo box and fails validation.
        MessageBoxManager.ShowError(WizardViewModel.Window, Strings.ErrorPleaseSpecifyPlatform);
        _platformsBox?.Focus();
        return false;
    }
    private void DelayFocusAfterAttach()
    {
        Thread.Sleep(100);
        Threading.Invoke(FocusAfterAttach, DispatcherPriority.Input);
    }

    private void FocusAfterAttach() => _platformsBox?.Focus();

    private void DelayFocusAfterActivate()
    {
        Thread.Sleep(100);
        Threading.Invoke(FocusAfterActivate, DispatcherPriority.Input);
    }

    private void FocusAfterActivate() => _platformsBox?.Focus();
}
