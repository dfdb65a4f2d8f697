namespace Unbroken.ValtaLor.Search
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    // The MAME full set list (Metadata/Mame.xml, written from MAME's own list by MameDataExtractor), filtered as the
    // MAME full set wizard asks.
    public static partial class LocalDb
    {
        internal static string MameFullSetPath => Path.Combine(MetadataFolder, "Mame.xml");

        /// <summary>
        /// The games of the MAME list that pass the wizard's filters. Clones either go (with <paramref name="skipClones"/>)
        /// or stand as games of their own; of a parent and its clones the one of <paramref name="regionToPrioritize"/> (and,
        /// with <paramref name="prefer2Player"/>, one for two or more players) is kept as the game. With
        /// <paramref name="importClonesAsApps"/> the other versions of a kept game are listed in its Clones.
        /// </summary>
        public static IEnumerable<MameFileResult> GetMameFullSet(string regionToPrioritize, bool prefer2Player, bool skipClones, bool skipUnplayable,
            bool skipHacks, bool skipPrototypes, bool skipBootleg, bool skipMechanical, bool skipMature, bool skipQuiz, bool skipFruit,
            bool skipCasino, bool skipRhythm, bool skipTabletop, bool skipPlayChoice, bool skipMahjong, bool skipNonArcade, bool skipRequiresChd,
            int? maxButtons, bool skipDoubleJoy, bool skipLightGun, bool skipSpinner, bool skipTrackball, bool skipWheel, bool importClonesAsApps)
        {
            if (!File.Exists(MameFullSetPath))
                return new List<MameFileResult>();

            var kept = new List<(MameFileResult Result, XElement Row)>();
            foreach (var row in XDocument.Load(MameFullSetPath).Root.Elements("MameFile"))
            {
                string Text(string name) => (string)row.Element(name) ?? string.Empty;
                bool Flag(string name) => Text(name) == "true";
                bool Category(string word) => Text("Category").IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
                bool Name(string word) => Text("Name").IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0;
                var controls = new HashSet<string>(Text("Controls").Split(';'), StringComparer.OrdinalIgnoreCase);

                if (Flag("IsBios") || Flag("IsDevice") || Text("Runnable") == "false")
                    continue;
                if ((skipUnplayable && Text("Status") == "preliminary")
                    || (skipHacks && Name("hack"))
                    || (skipPrototypes && (Name("prototype") || Category("Prototype")))
                    || (skipBootleg && (Name("bootleg") || Text("Manufacturer").IndexOf("bootleg", StringComparison.OrdinalIgnoreCase) >= 0))
                    || (skipMechanical && (Flag("IsMechanical") || Category("Electromechanical")))
                    || (skipMature && Category("Mature"))
                    || (skipQuiz && Category("Quiz"))
                    || (skipFruit && Category("Fruit"))
                    || (skipCasino && Category("Casino"))
                    || (skipRhythm && Category("Rhythm"))
                    || (skipTabletop && Category("Tabletop"))
                    || (skipPlayChoice && (Text("Source").StartsWith("playch10", StringComparison.OrdinalIgnoreCase) || Name("PlayChoice-10")))
                    || (skipMahjong && Category("Mahjong"))
                    || (skipNonArcade && IsNonArcade(Text("Category")))
                    || (skipRequiresChd && Flag("RequiresChd"))
                    || (maxButtons.HasValue && int.TryParse(Text("Buttons"), out var buttons) && buttons > maxButtons.Value)
                    || (skipDoubleJoy && controls.Contains("doublejoy"))
                    || (skipLightGun && controls.Contains("lightgun"))
                    || (skipSpinner && controls.Contains("dial"))
                    || (skipTrackball && controls.Contains("trackball"))
                    || (skipWheel && (controls.Contains("paddle") || controls.Contains("pedal"))))
                    continue;

                var result = new MameFileResult
                {
                    Found = true,
                    FilePath = Text("FileName"),
                    FileNameWithoutExtension = Text("FileName"),
                    Name = Text("Name"),
                    CloneOf = Text("CloneOf"),
                    Developer = Text("Manufacturer"),
                    Publisher = Text("Manufacturer"),
                    Year = Text("Year"),
                    Genre = Text("Category").Replace(" * Mature *", string.Empty).Trim(),
                    PlayMode = Text("PlayMode"),
                    Series = Text("Series"),
                    Status = Text("Status"),
                    Source = Text("Source"),
                    Version = Text("Version"),
                    Region = Text("Region"),
                    RequiresChd = Flag("RequiresChd"),
                    IsVertical = Flag("IsVertical")
                };
                kept.Add((result, row));
            }

            if (!skipClones)
                return kept.Select(k => k.Result).ToList();

            // A parent and its clones form one game: keep the preferred version, the others become its clones.
            var results = new List<MameFileResult>();
            foreach (var family in kept.GroupBy(k => string.IsNullOrEmpty(k.Result.CloneOf) ? k.Result.FileNameWithoutExtension : k.Result.CloneOf, StringComparer.OrdinalIgnoreCase))
            {
                var members = family.ToList();
                var parent = members.FirstOrDefault(m => string.IsNullOrEmpty(m.Result.CloneOf));
                var best = members
                    .OrderByDescending(m => !string.IsNullOrEmpty(regionToPrioritize) && string.Equals(m.Result.Region, regionToPrioritize, StringComparison.OrdinalIgnoreCase))
                    .ThenByDescending(m => prefer2Player && m.Result.PlayMode.StartsWith("Multiplayer", StringComparison.Ordinal))
                    .ThenByDescending(m => ReferenceEquals(m.Result, parent.Result))
                    .First().Result;
                if (importClonesAsApps)
                    best.Clones = members.Select(m => m.Result).Where(r => !ReferenceEquals(r, best)).ToList();
                results.Add(best);
            }

            return results;
        }

        private static bool IsNonArcade(string category) =>
            new[] { "System /", "Computer", "Handheld", "Game Console", "Calculator", "Utilities", "Electronic Game" }
                .Any(c => category.IndexOf(c, StringComparison.OrdinalIgnoreCase) >= 0);
    }
}
