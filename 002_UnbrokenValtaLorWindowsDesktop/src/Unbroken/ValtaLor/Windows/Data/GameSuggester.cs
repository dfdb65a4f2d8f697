namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Unbroken.ValtaLor.Data;

    /// <summary>
    /// Finds the games related to one game (similar games, recommended games, possible ports) by rules kept as saved data
    /// text (the options' related games pages): each rule names a field (<see cref="Fields"/> key, or "Title") whose value
    /// a suggested game must share with the game ("Same") or must not share ("Different").
    /// </summary>
    public class GameSuggester
    {
        public const string TitleFieldKey = "Title";

        private const int DefaultMaxCount = 10;

        private readonly GameBase m_Game;

        private readonly List<Rule> m_Rules = new List<Rule>();

        public GameSuggester(GameBase game, string saveData)
        {
            m_Game = game;
            MaxCount = DefaultMaxCount;
            if (string.IsNullOrWhiteSpace(saveData))
            {
                return;
            }

            try
            {
                var root = XElement.Parse(saveData);
                if (int.TryParse((string)root.Attribute("MaxCount"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var maxCount) && maxCount > 0)
                {
                    MaxCount = maxCount;
                }

                foreach (var element in root.Elements("Rule"))
                {
                    var key = (string)element.Attribute("Field");
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        m_Rules.Add(new Rule(key, !string.Equals((string)element.Attribute("Match"), "Different", StringComparison.OrdinalIgnoreCase)));
                    }
                }
            }
            catch (Exception ex)
            {
                Root.Logging?.PublishIgnoredException(ex);
                m_Rules.Clear();
            }
        }

        private GameSuggester(GameBase game, params Rule[] rules)
        {
            m_Game = game;
            MaxCount = DefaultMaxCount;
            m_Rules.AddRange(rules);
        }

        public int MaxCount { get; }

        /// <summary>Games of the same genres on the same platform.</summary>
        public static GameSuggester GetSimilarGamesDefault(GameBase game = null) =>
            new GameSuggester(game, new Rule(Fields.Genre.Key, true), new Rule(Fields.Platform.Key, true));

        /// <summary>Games of the same developer.</summary>
        public static GameSuggester GetRecommendedGamesDefault(GameBase game = null) =>
            new GameSuggester(game, new Rule(Fields.Developer.Key, true));

        /// <summary>The same title on other platforms.</summary>
        public static GameSuggester GetPossiblePorts(GameBase game = null) =>
            new GameSuggester(game, new Rule(TitleFieldKey, true), new Rule(Fields.Platform.Key, false));

        public string ToSaveData()
        {
            var root = new XElement("GameSuggester", new XAttribute("MaxCount", MaxCount.ToString(CultureInfo.InvariantCulture)));
            foreach (var rule in m_Rules)
            {
                root.Add(new XElement("Rule", new XAttribute("Field", rule.FieldKey), new XAttribute("Match", rule.Same ? "Same" : "Different")));
            }

            return root.ToString();
        }

        /// <summary>The games of the library that pass every rule, the best rated first; none without a game or rules.</summary>
        public List<GameSuggestion> GetSuggestions()
        {
            if (m_Game == null || m_Rules.Count == 0 || Root.DataManager == null)
            {
                return new List<GameSuggestion>();
            }

            var own = m_Rules.Select(r => Texts(GetValue(r.FieldKey, m_Game))).ToList();
            if (m_Rules.Where((r, i) => r.Same && own[i].Count == 0).Any())
            {
                return new List<GameSuggestion>();
            }

            return Root.DataManager.Games.Values
                .Where(g => g != null && g.Id != m_Game.Id && !g.Hide)
                .Where(g => m_Rules.Select((r, i) => r.Same == Texts(GetValue(r.FieldKey, g)).Overlaps(own[i])).All(b => b))
                .OrderByDescending(g => g.CommunityOrLocalStarRating)
                .ThenBy(g => g.Title, StringComparer.CurrentCultureIgnoreCase)
                .Take(MaxCount)
                .Select(g => new GameSuggestion(g))
                .ToList();
        }

        private static object GetValue(string key, GameBase game) =>
            key == TitleFieldKey ? game.Title : Fields.GetField(key)?.GetValueFunction(game);

        private static HashSet<string> Texts(object value)
        {
            var texts = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            switch (value)
            {
                case null:
                    break;
                case string s:
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        texts.Add(s.Trim());
                    }

                    break;
                case IEnumerable values:
                    foreach (var item in values)
                    {
                        texts.UnionWith(Texts(item));
                    }

                    break;
                case IFormattable formattable:
                    texts.Add(formattable.ToString(null, CultureInfo.InvariantCulture));
                    break;
                default:
                    texts.Add(value.ToString());
                    break;
            }

            return texts;
        }

        private sealed class Rule
        {
            public Rule(string fieldKey, bool same)
            {
                FieldKey = fieldKey;
                Same = same;
            }

            public string FieldKey { get; }

            public bool Same { get; }
        }
    }
}
