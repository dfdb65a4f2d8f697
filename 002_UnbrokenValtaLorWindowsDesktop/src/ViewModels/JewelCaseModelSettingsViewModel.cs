/*
 * A WPF view model, built on Caliburn.Micro, edits the settings of a jewel case model: cover
 * colour, a plain-text logo with its font and colour, logo and spine rotations for each side, and
 * the front spine artwork, chosen as a style and an optional version. Every setter that changes
 * the model raises change notification and calls RefreshPreview. RefreshPreview builds a fresh
 * ModelSettings with GetSettings and passes it to whichever of AddEditGame or AddEditPlatform is
 * non-null. LoadSettings does the reverse: it writes a saved ModelSettings straight into the
 * fields, then raises one refresh of every property and one preview. The nested SpineStyle and
 * SpineVersion types hold a display name, a clear/solid flag and a delegate that yields the spine
 * image path whenever it is read.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Color = System.Drawing.Color;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public sealed class JewelCaseModelSettingsViewModel
        : ModelSettingsViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Choices for the four rotation dropdowns. The integer key is the value stored in the
        /// rotation properties, and the string is the label the user sees.
        /// </summary>
        private readonly BindableCollection<KeyValuePair<int, string>> rotations;
        private readonly BindableCollection<SpineStyle>                spineStyles;
        /// <summary>
        /// Not readonly, because it is replaced on every spine style change. It is null when the
        /// selected style has no versions, and SpineVersionVisibility depends on that null.
        /// </summary>
        private BindableCollection<SpineVersion>                       spineVersions;
        private bool                                                   enableSpineLeft;
        private bool                                                   enableSpineRight;
        private bool                                                   forceCoverColor;
        private bool                                                   forceTextLogo;
        private bool                                                   enableLogoLeft;
        private bool                                                   enableLogoRight;
        /// <summary>
        /// Used in GetSettings only while ForceCoverColor is true. Otherwise it just keeps the last
        /// colour the user picked.
        /// </summary>
        private Color                                                  coverColor;
        private Color                                                  foregroundColor;
        private int                                                    logoRotationLeft;
        private int                                                    logoRotationRight;
        private int                                                    spineRotationLeft;
        private int                                                    spineRotationRight;
        private SpineStyle                                             selectedSpineStyle;
        private SpineVersion                                           selectedSpineVersion;
        /// <summary>
        /// Stored relative to NamingHelper.RootFolder when chosen through the browse dialog. The
        /// two custom spine styles read it back through their path delegates.
        /// </summary>
        private string                                                 customSpineImagePath;
        /// <summary>
        /// Null means no font has been picked. Every reader falls back to "Segoe UI" in that case.
        /// </summary>
        private string                                                 textFontName;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Constructor with no owner. The preview has nowhere to go unless the inherited
        /// AddEditGame or AddEditPlatform members are non-null.
        /// </summary>
        public JewelCaseModelSettingsViewModel()
            : base( ModelType.JewelCase )
        {
            // The defaults go into the fields directly, so they raise no notification and trigger
            // no preview refresh.
            this.coverColor = Color.Black;
            this.foregroundColor = Color.White;

            this.enableLogoLeft = this.enableLogoRight = true;
            this.enableSpineLeft = this.enableSpineRight = true;

            this.rotations = new BindableCollection<KeyValuePair<int, string>>();
            this.Rotations.Add( new KeyValuePair<int, string>( 0, "0°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 90, "90°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 180, "180°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 270, "270°" ) );

            // Order matters. LoadSettings' FirstOrDefault searches depend on Solid coming before
            // Empty Clear, and Empty Clear coming before the two console styles that are also
            // clear and have no path of their own.
            this.spineStyles = new BindableCollection<SpineStyle>();
            // Solid and Empty Clear differ only in the clear flag. Their delegates return null, so
            // they put no front spine image into GetSettings.
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSolidSpine, false, false, () => null ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueEmptyClearSpine, true, false, () => null ) );
            // Uses the params overload, so the style itself has no path delegate and its ImagePath
            // is null. The paths and the clear flags live on the versions; note the European
            // version is not clear even though the style is.
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSegaDreamcastSpine, true, false, new SpineVersion("Auto-Detect", true, () => @"{Resources}\Sega Dreamcast"),
                                                                                                new SpineVersion("Black Version", true, () => @"{Resources}\Sega Dreamcast - NA Black"),
                                                                                                new SpineVersion("European Version", false, () => @"{Resources}\Sega Dreamcast - EU"),
                                                                                                new SpineVersion("White Version", true, () => @"{Resources}\Sega Dreamcast - NA White") ));
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSonyPlaystationSpine, true, false, new SpineVersion("Auto-Detect", true, () => @"{Resources}\Sony Playstation"),
                                                                                                  new SpineVersion("North American Version", true, () => @"{Resources}\Sony Playstation - NA"),
                                                                                                  new SpineVersion("European Version", false, () => @"{Resources}\Sony Playstation - EU") ));
            // The custom styles pass a method group rather than a fixed string, so their ImagePath
            // always reflects the current CustomSpineImagePath.
            this.SpineStyles.Add( new SpineStyle( Strings.ValueCustomClearSpine, true, true, this.GetCustomClearSpinePath ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueCustomSolidSpine, false, true, this.GetCustomSolidSpinePath ) );
            // Goes through the setter. Solid has no versions, so SpineVersions and
            // SelectedSpineVersion become null, and that chain already calls RefreshPreview once
            // during construction.
            this.SelectedSpineStyle = this.SpineStyles[0];
        }

        /// <summary>
        /// Constructor for platform editing. It matches the parameterless one except for the owner
        /// passed to the base and the getters handed to the custom styles, which return the same
        /// CustomSpineImagePath.
        /// </summary>
        public JewelCaseModelSettingsViewModel( AddEditPlatformViewModel addEditPlatform )
            : base( ModelType.JewelCase, addEditPlatform )
        {
            this.coverColor = Color.Black;
            this.foregroundColor = Color.White;

            this.enableLogoLeft = this.enableLogoRight = true;
            this.enableSpineLeft = this.enableSpineRight = true;

            this.rotations = new BindableCollection<KeyValuePair<int, string>>();
            this.Rotations.Add( new KeyValuePair<int, string>( 0, "0°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 90, "90°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 180, "180°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 270, "270°" ) );

            this.spineStyles = new BindableCollection<SpineStyle>();
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSolidSpine, false, false, () => null ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueEmptyClearSpine, true, false, () => null ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSegaDreamcastSpine, true, false, new SpineVersion( "Auto-Detect", true, () => @"{Resources}\Sega Dreamcast" ),
                                                                                                new SpineVersion( "Black Version", true, () => @"{Resources}\Sega Dreamcast - NA Black" ),
                                                                                                new SpineVersion( "European Version", false, () => @"{Resources}\Sega Dreamcast - EU" ),
                                                                                                new SpineVersion( "White Version", true, () => @"{Resources}\Sega Dreamcast - NA White" ) ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSonyPlaystationSpine, true, false, new SpineVersion( "Auto-Detect", true, () => @"{Resources}\Sony Playstation" ),
                                                                                                  new SpineVersion( "North American Version", true, () => @"{Resources}\Sony Playstation - NA" ),
                                                                                                  new SpineVersion( "European Version", false, () => @"{Resources}\Sony Playstation - EU" ) ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueCustomClearSpine, true, true, this.GetPlatformCustomClearSpinePath ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueCustomSolidSpine, false, true, this.GetPlatformCustomSolidSpinePath ) );
            this.SelectedSpineStyle = this.SpineStyles[0];
        }

        /// <summary>
        /// Constructor for game editing. It has the same layout as the other two constructors, with
        /// the game-specific custom path getters.
        /// </summary>
        public JewelCaseModelSettingsViewModel( AddEditGameModelSettingsPageViewModel addEditGame )
            : base( ModelType.JewelCase, addEditGame )
        {
            this.coverColor = Color.Black;
            this.foregroundColor = Color.White;

            this.enableLogoLeft = this.enableLogoRight = true;
            this.enableSpineLeft = this.enableSpineRight = true;

            this.rotations = new BindableCollection<KeyValuePair<int, string>>();
            this.Rotations.Add( new KeyValuePair<int, string>( 0, "0°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 90, "90°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 180, "180°" ) );
            this.Rotations.Add( new KeyValuePair<int, string>( 270, "270°" ) );

            this.spineStyles = new BindableCollection<SpineStyle>();
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSolidSpine, false, false, () => null ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueEmptyClearSpine, true, false, () => null ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSegaDreamcastSpine, true, false, new SpineVersion( "Auto-Detect", true, () => @"{Resources}\Sega Dreamcast" ),
                                                                                                new SpineVersion( "Black Version", true, () => @"{Resources}\Sega Dreamcast - NA Black" ),
                                                                                                new SpineVersion( "European Version", false, () => @"{Resources}\Sega Dreamcast - EU" ),
                                                                                                new SpineVersion( "White Version", true, () => @"{Resources}\Sega Dreamcast - NA White" ) ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueSonyPlaystationSpine, true, false, new SpineVersion( "Auto-Detect", true, () => @"{Resources}\Sony Playstation" ),
                                                                                                  new SpineVersion( "North American Version", true, () => @"{Resources}\Sony Playstation - NA" ),
                                                                                                  new SpineVersion( "European Version", false, () => @"{Resources}\Sony Playstation - EU" ) ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueCustomClearSpine, true, true, this.GetGameCustomClearSpinePath ) );
            this.SpineStyles.Add( new SpineStyle( Strings.ValueCustomSolidSpine, false, true, this.GetGameCustomSolidSpinePath ) );
            this.SelectedSpineStyle = this.SpineStyles[0];
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each read creates a new ActionCommand bound to BrowseCustomSpineImage.
        /// </summary>
        public ICommand BrowseCommand => new ActionCommand( this.BrowseCustomSpineImage );
        public string BrowseLabel => Strings.LabelBrowseEllipsis;

        public Color CoverColor
        {
            get => this.coverColor;
            set
            {
                // System.Drawing.Color equality also compares the known-colour identity, not just
                // the ARGB value. So Color.Black and an opaque black built with FromArgb count as
                // different.
                if( !( this.coverColor == value ) )
                {
                    // The colour is rebuilt from R, G and B, so any alpha is discarded and the
                    // stored colour is always fully opaque.
                    this.coverColor = Color.FromArgb( value.R, value.G, value.B );
                    this.NotifyOfPropertyChange( () => this.CoverColor );
                    this.NotifyOfPropertyChange( () => this.CoverColorBrush );
                    this.RefreshPreview();
                    return;
                }
                return;
            }
        }

        /// <summary>
        /// A new brush is built on every read, always with alpha 255. It is kept in step by the
        /// extra notification in the CoverColor setter.
        /// </summary>
        public SolidColorBrush CoverColorBrush => new SolidColorBrush( new System.Windows.Media.Color { A = 255,
                                                                                   R = this.CoverColor.R,
                                                                                   G = this.CoverColor.G,
                                                                                   B = this.CoverColor.B } );
        /// <summary>
        /// No equality check, so assigning the same path still notifies and refreshes the preview.
        /// </summary>
        public string CustomSpineImagePath
        {
            get => this.customSpineImagePath;
            set
            {
                this.customSpineImagePath = value;
                this.NotifyOfPropertyChange( () => this.CustomSpineImagePath );
                this.RefreshPreview();
            }
        }

        public string CustomSpineImagePathLabel => Strings.LabelCustomSpineImagePathColon;

        /// <summary>
        /// A null selected style counts as not custom and collapses the path editor.
        /// </summary>
        public Visibility CustomSpinePathVisibility
        {
            get
            {
                if( this.SelectedSpineStyle?.IsCustom ?? false ) return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The label switches between the clear-logo text and the plain-text-title text.
        /// ForceTextLogo raises this property's change notification by hand, because the label has
        /// no setter of its own.
        /// </summary>
        public string DrawLogoLabel
        {
            get
            {
                if( !this.forceTextLogo ) return Strings.LabelDrawClearLogoImage;
                return Strings.LabelDrawPlainTextTitle;
            }
        }

        /// <summary>
        /// The four enable flags share one pattern. An unchanged value returns early; otherwise the
        /// flag is stored, notified and previewed. A disabled side writes an empty field into the
        /// rotation strings built by GetLogoRotation and GetSpineRotation.
        /// </summary>
        public bool EnableLogoLeft
        {
            get => this.enableLogoLeft;
            set
            {
                if( this.enableLogoLeft == value ) return;
                this.enableLogoLeft = value;
                this.NotifyOfPropertyChange( () => this.EnableLogoLeft );
                this.RefreshPreview();
            }
        }

        public bool EnableLogoRight
        {
            get => this.enableLogoRight;
            set
            {
                if( this.enableLogoRight == value ) return;
                this.enableLogoRight = value;
                this.NotifyOfPropertyChange( () => this.EnableLogoRight );
                this.RefreshPreview();
            }
        }

        public bool EnableSpineLeft
        {
            get => this.enableSpineLeft;
            set
            {
                if( this.enableSpineLeft == value ) return;
                this.enableSpineLeft = value;
                this.NotifyOfPropertyChange( () => this.EnableSpineLeft );
                this.RefreshPreview();
            }
        }

        public bool EnableSpineRight
        {
            get => this.enableSpineRight;
            set
            {
                if( this.enableSpineRight == value ) return;
                this.enableSpineRight = value;
                this.NotifyOfPropertyChange( () => this.EnableSpineRight );
                this.RefreshPreview();
            }
        }

        /// <summary>
        /// When this is off, GetSettings sends a null CoverColor, whatever colour is stored.
        /// </summary>
        public bool ForceCoverColor
        {
            get => this.forceCoverColor;
            set
            {
                if( this.forceCoverColor == value ) return;
                this.forceCoverColor = value;
                this.NotifyOfPropertyChange( () => this.ForceCoverColor );
                this.RefreshPreview();
            }
        }

        /// <summary>
        /// Also decides whether GetSettings emits LogoFont and CaseColor, so turning it off drops
        /// both of them from the preview.
        /// </summary>
        public bool ForceTextLogo
        {
            get => this.forceTextLogo;
            set
            {
                if( this.forceTextLogo == value ) return;
                this.forceTextLogo = value;
                this.NotifyOfPropertyChange( () => this.ForceTextLogo );
                this.NotifyOfPropertyChange( () => this.DrawLogoLabel );
                this.RefreshPreview();
            }
        }

        public Color ForegroundColor
        {
            get => this.foregroundColor;
            set
            {
                if( !( this.foregroundColor == value ) )
                {
                    // Drops alpha just like CoverColor, so the foreground colour is always opaque.
                    this.foregroundColor = Color.FromArgb( value.R, value.G, value.B );
                    this.NotifyOfPropertyChange( () => this.ForegroundColor );
                    this.NotifyOfPropertyChange( () => this.ForegroundColorBrush );
                    this.RefreshPreview();
                    return;
                }
                return;
            }
        }

        public SolidColorBrush ForegroundColorBrush => new SolidColorBrush( new System.Windows.Media.Color { A = 255,
                                                                                        R = this.ForegroundColor.R,
                                                                                        G = this.ForegroundColor.G,
                                                                                        B = this.ForegroundColor.B } );
        public string ForegroundColorLabel => Strings.LabelTextForegroundColor;

        /// <summary>
        /// Expected to hold one of the Rotations keys (0, 90, 180 or 270). The setter does not
        /// check this, and any integer goes straight into the rotation string.
        /// </summary>
        public int LogoRotationLeft
        {
            get => this.logoRotationLeft;
            set
            {
                if( this.logoRotationLeft == value ) return;
                this.logoRotationLeft = value;
                this.NotifyOfPropertyChange( () => this.LogoRotationLeft );
                this.RefreshPreview();
            }
        }

        public int LogoRotationRight
        {
            get => this.logoRotationRight;
            set
            {
                if( this.logoRotationRight == value ) return;
                this.logoRotationRight = value;
                this.NotifyOfPropertyChange( () => this.LogoRotationRight );
                this.RefreshPreview();
            }
        }

        public BindableCollection<KeyValuePair<int, string>> Rotations => this.rotations;

        /// <summary>
        /// This setter does not call RefreshPreview itself. Assigning SpineVersions selects that
        /// list's first entry through SelectedSpineVersion, and that setter does the refresh. For
        /// example, choosing Sega Dreamcast selects its Auto-Detect version.
        /// </summary>
        public SpineStyle SelectedSpineStyle
        {
            get => this.selectedSpineStyle;
            set
            {
                this.selectedSpineStyle = value;
                this.NotifyOfPropertyChange( () => this.SelectedSpineStyle );
                this.NotifyOfPropertyChange( () => this.CustomSpinePathVisibility );
                // A new collection wraps the style's own SpineVersion objects. The instances are
                // not copied, so reference comparisons against Versions still hold.
                this.SpineVersions = ( this.selectedSpineStyle?.HasVersions ?? false )
                                         ? new BindableCollection<SpineVersion>( this.selectedSpineStyle.Versions )
                                         : null;
            }
        }

        public SpineVersion SelectedSpineVersion
        {
            get => this.selectedSpineVersion;
            set
            {
                this.selectedSpineVersion = value;
                this.NotifyOfPropertyChange( () => this.SelectedSpineVersion );
                // SpineVersionVisibility reads the spineVersions field. That field is always
                // assigned before this setter runs, so the notification reflects the new list.
                this.NotifyOfPropertyChange( () => this.SpineVersionVisibility );
                this.RefreshPreview();
            }
        }

        public int SpineRotationLeft
        {
            get => this.spineRotationLeft;
            set
            {
                if( this.spineRotationLeft == value ) return;
                this.spineRotationLeft = value;
                this.NotifyOfPropertyChange( () => this.SpineRotationLeft );
                this.RefreshPreview();
            }
        }

        public int SpineRotationRight
        {
            get => this.spineRotationRight;
            set
            {
                if( this.spineRotationRight == value ) return;
                this.spineRotationRight = value;
                this.NotifyOfPropertyChange( () => this.SpineRotationRight );
                this.RefreshPreview();
            }
        }

        public string SpineStyleLabel => Strings.LabelSpineStyleColon;

        public BindableCollection<SpineStyle> SpineStyles => this.spineStyles;

        /// <summary>
        /// Assigning null, for a style without versions, also clears SelectedSpineVersion.
        /// GetSettings then falls back to the style's own clear flag and path.
        /// </summary>
        public BindableCollection<SpineVersion> SpineVersions
        {
            get => this.spineVersions;
            set
            {
                this.spineVersions = value;
                this.NotifyOfPropertyChange( () => this.SpineVersions );
                this.SelectedSpineVersion = this.spineVersions?.FirstOrDefault();
            }
        }

        public string SpineVersionLabel => Strings.LabelSpineVersionColon;

        /// <summary>
        /// Shows the version picker only while a version list exists, and depends on no other
        /// state.
        /// </summary>
        public Visibility SpineVersionVisibility
        {
            get
            {
                if( !( this.spineVersions is null ) ) return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The getter builds a new FontFamily on every read. Only the family name is kept, as
        /// textFontName.
        /// </summary>
        public FontFamily TextFontFamily
        {
            get => new FontFamily( this.textFontName ?? "Segoe UI" );
            set
            {
                this.textFontName = value.Source;
                this.NotifyOfPropertyChange( () => this.TextFontFamily );
                this.RefreshPreview();
            }
        }

        public string UsePlainTextLogoLabel => Strings.LabelUsePlainTextAsClearLogo;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Seeds a WinForms colour dialog with the current cover colour. Cancelling changes
        /// nothing, while OK goes through the CoverColor setter, so alpha is dropped and the
        /// preview refreshes.
        /// </summary>
        public void SetBoxColor()
        {
            using( var dialog = new System.Windows.Forms.ColorDialog
                                {
                                    AnyColor = true,
                                    FullOpen = true,
                                    Color = this.CoverColor
                                } )
            {
                if( dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ) return;
                this.CoverColor = dialog.Color;
            }
        }

        /// <summary>
        /// Opens a WinForms font dialog seeded with the current family at 12 points. Only the
        /// chosen family name is stored; the size, style and any simulations are discarded.
        /// </summary>
        public void SetFont()
        {
            var originalFont = new System.Drawing.Font( new System.Drawing.FontFamily( this.textFontName ?? "Segoe UI" ), 12 );

            using( var dialog = new System.Windows.Forms.FontDialog
                                {
                                    Font = originalFont,
                                    FontMustExist = true,
                                    AllowSimulations = false,
                                } )
            {
                if( dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ) return;
                // This writes the field instead of using the TextFontFamily setter. That is why
                // the notification and the preview refresh are raised here explicitly.
                this.textFontName = dialog.Font.Name;
                this.NotifyOfPropertyChange( () => this.TextFontFamily );
                this.RefreshPreview();
            }
        }

        /// <summary>
        /// Works like SetBoxColor, but for the text logo colour that GetSettings sends as
        /// CaseColor.
        /// </summary>
        public void SetForegroundColor()
        {
            using( var dialog = new System.Windows.Forms.ColorDialog
                                {
                                    AnyColor = true,
                                    FullOpen = true,
                                    Color = this.ForegroundColor
                                } )
            {
                if( dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ) return;
                this.ForegroundColor = dialog.Color;
            }
        }

        /// <summary>
        /// GetSettings is called once for each non-null owner, so each owner receives its own
        /// ModelSettings instance. With neither owner set, nothing happens.
        /// </summary>
        private void RefreshPreview()
        {
            this.AddEditGame?.RefreshBoxModel( this.GetSettings() );
            this.AddEditPlatform?.RefreshBoxModel( this.GetSettings() );
        }

        /// <summary>
        /// All six custom path getters return the same value. The constructor in use decides which
        /// pair the custom styles hold, but the result is identical for all of them.
        /// </summary>
        private string GetCustomClearSpinePath()
        {
            return this.CustomSpineImagePath;
        }

        private string GetCustomSolidSpinePath()
        {
            return this.CustomSpineImagePath;
        }
        
        private string GetPlatformCustomClearSpinePath()
        {
            return this.CustomSpineImagePath;
        }

        private string GetPlatformCustomSolidSpinePath()
        {
            return this.CustomSpineImagePath;
        }

        private string GetGameCustomClearSpinePath()
        {
            return this.CustomSpineImagePath;
        }

        private string GetGameCustomSolidSpinePath()
        {
            return this.CustomSpineImagePath;
        }

        /// <summary>
        /// Lets the user pick a single image file. Cancelling leaves the current path as it is.
        /// </summary>
        private void BrowseCustomSpineImage()
        {
            using( var dialog = new System.Windows.Forms.OpenFileDialog
                                {
                                    Multiselect = false,
                                    Filter = Strings.LabelImageFilesBrowseFilter
                                } )
            {
                if( dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK ) return;
                // Path.GetRelativePath returns the path unchanged when it shares no root with
                // NamingHelper.RootFolder, for example a file on another drive. Assigning through
                // the setter notifies and refreshes the preview.
                this.CustomSpineImagePath = System.IO.Path.GetRelativePath( NamingHelper.RootFolder, dialog.FileName );
            }
        }

        /// <summary>
        /// Turns the editor state into a ModelSettings. The model size is always null and full scan
        /// images are always off.
        /// </summary>
        public override ModelSettings GetSettings()
        {
            // The selected version wins over its style. For example, PlayStation European gives
            // FrontSpineIsClear false and the "{Resources}\Sony Playstation - EU" path, even
            // though the style is clear. Solid and Empty Clear give a null image, and the custom
            // styles give CustomSpineImagePath.
            return new ModelSettings
                   {
                       ModelType = ModelType.JewelCase.Name,
                       CoverColor = this.ForceCoverColor ? this.CoverColor : (Color?)null,
                       ModelSize = null,
                       LogoRotation = this.GetLogoRotation(),
                       SpineRotation = this.GetSpineRotation(),
                       UseFullScanImages = false,
                       LogoFont = this.forceTextLogo ? this.textFontName ?? "Segoe UI" : null,
                       CaseColor = this.forceTextLogo ? this.foregroundColor : (Color?)null,
                       FrontSpineIsClear = this.SelectedSpineVersion?.IsClear ?? this.SelectedSpineStyle?.IsClear ?? false,
                       FrontSpineImage = this.SelectedSpineVersion?.ImagePath ?? this.SelectedSpineStyle?.ImagePath,
                   };
        }

        /// <summary>
        /// Builds the logo rotation string. With both sides enabled, left 90 and right 0, the
        /// result is "90,,0,". With the left side disabled and right 180, it is ",,180,". With both
        /// sides disabled, it is ",,,".
        /// </summary>
        private string GetLogoRotation()
        {
            var retval = new StringBuilder();
            {
                // A disabled side writes only its comma, leaving an empty field where the rotation
                // would be.
                if( !this.enableLogoLeft )
                    retval.Append( "," );
                else
                    retval.Append( $"{this.logoRotationLeft}," );
                // This separator is always written, so the right value always sits in the third
                // comma-separated field.
                retval.Append(",");
                if( this.enableLogoRight )
                    retval.Append( $"{this.logoRotationRight}," );
                else
                    retval.Append(",");
            }
            return retval.ToString();
        }

        /// <summary>
        /// Same layout as GetLogoRotation, driven by the spine flags and rotations. For example,
        /// left 270 and right disabled gives "270,,,".
        /// </summary>
        private string GetSpineRotation()
        {
            var retval = new StringBuilder();
            {
                if( !this.enableSpineLeft )
                    retval.Append(",");
                else
                    retval.Append( $"{this.spineRotationLeft}," );
                retval.Append(",");
                if( this.enableSpineRight )
                    retval.Append( $"{this.spineRotationRight}," );
                else
                    retval.Append(",");
            }
            return retval.ToString();
        }

        /// <summary>
        /// Writes fields directly so that loading does not fire a refresh for each property.
        /// Properties that are absent from the settings keep their current values; for example, a
        /// null CoverColor leaves the last picked colour in coverColor.
        /// </summary>
        public override void LoadSettings( ModelSettings settings )
        {
            // Unlike the setter, this stores the loaded colour as it is, so its alpha is kept.
            if( !settings.CoverColor.HasValue )
                this.forceCoverColor = false;
            else
            {
                this.forceCoverColor = true;
                this.coverColor = settings.CoverColor.Value;
            }
            // ShouldDrawLogo and ShouldDrawSpine return whether a side is drawn and put its
            // rotation in the out value. The same left and right variables are reused for the
            // spine pass.
            this.enableLogoLeft = settings.ShouldDrawLogo( "Left", out var left );
            this.logoRotationLeft = left;
            this.enableLogoRight = settings.ShouldDrawLogo( "Right", out var right );
            this.logoRotationRight = right;
            this.enableSpineLeft = settings.ShouldDrawSpine( "Left", out left );
            this.spineRotationLeft = left;
            this.enableSpineRight = settings.ShouldDrawSpine( "Right", out right );
            this.spineRotationRight = right;
            // A non-blank font name is what marks a saved model as using a plain-text logo. A
            // missing CaseColor falls back to white.
            if( !String.IsNullOrWhiteSpace( settings.LogoFont ) )
            {
                this.textFontName = settings.LogoFont;
                this.forceTextLogo = true;
                this.foregroundColor = settings.CaseColor ?? Color.White;
            }
            else
                this.forceTextLogo = false;
            // Three cases follow: a built-in resource path, a custom file path, or no image at
            // all. A blank image chooses the first non-custom style with a matching clear flag and
            // no path of its own: Empty Clear when clear, Solid otherwise.
            if( !String.IsNullOrWhiteSpace( settings.FrontSpineImage ) )
            {
                // Built-in spine paths start with the "{Resources}\" prefix that the console
                // versions use.
                if( settings.FrontSpineImage.StartsWith( @"{Resources}\" ) )
                {
                    // There is no break, so if more than one style matched, the last match would
                    // win. Custom styles are skipped, so a custom path that happens to equal a
                    // resource path cannot match here.
                    foreach( var style in this.SpineStyles )
                        if( !style.IsCustom && style.HasImagePath( settings.FrontSpineImage, settings.FrontSpineIsClear, out var version ) )
                        {
                            this.selectedSpineStyle = style;
                            this.selectedSpineVersion = version;
                        }
                    // Assigns only when no style is selected at all. It picks the first clear,
                    // non-custom style without a path, which is Empty Clear.
                    this.selectedSpineStyle ??= this.SpineStyles.FirstOrDefault( style => style.IsClear && !style.IsCustom && String.IsNullOrWhiteSpace( style.ImagePath ) );
                    // Rebuilt directly instead of through the setter, so the matched version stays
                    // selected instead of being reset to the list's first entry.
                    this.spineVersions = this.selectedSpineStyle.HasVersions ? new BindableCollection<SpineVersion>( this.selectedSpineStyle.Versions ) : null;
                }
                else
                {
                    // Picks the custom style whose clear flag matches: Custom Clear for a clear
                    // spine, Custom Solid otherwise. The path test reads the previous
                    // CustomSpineImagePath, because the new one is set on the next line.
                    this.selectedSpineStyle = this.SpineStyles.FirstOrDefault( style => style.IsClear == settings.FrontSpineIsClear && style.IsCustom && !( style.ImagePath?.StartsWith( @"{Resources}\" ) ?? false ) );
                    // Goes through the setter, so this branch raises one extra preview refresh,
                    // before the final Refresh.
                    this.CustomSpineImagePath = settings.FrontSpineImage;
                }
            }
            else
                this.selectedSpineStyle = this.SpineStyles.FirstOrDefault( style => style.IsClear == settings.FrontSpineIsClear && !style.IsCustom && String.IsNullOrWhiteSpace( style.ImagePath ) );
            // Caliburn.Micro's Refresh raises change notification for every property, so the view
            // picks up every field written above in one pass.
            this.Refresh();
            this.RefreshPreview();
        }

        #endregion

        #region SpineVersion

        /// <summary>
        /// One version of a spine style, for example a regional print. It holds a display name, a
        /// clear flag and a delegate that yields its image path.
        /// </summary>
        public class SpineVersion
        {
            #region Private Fields

            private readonly Func<String> getSourcePathFunc;
            private readonly String       _DisplayName;
            private readonly Boolean       isClear;

            #endregion

            #region Public Constructors

            public SpineVersion( String displayName, Boolean isClear, Func<String> getSourcePathFunc )
            {
                this._DisplayName = displayName;
                this.isClear = isClear;
                this.getSourcePathFunc = getSourcePathFunc;
            }

            #endregion

            #region Public Properties

            public String DisplayName => this._DisplayName;

            /// <summary>
            /// Evaluated on every read. A null delegate gives a null path.
            /// </summary>
            public String ImagePath => this.getSourcePathFunc?.Invoke();

            public Boolean IsClear => this.isClear;

            #endregion
        }

        #endregion
        #region SpineStyle

        /// <summary>
        /// An entry in the spine style list. It has either its own path delegate or a list of
        /// versions; each constructor sets only one of the two.
        /// </summary>
        public class SpineStyle
        {
            #region Private Fields

            private readonly Func<String>                   getSourcePathFunc;
            private readonly String                         _DisplayName;
            private readonly Boolean                        isClear;
            private readonly Boolean                        isCustom;
            private readonly ICollection<SpineVersion> _Versions;

            #endregion

            #region Public Constructors

            /// <summary>
            /// Leaves Versions null, so HasVersions is false and the path comes only from the
            /// delegate.
            /// </summary>
            public SpineStyle( String displayName,
                               Boolean isClear,
                               Boolean isCustom,
                               Func<String> getSourcePathFunc )
            {
                this._DisplayName = displayName;
                this.isClear = isClear;
                this.isCustom = isCustom;
                this.getSourcePathFunc = getSourcePathFunc;
            }

            /// <summary>
            /// Leaves the path delegate null, so the style's own ImagePath is null and the paths
            /// come from its versions.
            /// </summary>
            public SpineStyle( String displayName,
                               Boolean isClear,
                               Boolean isCustom,
                               params SpineVersion[] versions )
            {
                this._DisplayName = displayName;
                this.isClear = isClear;
                this.isCustom = isCustom;
                // A null or empty array leaves Versions null rather than empty, so HasVersions and
                // the null checks elsewhere behave the same for both cases.
                if( versions?.Any() != true )
                    return;
                this._Versions = versions;
            }

            #endregion

            #region Public Properties

            public String DisplayName => this._DisplayName;

            /// <summary>
            /// True only when there is at least one version.
            /// </summary>
            public Boolean HasVersions => this.Versions?.Any() == true;

            /// <summary>
            /// Read lazily, so custom styles report whatever CustomSpineImagePath holds at the time
            /// of the call.
            /// </summary>
            public String ImagePath => this.getSourcePathFunc?.Invoke();

            public Boolean IsClear => this.isClear;

            public Boolean IsCustom => this.isCustom;

            public ICollection<SpineVersion> Versions => this._Versions;

            #endregion

            #region Public Methods and Operators

            /// <summary>
            /// Used by LoadSettings to find which built-in style and version produced a saved
            /// spine. Both the path and the clear flag must match. For example, "{Resources}\Sega
            /// Dreamcast - EU" with isClear true matches no Dreamcast version, because that version
            /// is not clear.
            /// </summary>
            public Boolean HasImagePath( String imagePath, Boolean isClear, out SpineVersion version )
            {
                // String equality here is ordinal and case-sensitive, so a saved path that differs
                // only in letter case does not match.
                version = this.Versions?.FirstOrDefault( v => v.ImagePath == imagePath
                                                              && v.IsClear == isClear );
                // A null version with a matching style path still returns true, with the out value
                // left null.
                if( version is null )
                    // If this spine has no versions, then these path and opacity must match exactly.
                    return this.ImagePath == imagePath
                           && this.IsClear == isClear;
                // If this spine has versions, and one of them matched
                // the given settings, then return the match.
                return true;
            }

            #endregion
        }

        #endregion
    }
}
