namespace Unbroken
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A list of names in which names differing only by case are the same name; empty names are left out.
    /// </summary>
    public class CaseInsensitiveStringCollection : List<string>
    {
        public new void Add(string value)
        {
            if (!string.IsNullOrWhiteSpace(value) && !this.Any(v => string.Equals(v, value.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                base.Add(value.Trim());
            }
        }

        public new void AddRange(IEnumerable<string> values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        public new void Sort() => Sort(StringComparer.CurrentCultureIgnoreCase);
    }
}
