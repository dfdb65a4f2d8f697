namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

/// <summary>The general options: the language of the texts, whether ROM files may be deleted with their games, and plain Windows styles.</summary>
public class OptionsGeneralPageViewModel : OptionsPageViewModelBase
{
    private string _languageSelected;
    private bool _allowDeletingRoms;
    private bool _useDefaultWindowsStyles;

    public OptionsGeneralPageViewModel()
        : base(Strings.LabelGeneral)
    {
        Languages = Culture.GetAvailableCultures().Select(c => new KeyValuePair<string, string>(c.Name, c.NativeName)).ToList();
        _languageSelected = Culture.GetActiveAvailableCultureCode();
        _allowDeletingRoms = Root.DataManager.Settings.AllowDeletingRoms;
        _useDefaultWindowsStyles = Root.DataManager.Settings.UseDefaultWindowsStyles;
    }

    /// <summary>The languages that have texts: culture code and its name in that language.</summary>
    public List<KeyValuePair<string, string>> Languages { get; }

    public string LanguageSelected
    {
        get => _languageSelected;
        set
        {
            _languageSelected = value;
            NotifyOfPropertyChange(() => LanguageSelected);
        }
    }

    public bool AllowDeletingRoms
    {
        get => _allowDeletingRoms;
        set
        {
            _allowDeletingRoms = value;
            NotifyOfPropertyChange(() => AllowDeletingRoms);
        }
    }

    public bool UseDefaultWindowsStyles
    {
        get => _useDefaultWindowsStyles;
        set
        {
            _useDefaultWindowsStyles = value;
            NotifyOfPropertyChange(() => UseDefaultWindowsStyles);
        }
    }

    public void FocusLanguageComboBox()
    {
        if (View == null)
            return;

        GetVisuals(View).OfType<ComboBox>().FirstOrDefault(c => c.Name == "LanguageComboBox")?.Focus();
    }

    public override void Save()
    {
        Root.DataManager.Settings.Language = LanguageSelected;
        Root.DataManager.Settings.AllowDeletingRoms = AllowDeletingRoms;
        Root.DataManager.Settings.UseDefaultWindowsStyles = UseDefaultWindowsStyles;
    }
}
