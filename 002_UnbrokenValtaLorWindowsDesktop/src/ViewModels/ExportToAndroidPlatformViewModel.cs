/*
 * Per-platform row model for the Android export platform list. It holds the platform name, a notes
 * suffix, a text brush chosen once from the theme and the platform's status, and four linked
 * flags. Turning off IsSelected clears the three per-platform options, and turning any option on
 * selects the row, so an option is never left set on a platform that will not be exported. Every
 * flag setter returns early when the value is unchanged, which stops the setters from calling each
 * other in a loop.
 */
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.ColorSchemes;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidPlatformViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Set only in the constructor. Later theme changes do not update an existing row's colour.
        /// </summary>
        private readonly Brush _ForegroundBrush;
        private string _Name;
        private string _Notes;
        private bool _IsSelected;
        private bool _ExtractArchives;
        private bool _FavoritesOnly;
        private bool _AdditionalVersions;

        public ExportToAndroidPlatformViewModel(string name, bool isSelected, bool isUnknown, bool isUnsupported, string notes)
        {
            this.Name = name;
            this.Notes = notes;
            this.IsSelected = isSelected;

            // Dark themes get pale or light colours and light themes get dark ones, so the text
            // stays readable on either background.
            if (ColorScheme.Current.IsDarkTheme)
            {
                // Unknown is tested before unsupported, so a row flagged as both shows the unknown
                // colour.
                if (isUnknown)
                {
                    _ForegroundBrush = new SolidColorBrush(System.Windows.Media.Colors.PaleGoldenrod);
                }
                else if (isUnsupported)
                {
                    _ForegroundBrush = new SolidColorBrush(System.Windows.Media.Colors.PaleVioletRed);
                }
                else
                {
                    _ForegroundBrush = new SolidColorBrush(System.Windows.Media.Colors.LightGreen);
                }
            }
            else
            {
                if (isUnknown)
                {
                    _ForegroundBrush = new SolidColorBrush(System.Windows.Media.Colors.DarkGoldenrod);
                }
                else if (isUnsupported)
                {
                    _ForegroundBrush = new SolidColorBrush(System.Windows.Media.Colors.DarkRed);
                }
                else
                {
                    _ForegroundBrush = new SolidColorBrush(System.Windows.Media.Colors.DarkGreen);
                }
            }
        }

        public string Name { get => _Name; set => _Name = value; }

        public string Notes { get => _Notes; set => _Notes = value; }

        /// <summary>
        /// Notes is expected to carry its own separator. For example, "Windows" plus " - Not
        /// recommended; ..." reads as one line, and a null Notes adds nothing.
        /// </summary>
        public string NameAndNotes => Name + Notes;

        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                // This guard ends the mutual calls with the option setters. Setting
                // ExtractArchives to true calls IsSelected = true, which changes the field only
                // once and never reaches the clearing branch.
                if (_IsSelected == value)
                {
                    return;
                }
                _IsSelected = value;
                NotifyOfPropertyChange(() => IsSelected);

                // Clearing the options here cannot re-select the row, because each option setter
                // only touches IsSelected when it is set to true.
                if (value == false)
                {
                    this.ExtractArchives = false;
                    this.FavoritesOnly = false;
                    this.AdditionalVersions = false;
                }
            }
        }

        public bool ExtractArchives
        {
            get => _ExtractArchives;
            set
            {
                if (_ExtractArchives == value)
                {
                    return;
                }
                _ExtractArchives = value;
                NotifyOfPropertyChange(() => ExtractArchives);

                // Turning the option off leaves the row selected. Only turning it on forces
                // selection.
                if (value == true)
                {
                    IsSelected = true;
                }
            }
        }

        public bool FavoritesOnly
        {
            get => _FavoritesOnly;
            set
            {
                if (_FavoritesOnly == value)
                {
                    return;
                }
                _FavoritesOnly = value;
                NotifyOfPropertyChange(() => FavoritesOnly);

                if (value == true)
                {
                    IsSelected = true;
                }
            }
        }

        public bool AdditionalVersions
        {
            get => _AdditionalVersions;
            set
            {
                if (_AdditionalVersions == value)
                {
                    return;
                }
                _AdditionalVersions = value;
                NotifyOfPropertyChange(() => AdditionalVersions);

                if (value == true)
                {
                    IsSelected = true;
                }
            }
        }

        public Brush ForegroundBrush => _ForegroundBrush;
    }
}
