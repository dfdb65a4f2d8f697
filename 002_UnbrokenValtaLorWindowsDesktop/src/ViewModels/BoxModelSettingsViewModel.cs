/*
 * Holds the editable settings for a box-shaped model and keeps a live preview in step with them.
 * Each public setter stores its value, raises change notification and calls RefreshPreview.
 * RefreshPreview turns the whole state into a ModelSettings through GetSettings and hands it to
 * whichever parent page, game or platform, is attached. LoadSettings goes the other way: it writes
 * the backing fields directly so that no per-property previews fire, then raises one refresh for
 * all bindings and pushes one preview. Logo and spine placement per face travel as comma-separated
 * rotation strings, and the color and size are written out only while their force flags are on.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Caliburn.Micro;
    using Properties;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;
    using Unbroken.ValtaLor.Windows.Data;
    using Color = System.Drawing.Color;

    public sealed class BoxModelSettingsViewModel : ModelSettingsViewModelBase
    {
        /// <summary>
        /// The BoxColor setter stores this without alpha, while LoadSettings stores the loaded
        /// color as it comes; it only reaches the settings while ForceBoxColor is on.
        /// </summary>
        private Color m_BoxColor;
        private bool m_EnableFullScans;
        /// <summary>
        /// Per-face logo flags: a disabled face leaves an empty slot in the string that
        /// GetLogoRotation builds, and its rotation is not written.
        /// </summary>
        private bool m_EnableLogoBottom;
        private bool m_EnableLogoLeft;
        private bool m_EnableLogoRight;
        private bool m_EnableLogoTop;
        /// <summary>
        /// Per-face spine flags, encoded the same way by GetSpineRotation.
        /// </summary>
        private bool m_EnableSpineBottom;
        private bool m_EnableSpineLeft;
        private bool m_EnableSpineRight;
        private bool m_EnableSpineTop;
        private bool m_ForceBoxColor;
        private bool m_ForceModelSize;
        private bool m_FullScanIsLandscape;
        private double m_FullScanWidth;
        /// <summary>
        /// Logo rotation in degrees for each face, picked from Rotations (0, 90, 180 or 270); all
        /// start at 0 because no constructor sets them.
        /// </summary>
        private int m_LogoRotationBottom;
        private int m_LogoRotationLeft;
        private int m_LogoRotationRight;
        private int m_LogoRotationTop;
        /// <summary>
        /// Kept when ForceModelSize is turned off, but GetSettings then writes no size at all.
        /// </summary>
        private double m_ModelSizeX;
        private double m_ModelSizeY;
        private double m_ModelSizeZ;
        /// <summary>
        /// Spine rotation in degrees per face, handled like the logo rotations.
        /// </summary>
        private int m_SpineRotationBottom;
        private int m_SpineRotationLeft;
        private int m_SpineRotationRight;
        private int m_SpineRotationTop;
        /// <summary>
        /// Picker choices for every rotation property; filled once in the constructor and never
        /// changed here.
        /// </summary>
        private readonly BindableCollection<KeyValuePair<int, string>> m_Rotations;

        public Color BoxColor
        {
            get => m_BoxColor;
            set
            {
                if (m_BoxColor != value)
                {
                    // Rebuilt from RGB only, so any alpha in the incoming color is dropped and the
                    // stored color is fully opaque.
                    m_BoxColor = Color.FromArgb(value.R, value.G, value.B);
                    this.NotifyOfPropertyChange(() => this.BoxColor);
                    // BoxColorBrush is computed from BoxColor, so its binding has to be told
                    // separately or it would show the old color.
                    this.NotifyOfPropertyChange(() => this.BoxColorBrush);
                    RefreshPreview();
                }
            }
        }

        /// <summary>
        /// Creates a new opaque WPF brush on each read from the current BoxColor, because the
        /// System.Drawing color can't be used as a WPF brush directly.
        /// </summary>
        public SolidColorBrush BoxColorBrush => new SolidColorBrush(new System.Windows.Media.Color
        {
            A = 255,
            R = BoxColor.R,
            G = BoxColor.G,
            B = BoxColor.B
        });

        public bool EnableFullScans
        {
            get => m_EnableFullScans;
            set
            {
                // This toggle and each rotation setter return early on an unchanged value, so
                // re-setting the same value doesn't rebuild the preview.
                if (m_EnableFullScans != value)
                {
                    m_EnableFullScans = value;
                    this.NotifyOfPropertyChange(() => this.EnableFullScans);
                    RefreshPreview();
                }
            }
        }

        public bool EnableLogoBottom
        {
            get => m_EnableLogoBottom;
            set
            {
                if (m_EnableLogoBottom != value)
                {
                    m_EnableLogoBottom = value;
                    this.NotifyOfPropertyChange(() => this.EnableLogoBottom);
                    RefreshPreview();
                }
            }
        }

        public bool EnableLogoLeft
        {
            get => m_EnableLogoLeft;
            set
            {
                if (m_EnableLogoLeft != value)
                {
                    m_EnableLogoLeft = value;
                    this.NotifyOfPropertyChange(() => this.EnableLogoLeft);
                    RefreshPreview();
                }
            }
        }

        public bool EnableLogoRight
        {
            get => m_EnableLogoRight;
            set
            {
                if (m_EnableLogoRight != value)
                {
                    m_EnableLogoRight = value;
                    this.NotifyOfPropertyChange(() => this.EnableLogoRight);
                    RefreshPreview();
                }
            }
        }

        public bool EnableLogoTop
        {
            get => m_EnableLogoTop;
            set
            {
                if (m_EnableLogoTop != value)
                {
                    m_EnableLogoTop = value;
                    this.NotifyOfPropertyChange(() => this.EnableLogoTop);
                    RefreshPreview();
                }
            }
        }

        public bool EnableSpineBottom
        {
            get => m_EnableSpineBottom;
            set
            {
                if (m_EnableSpineBottom != value)
                {
                    m_EnableSpineBottom = value;
                    this.NotifyOfPropertyChange(() => this.EnableSpineBottom);
                    RefreshPreview();
                }
            }
        }

        public bool EnableSpineLeft
        {
            get => m_EnableSpineLeft;
            set
            {
                if (m_EnableSpineLeft != value)
                {
                    m_EnableSpineLeft = value;
                    this.NotifyOfPropertyChange(() => this.EnableSpineLeft);
                    RefreshPreview();
                }
            }
        }

        public bool EnableSpineRight
        {
            get => m_EnableSpineRight;
            set
            {
                if (m_EnableSpineRight != value)
                {
                    m_EnableSpineRight = value;
                    this.NotifyOfPropertyChange(() => this.EnableSpineRight);
                    RefreshPreview();
                }
            }
        }

        public bool EnableSpineTop
        {
            get => m_EnableSpineTop;
            set
            {
                if (m_EnableSpineTop != value)
                {
                    m_EnableSpineTop = value;
                    this.NotifyOfPropertyChange(() => this.EnableSpineTop);
                    RefreshPreview();
                }
            }
        }

        /// <summary>
        /// There is no change check here, so setting the same value still notifies and rebuilds the
        /// preview; when on, GetSettings writes BoxColor as CoverColor, otherwise null.
        /// </summary>
        public bool ForceBoxColor
        {
            get => m_ForceBoxColor;
            set
            {
                m_ForceBoxColor = value;
                this.NotifyOfPropertyChange(() => this.ForceBoxColor);
                RefreshPreview();
            }
        }

        public bool ForceModelSize
        {
            get => m_ForceModelSize;
            set
            {
                if (m_ForceModelSize != value)
                {
                    m_ForceModelSize = value;
                    // Turning the flag on starts every axis at 1.0; turning it off leaves the
                    // sizes as they were.
                    if (m_ForceModelSize)
                    {
                        m_ModelSizeX = 1.0;
                        m_ModelSizeY = 1.0;
                        // Z goes through its setter, which already notifies and pushes a preview
                        // with the flag true; the preview is pushed again below.
                        ModelSizeZ = 1.0;
                        // X and Y were written to their fields, so their bindings are notified
                        // here; the Z notice repeats the one its setter raised.
                        this.NotifyOfPropertyChange(() => this.ModelSizeX);
                        this.NotifyOfPropertyChange(() => this.ModelSizeY);
                        this.NotifyOfPropertyChange(() => this.ModelSizeZ);
                    }
                    this.NotifyOfPropertyChange(() => this.ForceModelSize);
                    RefreshPreview();
                }
            }
        }

        public bool FullScanIsLandscape
        {
            get => m_FullScanIsLandscape;
            set
            {
                if (m_FullScanIsLandscape != value)
                {
                    m_FullScanIsLandscape = value;
                    this.NotifyOfPropertyChange(() => this.FullScanIsLandscape);
                    RefreshPreview();
                }
            }
        }

        /// <summary>
        /// Written out as FullImageSpineWidth; every constructor starts it at 0.088, and like the
        /// size setters it has no change check.
        /// </summary>
        public double FullScanWidth
        {
            get => m_FullScanWidth;
            set
            {
                m_FullScanWidth = value;
                this.NotifyOfPropertyChange(() => this.FullScanWidth);
                RefreshPreview();
            }
        }

        public int LogoRotationBottom
        {
            get => m_LogoRotationBottom;
            set
            {
                if (m_LogoRotationBottom != value)
                {
                    m_LogoRotationBottom = value;
                    this.NotifyOfPropertyChange(() => this.LogoRotationBottom);
                    RefreshPreview();
                }
            }
        }

        public int LogoRotationLeft
        {
            get => m_LogoRotationLeft;
            set
            {
                if (m_LogoRotationLeft != value)
                {
                    m_LogoRotationLeft = value;
                    this.NotifyOfPropertyChange(() => this.LogoRotationLeft);
                    RefreshPreview();
                }
            }
        }

        public int LogoRotationRight
        {
            get => m_LogoRotationRight;
            set
            {
                if (m_LogoRotationRight != value)
                {
                    m_LogoRotationRight = value;
                    this.NotifyOfPropertyChange(() => this.LogoRotationRight);
                    RefreshPreview();
                }
            }
        }

        public int LogoRotationTop
        {
            get => m_LogoRotationTop;
            set
            {
                if (m_LogoRotationTop != value)
                {
                    m_LogoRotationTop = value;
                    this.NotifyOfPropertyChange(() => this.LogoRotationTop);
                    RefreshPreview();
                }
            }
        }

        /// <summary>
        /// Reaches GetSettings only while ForceModelSize is on, as one Vector3D together with Y and
        /// Z.
        /// </summary>
        public double ModelSizeX
        {
            get => m_ModelSizeX;
            set
            {
                m_ModelSizeX = value;
                this.NotifyOfPropertyChange(() => this.ModelSizeX);
                RefreshPreview();
            }
        }

        public double ModelSizeY
        {
            get => m_ModelSizeY;
            set
            {
                m_ModelSizeY = value;
                this.NotifyOfPropertyChange(() => this.ModelSizeY);
                RefreshPreview();
            }
        }

        public double ModelSizeZ
        {
            get => m_ModelSizeZ;
            set
            {
                m_ModelSizeZ = value;
                this.NotifyOfPropertyChange(() => this.ModelSizeZ);
                RefreshPreview();
            }
        }

        public int SpineRotationBottom
        {
            get => m_SpineRotationBottom;
            set
            {
                if (m_SpineRotationBottom != value)
                {
                    m_SpineRotationBottom = value;
                    this.NotifyOfPropertyChange(() => this.SpineRotationBottom);
                    RefreshPreview();
                }
            }
        }

        public int SpineRotationLeft
        {
            get => m_SpineRotationLeft;
            set
            {
                if (m_SpineRotationLeft != value)
                {
                    m_SpineRotationLeft = value;
                    this.NotifyOfPropertyChange(() => this.SpineRotationLeft);
                    RefreshPreview();
                }
            }
        }

        public int SpineRotationRight
        {
            get => m_SpineRotationRight;
            set
            {
                if (m_SpineRotationRight != value)
                {
                    m_SpineRotationRight = value;
                    this.NotifyOfPropertyChange(() => this.SpineRotationRight);
                    RefreshPreview();
                }
            }
        }

        public int SpineRotationTop
        {
            get => m_SpineRotationTop;
            set
            {
                if (m_SpineRotationTop != value)
                {
                    m_SpineRotationTop = value;
                    this.NotifyOfPropertyChange(() => this.SpineRotationTop);
                    RefreshPreview();
                }
            }
        }

        /// <summary>
        /// The key is the degree value stored in the rotation properties and the value is its
        /// display label, so a picker bound here writes 90 when "90°" is chosen.
        /// </summary>
        public BindableCollection<KeyValuePair<int, string>> Rotations => m_Rotations;

        /// <summary>
        /// Writes the defaults to fields rather than properties, so no preview is pushed while
        /// constructing: black color, logos on left, top and right, spines on left and right, full
        /// scans on, width 0.088.
        /// </summary>
        public BoxModelSettingsViewModel() : base(ModelType.Box)
        {
            m_BoxColor = System.Drawing.Color.Black;
            m_EnableLogoBottom = false;
            m_EnableLogoLeft = true;
            m_EnableLogoRight = true;
            m_EnableLogoTop = true;
            m_EnableSpineBottom = false;
            m_EnableSpineLeft = true;
            m_EnableSpineRight = true;
            m_EnableSpineTop = false;
            m_EnableFullScans = true;
            m_FullScanWidth = 0.088;
            m_Rotations = new BindableCollection<KeyValuePair<int, string>>();
            Rotations.Add(new KeyValuePair<int, string>(0, "0°"));
            Rotations.Add(new KeyValuePair<int, string>(90, "90°"));
            Rotations.Add(new KeyValuePair<int, string>(180, "180°"));
            Rotations.Add(new KeyValuePair<int, string>(270, "270°"));
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, with the platform page passed to the
        /// base constructor.
        /// </summary>
        public BoxModelSettingsViewModel(AddEditPlatformViewModel addEditPlatform) : base(ModelType.Box, addEditPlatform)
        {
            m_BoxColor = System.Drawing.Color.Black;
            m_EnableLogoBottom = false;
            m_EnableLogoLeft = true;
            m_EnableLogoRight = true;
            m_EnableLogoTop = true;
            m_EnableSpineBottom = false;
            m_EnableSpineLeft = true;
            m_EnableSpineRight = true;
            m_EnableSpineTop = false;
            m_EnableFullScans = true;
            m_FullScanWidth = 0.088;
            m_Rotations = new BindableCollection<KeyValuePair<int, string>>();
            Rotations.Add(new KeyValuePair<int, string>(0, "0°"));
            Rotations.Add(new KeyValuePair<int, string>(90, "90°"));
            Rotations.Add(new KeyValuePair<int, string>(180, "180°"));
            Rotations.Add(new KeyValuePair<int, string>(270, "270°"));
        }

        /// <summary>
        /// Same defaults again, with the game settings page passed to the base constructor.
        /// </summary>
        public BoxModelSettingsViewModel(AddEditGameModelSettingsPageViewModel addEditGame) : base(ModelType.Box, addEditGame)
        {
            m_BoxColor = System.Drawing.Color.Black;
            m_EnableLogoBottom = false;
            m_EnableLogoLeft = true;
            m_EnableLogoRight = true;
            m_EnableLogoTop = true;
            m_EnableSpineBottom = false;
            m_EnableSpineLeft = true;
            m_EnableSpineRight = true;
            m_EnableSpineTop = false;
            m_EnableFullScans = true;
            m_FullScanWidth = 0.088;
            m_Rotations = new BindableCollection<KeyValuePair<int, string>>();
            Rotations.Add(new KeyValuePair<int, string>(0, "0°"));
            Rotations.Add(new KeyValuePair<int, string>(90, "90°"));
            Rotations.Add(new KeyValuePair<int, string>(180, "180°"));
            Rotations.Add(new KeyValuePair<int, string>(270, "270°"));
        }

        /// <summary>
        /// Builds a fresh ModelSettings from the current state on each call; RefreshPreview calls
        /// it after every change, and nothing here alters the view model.
        /// </summary>
        public override ModelSettings GetSettings()
        {
            ModelSettings settings = new ModelSettings
            {
                ModelType = ModelType.Box.Name
            };
            // The force flag alone decides: while it is off, a stored color or size is ignored and
            // null is written, meaning nothing is forced.
            settings.CoverColor = ForceBoxColor ? (Color?)BoxColor : null;
            settings.ModelSize = ForceModelSize ? (Vector3D?)new Vector3D(ModelSizeX, ModelSizeY, ModelSizeZ) : null;
            settings.LogoRotation = GetLogoRotation();
            settings.SpineRotation = GetSpineRotation();
            settings.UseFullScanImages = EnableFullScans;
            settings.FullScanIsLandscape = FullScanIsLandscape;
            settings.FullImageSpineWidth = FullScanWidth;
            return settings;
        }

        /// <summary>
        /// Encodes the four faces in the order left, top, right, bottom as one string, with an
        /// empty slot for each disabled face. The first three slots always end in a comma, so there
        /// are always exactly three commas. Example: left 90, top off, right 0, bottom 180 gives
        /// "90,,0,180"; all faces off gives ",,,"; the constructor defaults give "0,0,0,".
        /// </summary>
        private string GetLogoRotation()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (!EnableLogoLeft)
            {
                builder.Append(",");
            }
            else
            {
                builder.Append($"{LogoRotationLeft},");
            }
            if (!EnableLogoTop)
            {
                builder.Append(",");
            }
            else
            {
                builder.Append($"{LogoRotationTop},");
            }
            if (!EnableLogoRight)
            {
                builder.Append(",");
            }
            else
            {
                builder.Append($"{LogoRotationRight},");
            }
            // Bottom is the last slot, so no comma follows it; when it is disabled the string ends
            // right after the third comma.
            if (EnableLogoBottom)
            {
                builder.Append($"{LogoRotationBottom}");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Same layout as GetLogoRotation, for the spine faces; with the constructor defaults (left
        /// and right on, rotations 0) it yields "0,,0,".
        /// </summary>
        private string GetSpineRotation()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (EnableSpineLeft)
            {
                builder.Append($"{SpineRotationLeft},");
            }
            else
            {
                builder.Append(",");
            }
            if (!EnableSpineTop)
            {
                builder.Append(",");
            }
            else
            {
                builder.Append($"{SpineRotationTop},");
            }
            if (!EnableSpineRight)
            {
                builder.Append(",");
            }
            else
            {
                builder.Append($"{SpineRotationRight},");
            }
            if (EnableSpineBottom)
            {
                builder.Append($"{SpineRotationBottom}");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Settings must not be null, because they are read at once. Every backing field is written
        /// without going through its setter, so no per-property notification or preview runs while
        /// loading.
        /// </summary>
        public override void LoadSettings(ModelSettings settings)
        {
            if (settings.CoverColor == null)
            {
                // With no cover color, only the force flag is cleared and the previous BoxColor
                // stays.
                m_ForceBoxColor = false;
            }
            else
            {
                m_ForceBoxColor = true;
                // Stored as loaded, without the alpha removal that the BoxColor setter does.
                m_BoxColor = settings.CoverColor.Value;
            }
            if (settings.ModelSize == null)
            {
                // With no size, the previous X, Y and Z values stay but are not written out.
                m_ForceModelSize = false;
            }
            else
            {
                m_ForceModelSize = true;
                m_ModelSizeX = settings.ModelSize.Value.X;
                m_ModelSizeY = settings.ModelSize.Value.Y;
                m_ModelSizeZ = settings.ModelSize.Value.Z;
            }
            m_EnableFullScans = settings.UseFullScanImages;
            m_FullScanIsLandscape = settings.FullScanIsLandscape;
            m_FullScanWidth = settings.FullImageSpineWidth;
            // ShouldDrawLogo gives whether the named face is on and its rotation; the four out
            // variables are reused for the spine faces below.
            m_EnableLogoBottom = settings.ShouldDrawLogo("Bottom", out int BottomRotat);
            m_LogoRotationBottom = BottomRotat;
            m_EnableLogoLeft = settings.ShouldDrawLogo("Left", out int LeftRotat);
            m_LogoRotationLeft = LeftRotat;
            m_EnableLogoRight = settings.ShouldDrawLogo("Right", out int RightRotat);
            m_LogoRotationRight = RightRotat;
            m_EnableLogoTop = settings.ShouldDrawLogo("Top", out int TopRotat);
            m_LogoRotationTop = TopRotat;
            m_EnableSpineBottom = settings.ShouldDrawSpine("Bottom", out BottomRotat);
            m_SpineRotationBottom = BottomRotat;
            m_EnableSpineLeft = settings.ShouldDrawSpine("Left", out LeftRotat);
            m_SpineRotationLeft = LeftRotat;
            m_EnableSpineRight = settings.ShouldDrawSpine("Right", out RightRotat);
            m_SpineRotationRight = RightRotat;
            m_EnableSpineTop = settings.ShouldDrawSpine("Top", out TopRotat);
            m_SpineRotationTop = TopRotat;
            // Needed because the fields were written directly and no binding has been notified
            // yet; the single preview afterwards reflects the whole loaded state.
            Refresh();
            RefreshPreview();
        }

        /// <summary>
        /// Opens the Windows Forms color picker preset to the current color with the custom-color
        /// panel expanded. Only OK applies the choice, through the BoxColor setter, so it is made
        /// opaque and the preview refreshes; cancelling changes nothing. The dialog is disposed
        /// after it closes.
        /// </summary>
        public void SetBoxColor()
        {
            using (ColorDialog dialog = new ColorDialog
            {
                AnyColor = true,
                FullOpen = true,
                Color = BoxColor
            })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    BoxColor = dialog.Color;
                }
            }
        }

        /// <summary>
        /// Pushes the current settings to whichever parent page is set and skips a null one;
        /// GetSettings runs once per target, so each page gets its own ModelSettings object.
        /// </summary>
        private void RefreshPreview()
        {
            AddEditGame?.RefreshBoxModel(GetSettings());
            AddEditPlatform?.RefreshBoxModel(GetSettings());
        }
    }
}
