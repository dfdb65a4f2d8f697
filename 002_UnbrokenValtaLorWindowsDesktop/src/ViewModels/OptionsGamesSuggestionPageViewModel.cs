namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System;

/// <summary>
/// The rules of one list of related games (similar games, recommended games, possible ports), kept as the saved data
/// text of a GameSuggester; the default rules can be restored.
/// </summary>
public class OptionsGamesSuggestionPageViewModel : OptionsPageViewModelBase
{
    private readonly Action<string> _save;
    private readonly string _defaultSaveData;
    private string _saveData;

    public OptionsGamesSuggestionPageViewModel(string title, string saveData, Action<string> save, string defaultSaveData)
        : base(title)
    {
        _save = save;
        _defaultSaveData = defaultSaveData;
        _saveData = string.IsNullOrWhiteSpace(saveData) ? defaultSaveData : saveData;
    }

    public string SaveData
    {
        get => _saveData;
        set
        {
            _saveData = value;
            NotifyOfPropertyChange(() => SaveData);
        }
    }

    public void ResetToDefault()
    {
        SaveData = _defaultSaveData;
    }

    public override void Save()
    {
        // The default rules are kept as no text, so that later default changes reach the user.
        _save(SaveData == _defaultSaveData ? null : SaveData);
    }
}
