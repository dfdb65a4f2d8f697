namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Drawing;
using System.Globalization;
using Unbroken.ValtaLor.Properties;
using WinForms = System.Windows.Forms;

/// <summary>The fonts of the main window: the sidebar's font, picked with the Windows font dialog.</summary>
public class OptionsFontPageViewModel : OptionsPageViewModelBase
{
    private Font _sidebarFont;

    public OptionsFontPageViewModel()
        : base(Strings.LabelFonts)
    {
        _sidebarFont = Root.DataManager.Settings.SidebarFont;
    }

    public Font SidebarFont
    {
        get => _sidebarFont;
        set
        {
            _sidebarFont = value;
            NotifyOfPropertyChange(() => SidebarFont);
            NotifyOfPropertyChange(() => SidebarFontText);
        }
    }

    public string SidebarFontText => _sidebarFont == null ? string.Empty : string.Format(CultureInfo.CurrentCulture, "{0}, {1}pt {2}", _sidebarFont.Name, _sidebarFont.SizeInPoints, _sidebarFont.Style);

    public void ChooseSidebarFont()
    {
        using var dialog = new WinForms.FontDialog { Font = _sidebarFont, ShowEffects = false };
        if (dialog.ShowDialog() == WinForms.DialogResult.OK)
            SidebarFont = dialog.Font;
    }

    public override void Save()
    {
        if (_sidebarFont != null)
            Root.DataManager.Settings.SidebarFont = _sidebarFont;
    }
}
