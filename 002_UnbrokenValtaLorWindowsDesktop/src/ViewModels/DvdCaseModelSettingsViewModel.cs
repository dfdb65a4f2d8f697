/*
 * Edits the settings of a DVD case model: case and cover colours, model size, full-scan spine
 * images, and left-side logo and spine rotation. Each property setter stores its field, raises
 * change notifications and calls RefreshPreview. RefreshPreview builds a fresh ModelSettings
 * through GetSettings and hands it to whichever owning page is non-null. LoadSettings works the
 * other way round: it writes the backing fields directly from a ModelSettings, then raises one
 * Refresh and one preview refresh. The Force flags decide whether colours and size go into the
 * output or are left null.
 */
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Color = System.Drawing.Color;
using Rotation = System.Collections.Generic.KeyValuePair<int, string>;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public sealed class DvdCaseModelSettingsViewModel : ModelSettingsViewModelBase
{
    public Color CaseColor
    {
        get => m_CaseColor;
        set
        {
            // The incoming value is compared before its alpha is dropped, so the stored colour is
            // always opaque.
            if (!(m_CaseColor == value))
            {
                m_CaseColor = Color.FromArgb(value.R, value.G, value.B);
                NotifyOfPropertyChange(() => CaseColor);
                // The brush is computed from CaseColor, so it must be re-notified whenever the
                // colour changes, or bound swatches keep the old colour.
                NotifyOfPropertyChange(() => CaseColorBrush);
                RefreshPreview();
            }
        }
    }

    /// <summary>
    /// A new brush is built on every read, with alpha fixed at 255, so it never shares state with
    /// an earlier binding.
    /// </summary>
    public SolidColorBrush CaseColorBrush => new SolidColorBrush(new System.Windows.Media.Color()
        { A = 255, R = CaseColor.R, G = CaseColor.G, B = CaseColor.B });

    public Color CoverColor
    {
        get => m_CoverColor;
        set
        {
            if (!(m_CoverColor == value))
            {
                m_CoverColor = Color.FromArgb(value.R, value.G, value.B);
                NotifyOfPropertyChange(() => CoverColor);
                NotifyOfPropertyChange(() => CoverColorBrush);
                RefreshPreview();
            }
        }
    }

    public SolidColorBrush CoverColorBrush => new SolidColorBrush(new System.Windows.Media.Color()
        { A = 255, R = CoverColor.R, G = CoverColor.G, B = CoverColor.B });

    public bool EnableFullScans
    {
        get => m_EnableFullScans;
        set
        {
            if (m_EnableFullScans == value)
            {
                return;
            }

            m_EnableFullScans = value;
            NotifyOfPropertyChange(() => EnableFullScans);
            RefreshPreview();
        }
    }

    public bool EnableLogoLeft
    {
        get => m_EnableLogoLeft;
        set
        {
            if (m_EnableLogoLeft == value)
            {
                return;
            }

            m_EnableLogoLeft = value;
            NotifyOfPropertyChange(() => EnableLogoLeft);
            RefreshPreview();
        }
    }

    public bool EnableSpineLeft
    {
        get => m_EnableSpineLeft;
        set
        {
            if (m_EnableSpineLeft == value)
            {
                return;
            }

            m_EnableSpineLeft = value;
            NotifyOfPropertyChange(() => EnableSpineLeft);
            RefreshPreview();
        }
    }

    /// <summary>
    /// Unlike the Enable setters, this has no equality check, so assigning the current value still
    /// notifies and regenerates the preview.
    /// </summary>
    public bool ForceCaseColor
    {
        get => m_ForceCaseColor;
        set
        {
            m_ForceCaseColor = value;
            NotifyOfPropertyChange(() => ForceCaseColor);
            RefreshPreview();
        }
    }

    public bool ForceCoverColor
    {
        get => m_ForceCoverColor;
        set
        {
            m_ForceCoverColor = value;
            NotifyOfPropertyChange(() => ForceCoverColor);
            RefreshPreview();
        }
    }

    public bool ForceModelSize
    {
        get => m_ForceModelSize;
        set
        {
            if (m_ForceModelSize == value)
            {
                return;
            }

            m_ForceModelSize = value;
            // Turning the override on resets the size to the defaults 0.7 × 1 × 0.065. Turning it
            // off keeps the last values, but GetSettings then reports no size.
            if (m_ForceModelSize)
            {
                m_ModelSizeX = 0.7;
                m_ModelSizeY = 1;
                // Z is set through its property, which raises its own notification and preview
                // refresh; X and Y bypass their setters and are notified explicitly below.
                ModelSizeZ = 0.065;
                NotifyOfPropertyChange(() => ModelSizeX);
                NotifyOfPropertyChange(() => ModelSizeY);
                NotifyOfPropertyChange(() => ModelSizeZ);
            }

            NotifyOfPropertyChange(() => ForceModelSize);
            RefreshPreview();
        }
    }

    public double FullScanWidth
    {
        get => m_FullScanWidth;
        set
        {
            m_FullScanWidth = value;
            NotifyOfPropertyChange(() => FullScanWidth);
            RefreshPreview();
        }
    }

    public int LogoRotationLeft
    {
        get => m_LogoRotationLeft;
        set
        {
            if (m_LogoRotationLeft == value)
            {
                return;
            }

            m_LogoRotationLeft = value;
            NotifyOfPropertyChange(() => LogoRotationLeft);
            RefreshPreview();
        }
    }

    public double ModelSizeX
    {
        get => m_ModelSizeX;
        set
        {
            m_ModelSizeX = value;
            NotifyOfPropertyChange(() => ModelSizeX);
            RefreshPreview();
        }
    }

    public double ModelSizeY
    {
        get => m_ModelSizeY;
        set
        {
            m_ModelSizeY = value;
            NotifyOfPropertyChange(() => ModelSizeY);
            RefreshPreview();
        }
    }

    public double ModelSizeZ
    {
        get => m_ModelSizeZ;
        set
        {
            m_ModelSizeZ = value;
            NotifyOfPropertyChange(() => ModelSizeZ);
            RefreshPreview();
        }
    }

    public int SpineRotationLeft
    {
        get => m_SpineRotationLeft;
        set
        {
            if (m_SpineRotationLeft == value)
            {
                return;
            }

            m_SpineRotationLeft = value;
            NotifyOfPropertyChange(() => SpineRotationLeft);
            RefreshPreview();
        }
    }

    /// <summary>
    /// Fixed choices for the rotation pickers: angles 0, 90, 180 and 270, each paired with a degree
    /// label.
    /// </summary>
    public BindableCollection<Rotation> Rotations => m_Rotations;

    /// <summary>
    /// Each constructor fixes the model type as DvdCase; the two that take an argument also pass
    /// the owning page to the base.
    /// </summary>
    public DvdCaseModelSettingsViewModel()
        : base(ModelType.DvdCase)
    {
    }

    public DvdCaseModelSettingsViewModel(AddEditPlatformViewModel addEditPlatform)
        : base(ModelType.DvdCase, addEditPlatform)
    {
    }

    public DvdCaseModelSettingsViewModel(AddEditGameModelSettingsPageViewModel addEditGame)
        : base(ModelType.DvdCase, addEditGame)
    {
    }

    public override ModelSettings GetSettings()
    {
        // A colour or size is written only when its Force flag is set; otherwise it stays null, so
        // nothing overrides that value.
        ModelSettings modelSettings = new ModelSettings { ModelType = ModelType.DvdCase.Name };
        modelSettings.CaseColor = ForceCaseColor ? CaseColor : (Color?)null;
        modelSettings.CoverColor = ForceCoverColor ? CoverColor : (Color?)null;
        modelSettings.ModelSize = ForceModelSize ? new Vector3D(ModelSizeX, ModelSizeY, ModelSizeZ) : (Vector3D?)null;
        // The left rotation fills the first of four comma-separated fields, for example 90 gives
        // "90,,,". When disabled, all four fields are empty (",,,").
        modelSettings.LogoRotation = EnableLogoLeft ? $"{LogoRotationLeft},,," : ",,,";
        modelSettings.SpineRotation = EnableSpineLeft ? $"{SpineRotationLeft},,," : ",,,";
        modelSettings.UseFullScanImages = EnableFullScans;
        // The width is copied even when full scans are disabled, so it survives a save and reload.
        modelSettings.FullImageSpineWidth = FullScanWidth;
        return modelSettings;
    }

    public override void LoadSettings(ModelSettings settings)
    {
        // When a value is absent, only the flag is cleared; the previously held colour or size
        // stays in place for when the user turns the override back on.
        if (settings.CaseColor.HasValue)
        {
            m_ForceCaseColor = true;
            m_CaseColor = settings.CaseColor.Value;
        }
        else
        {
            m_ForceCaseColor = false;
        }

        if (settings.CoverColor.HasValue)
        {
            m_ForceCoverColor = true;
            m_CoverColor = settings.CoverColor.Value;
        }
        else
        {
            m_ForceCoverColor = false;
        }

        if (settings.ModelSize.HasValue)
        {
            m_ForceModelSize = true;
            m_ModelSizeX = settings.ModelSize.Value.X;
            m_ModelSizeY = settings.ModelSize.Value.Y;
            m_ModelSizeZ = settings.ModelSize.Value.Z;
        }
        else
        {
            m_ForceModelSize = false;
        }

        m_EnableFullScans = settings.UseFullScanImages;
        m_FullScanWidth = settings.FullImageSpineWidth;
        // ShouldDrawLogo returns the enable flag and passes the rotation out; the same variable is
        // then reused for the spine.
        m_EnableLogoLeft = settings.ShouldDrawLogo("Left", out int value);
        m_LogoRotationLeft = value;
        m_EnableSpineLeft = settings.ShouldDrawSpine("Left", out value);
        m_SpineRotationLeft = value;
        // Because fields were set directly, no property notifications or preview refreshes fired
        // above. Refresh notifies every binding at once, then one preview refresh follows.
        Refresh();
        RefreshPreview();
    }

    public void SetCaseColor()
    {
        // The dialog opens on the current colour and is disposed after use.
        using (System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog
               {
                   AnyColor = true, FullOpen = true, Color = CaseColor
               })
        {
            if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                // Cancelling leaves the colour and the preview unchanged.
                return;
            }

            // Assigning through the property strips alpha, updates the brush and refreshes the
            // preview.
            CaseColor = colorDialog.Color;
        }
    }

    public void SetCoverColor()
    {
        using (System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog
               {
                   AnyColor = true, FullOpen = true, Color = CoverColor
               })
        {
            if (colorDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            CoverColor = colorDialog.Color;
        }
    }

    private void RefreshPreview()
    {
        // GetSettings is called separately for each page, so each page gets its own instance.
        AddEditGame?.RefreshBoxModel(GetSettings());
        AddEditPlatform?.RefreshBoxModel(GetSettings());
    }

    /// <summary>
    /// Full scans, logo and spine start enabled; colour and size overrides start off.
    /// </summary>
    private bool m_EnableFullScans = true;
    private bool m_EnableLogoLeft = true;
    private bool m_EnableSpineLeft = true;
    private bool m_ForceCaseColor;
    private bool m_ForceCoverColor;
    private bool m_ForceModelSize;
    private Color m_CaseColor = Color.Black;
    private Color m_CoverColor = Color.White;
    private double m_FullScanWidth = 0.065;
    /// <summary>
    /// These defaults match the values ForceModelSize applies, so changes should keep the two in
    /// step.
    /// </summary>
    private double m_ModelSizeX = 0.7;
    private double m_ModelSizeY = 1.0;
    private double m_ModelSizeZ = 0.065;
    private int m_LogoRotationLeft;
    private int m_SpineRotationLeft;
    private readonly BindableCollection<Rotation> m_Rotations = new BindableCollection<Rotation>
    {
        new Rotation(0, "0°"),
        new Rotation(90, "90°"),
        new Rotation(180, "180°"),
        new Rotation(270, "270°")
    };
}
