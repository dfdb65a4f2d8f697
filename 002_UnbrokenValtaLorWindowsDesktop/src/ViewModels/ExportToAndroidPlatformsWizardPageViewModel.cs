/*
 * Wizard page that lists every library platform for the Android export and works out which games
 * that choice covers. The constructor queues RunWorker, which sorts the platforms by name and
 * sorts each one into recommended, unknown or unsupported using a fixed table. Each row is added
 * to Platforms through the dispatcher. SelectedGames then turns the selected rows back into
 * library platforms by name and collects their games, applying the favorites filter per row.
 * Validate blocks moving on until at least one row is checked.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Search;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidPlatformsWizardPageViewModel : WizardPageViewModelBase
    {
        private readonly BindableCollection<ExportToAndroidPlatformViewModel> _Platforms;

        public ExportToAndroidPlatformsWizardPageViewModel()
        {
            Title = Strings.LabelWhatPlatformsToExport;

            _Platforms = new BindableCollection<ExportToAndroidPlatformViewModel>();
            // Rows are filled in after construction, so Platforms can still be empty or partial
            // while the page is first shown.
            Threading.Queue(RunWorker);
        }

        public string SelectPlatformsToExportLabel => Strings.LabelSelectPlatformsToExportNew;

        public string SelectAllLabel => Strings.LabelSelectAll;

        public string SelectNoneLabel => Strings.LabelSelectNone;

        public string ExportLabel => Strings.LabelExport;

        public string PlatformLabel => Strings.LabelPlatformBare;

        public string NotesLabel => Strings.LabelNotes;

        public string ExtractArchivesLabel => Strings.LabelExtractArchivesBare;

        public string FavoritesOnlyLabel => Strings.LabelFavoritesOnly;

        public string AdditionalVersionsLabel => Strings.LabelAdditionalVersionsBare;


        public BindableCollection<ExportToAndroidPlatformViewModel> Platforms => _Platforms;

        public ExportToAndroidPlatformViewModel GetPlatform(string platformName)
        {
            // Returns the first row whose name matches exactly, or null when none does.
            var platform = this.Platforms.FirstOrDefault(p => p.Name == platformName);
            return platform;
        }

        /// <summary>
        /// The list is rebuilt on every read. Each selected row's name is used as the key into
        /// Root.DataManager.Platforms, so a row whose platform has since been removed from the
        /// library would make this lookup fail.
        /// </summary>
        public List<Data.Game> SelectedGames
        {
            get
            {
                var games = new List<Data.Game>();
                foreach (var p in this.Platforms.Where(p => p.IsSelected))
                {
                    // Only FavoritesOnly affects this list. For a selected platform with 10 games,
                    // 3 of them favorites, this adds 3 games when the flag is set and 10 when it
                    // is not.
                    if (p.FavoritesOnly)
                    {
                        games.AddRange(((Data.Platform)Root.DataManager.Platforms[p.Name]).GetAllGames(true, true).Where(g => g.Favorite).Cast<Data.Game>());
                    }
                    else
                    {
                        games.AddRange(((Data.Platform)Root.DataManager.Platforms[p.Name]).GetAllGames(true, true).Cast<Data.Game>());
                    }
                }

                return games;
            }
        }

        public override bool Validate()
        {
            // Returning false keeps the wizard on this page after the error box, which is parented
            // to the wizard window.
            if (!this.Platforms.Any(p => p.IsSelected))
            {
                MessageBoxManager.ShowError(this.WizardViewModel.Window, Strings.ErrorMustCheckOnePlatform);
                return false;
            }
            return true;
        }

        public override void OnActivated()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override void OnCancelled()
        {
        }

        /// <summary>
        /// These go through each row's IsSelected setter. SelectNone therefore also clears every
        /// row's extract, favorites and additional-versions options, while SelectAll leaves those
        /// options as they are.
        /// </summary>
        public void SelectAll()
        {
            foreach (var p in this.Platforms)
            {
                p.IsSelected = true;
            }
        }

        public void SelectNone()
        {
            foreach (var p in this.Platforms)
            {
                p.IsSelected = false;
            }
        }

        private void RunWorker()
        {
            // Keys are normalized platform names. A key's presence means the platform is known.
            // Reason text marks it unsupported and is shown as its note, while an entry with no
            // reason text counts as recommended.
            var unsupportedReasons = new Dictionary<string, string>
            {
                { "3DO Interactive Multiplayer", "" },
                { "Amstrad CPC", "" },
                { "Amstrad GX4000", "" },
                { "Apple II", "" },
                { "Apple IIGS", "" },
                { "Arcade", "" },
                { "Atari 2600", "" },
                { "Atari 5200", "" },
                { "Atari 7800", "" },
                { "Atari 800", "" },
                { "Atari Jaguar", "" },
                { "Atari Lynx", "" },
                { "Atari ST", "" },
                { "Capcom Play System", "" },
                { "Capcom Play System II", "" },
                { "Capcom Play System III", "" },
                { "ColecoVision", "" },
                { "Commodore 128", "" },
                { "Commodore 64", "" },
                { "Commodore Amiga", "" },
                { "Commodore Amiga CD32", "" },
                { "Commodore PET", "" },
                { "Commodore Plus 4", "" },
                { "Commodore Vic-20", "" },
                { "Daphne", "" },
                { "Elektronika BK", "" },
                { "Fairchild Channel F", "" },
                { "GCE Vectrex", "" },
                { "Jupiter Ace", "" },
                { "Magnavox Odyssey 2", "" },
                { "Mattel Intellivision", "" },
                { "Microsoft MSX", "" },
                { "Microsoft MSX2", "" },
                { "Microsoft MSX2+", "" },
                { "MS-DOS", "" },
                { "NEC PC-8801", "" },
                { "NEC PC-9801", "" },
                { "NEC PC-FX", "" },
                { "NEC TurboGrafx-16", "" },
                { "NEC TurboGrafx-CD", "" },
                { "Nintendo 3DS", "" },
                { "Nintendo 64", "" },
                { "Nintendo DS", "" },
                { "Nintendo Entertainment System", "" },
                { "Nintendo Famicom Disk System", "" },
                { "Nintendo Game & Watch", "" },
                { "Nintendo Game Boy", "" },
                { "Nintendo Game Boy Advance", "" },
                { "Nintendo Game Boy Color", "" },
                { "Nintendo GameCube", "" },
                { "Nintendo Pokemon Mini", "" },
                { "Nintendo Satellaview", "" },
                { "Nintendo Virtual Boy", "" },
                { "Nintendo Wii", "" },
                { "PC Engine SuperGrafx", "" },
                { "Philips CD-i", "" },
                { "Sammy Atomiswave", "" },
                { "Sega 32X", "" },
                { "Sega CD", "" },
                { "Sega Dreamcast", "" },
                { "Sega Game Gear", "" },
                { "Sega Genesis", "" },
                { "Sega Master System", "" },
                { "Sega Naomi", "" },
                { "Sega Naomi 2", "" },
                { "Sega Saturn", "" },
                { "Sega SG-1000", "" },
                { "Sharp X1", "" },
                { "Sharp X68000", "" },
                { "Sinclair ZX Spectrum", "" },
                { "Sinclair ZX-81", "" },
                { "SNK Neo Geo AES", "" },
                { "SNK Neo Geo CD", "" },
                { "SNK Neo Geo MVS", "" },
                { "SNK Neo Geo Pocket", "" },
                { "SNK Neo Geo Pocket Color", "" },
                { "Sony Playstation", "" },
                { "Sony Playstation 2", "" },
                { "Sony PSP", "" },
                { "Sony PSP Minis", "" },
                { "Super Nintendo Entertainment System", "" },
                { "TurboGrafx-16", "" },
                { "TurboGrafx-CD", "" },
                { "Watara Supervision", "" },
                { "Windows", "Not recommended; Windows games don't run on Android" },
                { "WonderSwan", "" },
                { "WonderSwan Color", "" }
            };

            // Sorting by name fixes the order in which the rows are added.
            foreach (var p in Root.DataManager.Platforms.Values.OrderBy(p=>p.Name))
            {
                // The lookup uses the platform's ScrapeAs value when it is set, falling back to
                // its own name, and both pass through LocalDb.GetValidPlatformName. A renamed
                // platform that scrapes as a listed system is therefore still recognized.
                var scrapeAs = !String.IsNullOrEmpty(p.ScrapeAs) ?
                    LocalDb.GetValidPlatformName(p.ScrapeAs, false) :
                    LocalDb.GetValidPlatformName(p.Name, false);
                // When the key is missing, TryGetValue leaves notes null, and the unknown branch
                // below replaces it with " - Unknown".
                unsupportedReasons.TryGetValue(scrapeAs, out var notes);
                var isUnknown = !unsupportedReasons.ContainsKey(scrapeAs);
                var isUnsupported = !String.IsNullOrEmpty(notes);
                // Only recommended platforms start checked. "Sega Genesis" has an entry with no
                // reason, so it starts checked with no note. "Windows" has a reason, so it starts
                // unchecked with " - Not recommended; ...". A name missing from the table starts
                // unchecked, marked " - Unknown".
                var isRecommended = !isUnsupported && !isUnknown;
                
                if (string.IsNullOrEmpty(notes))
                {
                    if (isUnknown)
                    {
                        notes = " - Unknown";
                    }
                }
                else
                {
                    notes = " - " + notes;
                }

                // The row is not added to the bound collection directly in the loop. Each add is
                // handed to Threading.Invoke at Input dispatcher priority, and the lambda captures
                // this iteration's values.
                Threading.Invoke((Action)(() =>
                {
                    _Platforms.Add(new ExportToAndroidPlatformViewModel(p.Name, isRecommended, isUnknown, isUnsupported, notes));
                }), DispatcherPriority.Input);
            }
        }
    }
}
