/*
 * Edits the settings of a long jewel case box model. These cover an optional cover color, whether
 * the logo and spine are drawn on the left and right sides with their rotations, and an optional
 * plain-text logo with its font and color. Each property setter stores the value, raises change
 * notifications, and calls RefreshPreview. RefreshPreview rebuilds a ModelSettings through
 * GetSettings and passes it to whichever add/edit game or platform owner was given at
 * construction. LoadSettings writes the backing fields directly and then refreshes once, so
 * loading does not trigger one preview per field.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

public sealed class LongJewelCaseModelSettingsViewModel : ModelSettingsViewModelBase
{
	private bool m_DrawLogoLeft;

	private bool _DrawLogoRight;

	private bool m_DrawSpineLeft;

	private bool _DrawSpineRight;

	private bool _ForceCoverColor;

	private bool m_ForceTextLogo;

	/// <summary>
	/// The setters store both colors with alpha forced to 255.
	/// </summary>
	private System.Drawing.Color _CoverColor;

	private System.Drawing.Color _ForegroundColor;

	private int _LogoRotationLeft;

	private int _LogoRotationRight;

	private int _SpineRotationLeft;

	private int _SpineRotationRight;

	private string m_FontFamilyName;

	/// <summary>
	/// Rotation choices in degrees, each paired with its display label.
	/// </summary>
	private readonly BindableCollection<KeyValuePair<int, string>> _Rotations;

	public System.Drawing.Color CoverColor
	{
		get
		{
			return _CoverColor;
		}
		set
		{
			// System.Drawing.Color equality also compares whether a color is named. So Color.Black
			// counts as a change against an unnamed black and still refreshes the preview.
			if (!(_CoverColor == value))
			{
				// Rebuilding from R, G and B drops the incoming alpha and the color's name, so the
				// stored color is always opaque.
				_CoverColor = System.Drawing.Color.FromArgb(value.R, value.G, value.B);
				NotifyOfPropertyChange(() => CoverColor);
				NotifyOfPropertyChange(() => CoverColorBrush);
				RefreshPreview();
			}
		}
	}

	/// <summary>
	/// A new opaque brush is built on each read, so the setter raises a notification for it too.
	/// </summary>
	public SolidColorBrush CoverColorBrush => new SolidColorBrush(new System.Windows.Media.Color
	{
		A = byte.MaxValue,
		R = CoverColor.R,
		G = CoverColor.G,
		B = CoverColor.B
	});

	public string DrawLogoLabel
	{
		get
		{
			// The label follows ForceTextLogo, whose setter raises a notification for this
			// property as well.
			if (!m_ForceTextLogo)
			{
				return Unbroken.ValtaLor.Properties.Strings.LabelDrawClearLogoImage;
			}
			return Unbroken.ValtaLor.Properties.Strings.LabelDrawPlainTextTitle;
		}
	}

	public bool EnableLogoLeft
	{
		get
		{
			return m_DrawLogoLeft;
		}
		set
		{
			if (m_DrawLogoLeft != value)
			{
				m_DrawLogoLeft = value;
				NotifyOfPropertyChange(() => EnableLogoLeft);
				RefreshPreview();
			}
		}
	}

	public bool EnableLogoRight
	{
		get
		{
			return _DrawLogoRight;
		}
		set
		{
			if (_DrawLogoRight != value)
			{
				_DrawLogoRight = value;
				NotifyOfPropertyChange(() => EnableLogoRight);
				RefreshPreview();
			}
		}
	}

	public bool EnableSpineLeft
	{
		get
		{
			return m_DrawSpineLeft;
		}
		set
		{
			if (m_DrawSpineLeft != value)
			{
				m_DrawSpineLeft = value;
				NotifyOfPropertyChange(() => EnableSpineLeft);
				RefreshPreview();
			}
		}
	}

	public bool EnableSpineRight
	{
		get
		{
			return _DrawSpineRight;
		}
		set
		{
			if (_DrawSpineRight != value)
			{
				_DrawSpineRight = value;
				NotifyOfPropertyChange(() => EnableSpineRight);
				RefreshPreview();
			}
		}
	}

	public bool ForceCoverColor
	{
		get
		{
			return _ForceCoverColor;
		}
		set
		{
			if (_ForceCoverColor != value)
			{
				_ForceCoverColor = value;
				NotifyOfPropertyChange(() => ForceCoverColor);
				RefreshPreview();
			}
		}
	}

	public bool ForceTextLogo
	{
		get
		{
			return m_ForceTextLogo;
		}
		set
		{
			if (m_ForceTextLogo != value)
			{
				m_ForceTextLogo = value;
				NotifyOfPropertyChange(() => ForceTextLogo);
				NotifyOfPropertyChange(() => DrawLogoLabel);
				RefreshPreview();
			}
		}
	}

	public System.Drawing.Color ForegroundColor
	{
		get
		{
			return _ForegroundColor;
		}
		set
		{
			if (!(_ForegroundColor == value))
			{
				_ForegroundColor = System.Drawing.Color.FromArgb(value.R, value.G, value.B);
				NotifyOfPropertyChange(() => ForegroundColor);
				NotifyOfPropertyChange(() => ForegroundColorBrush);
				RefreshPreview();
			}
		}
	}

	public SolidColorBrush ForegroundColorBrush => new SolidColorBrush(new System.Windows.Media.Color
	{
		A = byte.MaxValue,
		R = ForegroundColor.R,
		G = ForegroundColor.G,
		B = ForegroundColor.B
	});

	public string ForegroundColorLabel => Unbroken.ValtaLor.Properties.Strings.LabelTextForegroundColor;

	public int LogoRotationLeft
	{
		get
		{
			return _LogoRotationLeft;
		}
		set
		{
			if (_LogoRotationLeft != value)
			{
				_LogoRotationLeft = value;
				NotifyOfPropertyChange(() => LogoRotationLeft);
				RefreshPreview();
			}
		}
	}

	public int LogoRotationRight
	{
		get
		{
			return _LogoRotationRight;
		}
		set
		{
			if (_LogoRotationRight != value)
			{
				_LogoRotationRight = value;
				NotifyOfPropertyChange(() => LogoRotationRight);
				RefreshPreview();
			}
		}
	}

	public BindableCollection<KeyValuePair<int, string>> Rotations => _Rotations;

	public int SpineRotationLeft
	{
		get
		{
			return _SpineRotationLeft;
		}
		set
		{
			if (_SpineRotationLeft != value)
			{
				_SpineRotationLeft = value;
				NotifyOfPropertyChange(() => SpineRotationLeft);
				RefreshPreview();
			}
		}
	}

	public int SpineRotationRight
	{
		get
		{
			return _SpineRotationRight;
		}
		set
		{
			if (_SpineRotationRight != value)
			{
				_SpineRotationRight = value;
				NotifyOfPropertyChange(() => SpineRotationRight);
				RefreshPreview();
			}
		}
	}

	public System.Windows.Media.FontFamily TextFontFamily
	{
		get
		{
			// Without a chosen font, Segoe UI is used. The setter has no equality check, so every
			// assignment refreshes the preview.
			return new System.Windows.Media.FontFamily(m_FontFamilyName ?? "Segoe UI");
		}
		set
		{
			m_FontFamilyName = value.Source;
			NotifyOfPropertyChange(() => TextFontFamily);
			RefreshPreview();
		}
	}

	public string UsePlainTextLogoLabel => Unbroken.ValtaLor.Properties.Strings.LabelUsePlainTextAsClearLogo;

	public LongJewelCaseModelSettingsViewModel()
		: base(ModelType.LongJewelCase)
	{
		// Defaults are a black cover and white text, with logo and spine drawn on both sides. All
		// rotations start at 0.
		_CoverColor = System.Drawing.Color.Black;
		_ForegroundColor = System.Drawing.Color.White;
		m_DrawLogoLeft = true;
		_DrawLogoRight = true;
		m_DrawSpineLeft = true;
		_DrawSpineRight = true;
		_Rotations = new BindableCollection<KeyValuePair<int, string>>();
		Rotations.Add(new KeyValuePair<int, string>(0, "0°"));
		Rotations.Add(new KeyValuePair<int, string>(90, "90°"));
		Rotations.Add(new KeyValuePair<int, string>(180, "180°"));
		Rotations.Add(new KeyValuePair<int, string>(270, "270°"));
	}

	/// <summary>
	/// Same defaults as above. The platform owner is passed to the base class and is the one
	/// RefreshPreview updates.
	/// </summary>
	public LongJewelCaseModelSettingsViewModel(AddEditPlatformViewModel addEditPlatform)
		: base(ModelType.LongJewelCase, addEditPlatform)
	{
		_CoverColor = System.Drawing.Color.Black;
		_ForegroundColor = System.Drawing.Color.White;
		m_DrawLogoLeft = true;
		_DrawLogoRight = true;
		m_DrawSpineLeft = true;
		_DrawSpineRight = true;
		_Rotations = new BindableCollection<KeyValuePair<int, string>>();
		Rotations.Add(new KeyValuePair<int, string>(0, "0°"));
		Rotations.Add(new KeyValuePair<int, string>(90, "90°"));
		Rotations.Add(new KeyValuePair<int, string>(180, "180°"));
		Rotations.Add(new KeyValuePair<int, string>(270, "270°"));
	}

	/// <summary>
	/// Same defaults as above. The game page owner is passed to the base class and is the one
	/// RefreshPreview updates.
	/// </summary>
	public LongJewelCaseModelSettingsViewModel(AddEditGameModelSettingsPageViewModel addEditGame)
		: base(ModelType.LongJewelCase, addEditGame)
	{
		_CoverColor = System.Drawing.Color.Black;
		_ForegroundColor = System.Drawing.Color.White;
		m_DrawLogoLeft = true;
		_DrawLogoRight = true;
		m_DrawSpineLeft = true;
		_DrawSpineRight = true;
		_Rotations = new BindableCollection<KeyValuePair<int, string>>();
		Rotations.Add(new KeyValuePair<int, string>(0, "0°"));
		Rotations.Add(new KeyValuePair<int, string>(90, "90°"));
		Rotations.Add(new KeyValuePair<int, string>(180, "180°"));
		Rotations.Add(new KeyValuePair<int, string>(270, "270°"));
	}

	public override ModelSettings GetSettings()
	{
		// The cover color is saved only when ForceCoverColor is on. LogoFont and CaseColor are
		// saved only when the text logo is on, and the font falls back to Segoe UI.
		return new ModelSettings
		{
			ModelType = ModelType.LongJewelCase.Name,
			CoverColor = (ForceCoverColor ? CoverColor : ((System.Drawing.Color?)null)),
			ModelSize = null,
			LogoRotation = GetLogoRotation(),
			SpineRotation = GetSpineRotation(),
			UseFullScanImages = false,
			LogoFont = (m_ForceTextLogo ? (m_FontFamilyName ?? "Segoe UI") : null),
			CaseColor = (m_ForceTextLogo ? new System.Drawing.Color?(ForegroundColor) : ((System.Drawing.Color?)null))
		};
	}

	/// <summary>
	/// Builds "left,,right,", with an empty field for a side that is not drawn. Left at 90 and
	/// right at 270 give "90,,270,". Left off and right at 0 give ",,0,". Both sides off give
	/// ",,,".
	/// </summary>
	private string GetLogoRotation()
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (EnableLogoLeft)
		{
			stringBuilder.Append($"{LogoRotationLeft},");
		}
		else
		{
			stringBuilder.Append(",");
		}
		stringBuilder.Append(",");
		if (!EnableLogoRight)
		{
			stringBuilder.Append(",");
		}
		else
		{
			stringBuilder.Append($"{LogoRotationRight},");
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Uses the same layout as GetLogoRotation. Left at 180 with the right side off gives "180,,,".
	/// </summary>
	private string GetSpineRotation()
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!EnableSpineLeft)
		{
			stringBuilder.Append(",");
		}
		else
		{
			stringBuilder.Append($"{SpineRotationLeft},");
		}
		stringBuilder.Append(",");
		if (EnableSpineRight)
		{
			stringBuilder.Append($"{SpineRotationRight},");
		}
		else
		{
			stringBuilder.Append(",");
		}
		return stringBuilder.ToString();
	}

	public override void LoadSettings(ModelSettings settings)
	{
		// A missing CoverColor turns the override off, and the current _CoverColor stays as it
		// was.
		if (!settings.CoverColor.HasValue)
		{
			_ForceCoverColor = false;
		}
		else
		{
			_ForceCoverColor = true;
			_CoverColor = settings.CoverColor.Value;
		}
		// The rotation variables are reused for the spine calls below.
		m_DrawLogoLeft = settings.ShouldDrawLogo("Left", out var rotation);
		_LogoRotationLeft = rotation;
		_DrawLogoRight = settings.ShouldDrawLogo("Right", out var rotation2);
		_LogoRotationRight = rotation2;
		m_DrawSpineLeft = settings.ShouldDrawSpine("Left", out rotation);
		_SpineRotationLeft = rotation;
		_DrawSpineRight = settings.ShouldDrawSpine("Right", out rotation2);
		_SpineRotationRight = rotation2;
		// A non-blank LogoFont turns on the text logo, and a missing CaseColor falls back to
		// white. When the font is blank, the old font name and foreground color stay in place.
		if (!string.IsNullOrWhiteSpace(settings.LogoFont))
		{
			m_FontFamilyName = settings.LogoFont;
			m_ForceTextLogo = true;
			_ForegroundColor = settings.CaseColor ?? System.Drawing.Color.White;
		}
		else
		{
			m_ForceTextLogo = false;
		}
		// The fields were written without notifications, so Refresh updates every binding before a
		// single preview rebuild.
		Refresh();
		RefreshPreview();
	}

	public void SetBoxColor()
	{
		using ColorDialog colorDialog = new ColorDialog();
		colorDialog.AnyColor = true;
		colorDialog.FullOpen = true;
		// The dialog opens at the current color. Cancelling leaves the color unchanged. OK goes
		// through the property, which strips alpha and refreshes the preview.
		colorDialog.Color = CoverColor;
		if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
		{
			CoverColor = colorDialog.Color;
		}
	}

	public void SetFont()
	{
		// The 12 pt font only seeds the dialog. Only the chosen family name is kept, so the size
		// and style picked in the dialog are discarded.
		System.Drawing.Font font = new System.Drawing.Font(new System.Drawing.FontFamily(m_FontFamilyName ?? "Segoe UI"), 12f);
		using FontDialog fontDialog = new FontDialog();
		fontDialog.Font = font;
		fontDialog.FontMustExist = true;
		fontDialog.AllowSimulations = false;
		if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
		{
			m_FontFamilyName = fontDialog.Font.Name;
			// The field was set directly, so the notification and preview are raised by hand here.
			NotifyOfPropertyChange(() => TextFontFamily);
			RefreshPreview();
		}
	}

	public void SetForegroundColor()
	{
		using ColorDialog colorDialog = new ColorDialog();
		colorDialog.AnyColor = true;
		colorDialog.FullOpen = true;
		colorDialog.Color = ForegroundColor;
		if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
		{
			ForegroundColor = colorDialog.Color;
		}
	}

	private void RefreshPreview()
	{
		// Each non-null owner gets its own GetSettings result. When neither owner is set, nothing
		// happens.
		base.AddEditGame?.RefreshBoxModel(GetSettings());
		base.AddEditPlatform?.RefreshBoxModel(GetSettings());
	}
}
