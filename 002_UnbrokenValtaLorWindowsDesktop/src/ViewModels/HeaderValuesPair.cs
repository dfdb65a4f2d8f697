namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Linq;

    /// <summary>
    /// One line of the game details: a header ("Developer:") and its value; a value of a filterable field (one of
    /// <see cref="Unbroken.ValtaLor.Windows.Data.FilterTypes"/>) may hold several values separated by ';', each a filter of the sidebar.
    /// </summary>
    public class HeaderValuesPair
    {
        public HeaderValuesPair(string header, string value)
            : this(header, value, null)
        {
        }

        public HeaderValuesPair(string header, string value, string filterType)
        {
            Header = header;
            Value = value ?? string.Empty;
            FilterType = filterType;
            Values = filterType == null
                ? new[] { Value }
                : Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
        }

        public string Header { get; }

        public string Value { get; }

        /// <summary>The values shown one by one (the value itself when the line is no filter).</summary>
        public string[] Values { get; }

        /// <summary>The sidebar filter type the values select; null when the line is no filter.</summary>
        public string FilterType { get; }

        public bool IsFilter => FilterType != null;

        public override string ToString() => Header + " " + Value;
    }
}
