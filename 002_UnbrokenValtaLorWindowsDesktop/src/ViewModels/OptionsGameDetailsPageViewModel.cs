namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels;

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Data;

/// <summary>What the game details panel shows: one check box for each of the settings' ShowDetail... switches, the video, fanart and screenshots.</summary>
public class OptionsGameDetailsPageViewModel : OptionsPageViewModelBase
{
    private static readonly string[] OtherShownParts = { nameof(Settings.ShowDetailsVideo), nameof(Settings.ShowSidebarFanart), nameof(Settings.ShowSidebarScreenshots) };

    public OptionsGameDetailsPageViewModel()
        : base(Strings.LabelGameDetails)
    {
        Items = new List<DetailItem>(
            typeof(Settings).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.PropertyType == typeof(bool) && (p.Name.StartsWith("ShowDetail") && p.Name != nameof(Settings.ShowDetailsVideo) || OtherShownParts.Contains(p.Name)))
                .Select(p => new DetailItem(p, (bool)p.GetValue(Root.DataManager.Settings))));
    }

    public List<DetailItem> Items { get; }

    public override void Save()
    {
        foreach (var item in Items)
            item.Property.SetValue(Root.DataManager.Settings, item.IsChecked);
    }

    public class DetailItem : PropertyChangedBase
    {
        public DetailItem(PropertyInfo property, bool isChecked)
        {
            Property = property;
            IsChecked = isChecked;
            var name = property.Name.StartsWith("ShowDetails") ? property.Name.Substring("ShowDetails".Length)
                : property.Name.StartsWith("ShowDetail") ? property.Name.Substring("ShowDetail".Length)
                : property.Name.Substring("Show".Length);
            Label = Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");
        }

        public PropertyInfo Property { get; }

        public string Label { get; }

        public bool IsChecked { get; set; }
    }
}
