namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// The languages the program's texts are shown in: English (the neutral resources) and every culture
    /// whose satellite resources stand beside the program. The chosen one is kept in Settings.Language.
    /// </summary>
    public static class Culture
    {
        public const string DefaultCultureCode = "en";

        /// <summary>The cultures that have texts: English and each folder beside the program holding this assembly's satellite resources.</summary>
        public static IList<CultureInfo> GetAvailableCultures()
        {
            var cultures = new List<CultureInfo> { CultureInfo.GetCultureInfo(DefaultCultureCode) };
            var assembly = typeof(Culture).Assembly;
            var folder = Path.GetDirectoryName(assembly.Location);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return cultures;
            }

            var resourceFile = assembly.GetName().Name + ".resources.dll";
            foreach (var directory in Directory.GetDirectories(folder))
            {
                if (!File.Exists(Path.Combine(directory, resourceFile)))
                {
                    continue;
                }

                try
                {
                    var culture = CultureInfo.GetCultureInfo(Path.GetFileName(directory));
                    if (!cultures.Any(c => c.Name.Equals(culture.Name, StringComparison.OrdinalIgnoreCase)))
                    {
                        cultures.Add(culture);
                    }
                }
                catch (CultureNotFoundException)
                {
                }
            }

            return cultures;
        }

        /// <summary>The available culture's code that matches <paramref name="cultureCode"/> (exactly, then by language), or null.</summary>
        public static string FindAvailableCultureCode(string cultureCode)
        {
            if (string.IsNullOrWhiteSpace(cultureCode))
            {
                return null;
            }

            var available = GetAvailableCultures();
            var exact = available.FirstOrDefault(c => c.Name.Equals(cultureCode, StringComparison.OrdinalIgnoreCase));
            if (exact != null)
            {
                return exact.Name;
            }

            var language = cultureCode.Split('-')[0];
            return available.FirstOrDefault(c => c.TwoLetterISOLanguageName.Equals(language, StringComparison.OrdinalIgnoreCase))?.Name;
        }

        /// <summary>The code of the language in use: the saved one when it has texts, else the system's, else English.</summary>
        public static string GetActiveAvailableCultureCode()
        {
            return FindAvailableCultureCode(Root.DataManager?.Settings?.Language)
                ?? FindAvailableCultureCode(CultureInfo.InstalledUICulture.Name)
                ?? DefaultCultureCode;
        }

        /// <summary>Shows the texts in <paramref name="cultureCode"/>, or in the saved language when it is null.</summary>
        public static void ApplySavedCulture(string cultureCode)
        {
            var code = FindAvailableCultureCode(cultureCode) ?? GetActiveAvailableCultureCode();
            var culture = CultureInfo.GetCultureInfo(code);
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Unbroken.ValtaLor.Properties.Strings.Culture = culture;
        }
    }
}
