namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The region names games are released under: the usual ones, then those the user's games carry.
    /// </summary>
    public static class Regions
    {
        private static readonly string[] StandardRegions =
        {
            "North America", "United States", "Canada", "Europe", "United Kingdom", "Germany", "France", "Italy", "Spain",
            "The Netherlands", "Sweden", "Norway", "Finland", "Russia", "Japan", "Korea", "China", "Asia", "Australia",
            "Brazil", "South America", "World",
        };

        public static List<string> GetList()
        {
            var regions = new List<string>(StandardRegions);
            var found = Root.DataManager?.GetAllRegions(true, true, true, false, false, false, false, false) ?? Enumerable.Empty<string>();
            foreach (var region in found.OrderBy(r => r, StringComparer.CurrentCultureIgnoreCase))
            {
                if (!regions.Contains(region, StringComparer.CurrentCultureIgnoreCase))
                {
                    regions.Add(region);
                }
            }

            return regions;
        }
    }
}
