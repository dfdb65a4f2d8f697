using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>The list view's shown columns as <see cref="Data.Settings.ListViewVisibleColumnIndexPriorities"/> keeps them (written by ShowListContentGridColumnMenuAction).</summary>
    public static class ListViewColumns
    {
        /// <summary>The indexes of the columns the setting (the shown columns' indexes, comma separated) names; null when it names none, so the view's own choice stands.</summary>
        public static HashSet<int> GetVisibleIndexes(string setting)
        {
            var indexes = new HashSet<int>((setting ?? string.Empty).Split(',')
                .Select(part => int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) ? index : -1)
                .Where(index => index >= 0));
            return indexes.Count > 0 ? indexes : null;
        }
    }
}
