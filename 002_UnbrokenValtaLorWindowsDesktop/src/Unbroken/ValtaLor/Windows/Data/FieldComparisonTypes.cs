namespace Unbroken.ValtaLor.Windows.Data
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Linq;
    using Unbroken.ValtaLor.Properties;

    /// <summary>
    /// A comparison of a playlist filter (<see cref="PlaylistFilter.ComparisonTypeKey"/>): how a field's value is checked against the filter's value.
    /// </summary>
    public sealed class FieldComparisonType
    {
        private readonly Func<object, string, bool> m_Compare;

        public FieldComparisonType(string key, string label, Func<object, string, bool> compare)
        {
            Key = key;
            Label = label;
            m_Compare = compare;
        }

        public string Key { get; }

        public string Label { get; }

        /// <summary>Whether a field value (a string, string[], bool, number or date; null when empty) passes with the filter's value.</summary>
        public bool Compare(object fieldValue, string filterValue) => m_Compare(fieldValue, filterValue);

        public override string ToString() => Label;
    }

    /// <summary>The comparisons a playlist filter can use.</summary>
    public static class FieldComparisonTypes
    {
        public static readonly FieldComparisonType EqualTo = new FieldComparisonType("EqualTo", "Is", (v, f) => Texts(v).Any(t => string.Equals(t, f?.Trim(), StringComparison.CurrentCultureIgnoreCase)));
        public static readonly FieldComparisonType IsEmpty = new FieldComparisonType("IsEmpty", Strings.LabelEmpty, (v, f) => !Texts(v).Any());
        public static readonly FieldComparisonType IsNotEmpty = new FieldComparisonType("IsNotEmpty", "Is Not Empty", (v, f) => Texts(v).Any());
        public static readonly FieldComparisonType IsTrue = new FieldComparisonType("IsTrue", Strings.ValueYes, (v, f) => v is bool b && b);
        public static readonly FieldComparisonType IsFalse = new FieldComparisonType("IsFalse", Strings.ValueNo, (v, f) => !(v is bool b && b));
        public static readonly FieldComparisonType GreaterThan = new FieldComparisonType("GreaterThan", "Is Greater Than", (v, f) => Number(v) is double n && Number(f) is double m && n > m);
        public static readonly FieldComparisonType IsBetweenNumeric = new FieldComparisonType("IsBetweenNumeric", "Is Between", (v, f) => Number(v) is double n && Range(f, Number) is Tuple<double?, double?> r && r.Item1 <= n && n <= r.Item2);
        public static readonly FieldComparisonType IsBetweenDates = new FieldComparisonType("IsBetweenDates", "Is Between Dates", (v, f) => v is DateTime d && Range(f, Date) is Tuple<DateTime?, DateTime?> r && r.Item1 <= d.Date && d.Date <= r.Item2);
        public static readonly FieldComparisonType RecentDays = new FieldComparisonType("RecentDays", "In the Last Days", (v, f) => v is DateTime d && int.TryParse(f, out var days) && d.Date > DateTime.Today.AddDays(-days));
        public static readonly FieldComparisonType AchievementsSupported = new FieldComparisonType("AchievementsSupported", Strings.ValueYes, (v, f) => v != null);
        public static readonly FieldComparisonType AchievementsNotSupported = new FieldComparisonType("AchievementsNotSupported", Strings.ValueNo, (v, f) => v == null);
        public static readonly FieldComparisonType IsSteam = Store("IsSteam", Strings.ValueSteam);
        public static readonly FieldComparisonType IsEpicGames = Store("IsEpicGames", Strings.ValueEpicGames);
        public static readonly FieldComparisonType IsUplay = Store("IsUplay", Strings.ValueUbisoftConnect);
        public static readonly FieldComparisonType IsOrigin = Store("IsOrigin", Strings.ValueEa);
        public static readonly FieldComparisonType IsAmazon = Store("IsAmazon", Strings.ValueAmazonGames);
        public static readonly FieldComparisonType IsXbox = Store("IsXbox", "Xbox");
        public static readonly FieldComparisonType IsGog = Store("IsGog", Strings.ValueGog);
        public static readonly FieldComparisonType HasAnySavedGame = new FieldComparisonType("HasAnySavedGame", "Has Saved Game",
            (v, f) => v is int s && (((Fields.GameSaveFlag)s & (Fields.GameSaveFlag.SavedGame | Fields.GameSaveFlag.CloudSavedGame)) != 0));
        public static readonly FieldComparisonType HasAnySaveState = new FieldComparisonType("HasAnySaveState", "Has Save State",
            (v, f) => v is int s && (((Fields.GameSaveFlag)s & (Fields.GameSaveFlag.SaveState | Fields.GameSaveFlag.CloudSaveState)) != 0));

        private static readonly FieldComparisonType[] m_All =
        {
            EqualTo, IsEmpty, IsNotEmpty, IsTrue, IsFalse, GreaterThan, IsBetweenNumeric, IsBetweenDates, RecentDays, AchievementsSupported,
            AchievementsNotSupported, IsSteam, IsEpicGames, IsUplay, IsOrigin, IsAmazon, IsXbox, IsGog, HasAnySavedGame, HasAnySaveState,
        };

        public static FieldComparisonType GetByKey(string key) => m_All.FirstOrDefault(c => c.Key == key);

        /// <summary>Every comparison, as the playlist dialog offers them.</summary>
        public static FieldComparisonType[] All => m_All.ToArray();

        // a store comparison passes when the field's values (the game's store keys) hold its own key
        private static FieldComparisonType Store(string key, string label) =>
            new FieldComparisonType(key, label, (v, f) => Texts(v).Contains(key));

        private static string[] Texts(object value)
        {
            switch (value)
            {
                case null:
                    return new string[0];
                case string s:
                    return string.IsNullOrWhiteSpace(s) ? new string[0] : new[] { s.Trim() };
                case IEnumerable values:
                    return values.Cast<object>().SelectMany(Texts).ToArray();
                case IFormattable formattable:
                    return new[] { formattable.ToString(null, CultureInfo.InvariantCulture) };
                default:
                    return new[] { value.ToString() };
            }
        }

        private static double? Number(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : (double?)null;
                case IConvertible c when !(value is bool) && !(value is DateTime):
                    return c.ToDouble(CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }

        private static DateTime? Date(object value) =>
            DateTime.TryParse(value as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d.Date : (DateTime?)null;

        // "low AND high"
        private static Tuple<T?, T?> Range<T>(string value, Func<object, T?> parse) where T : struct
        {
            var parts = (value ?? string.Empty).Split(new[] { " AND " }, StringSplitOptions.None);
            if (parts.Length != 2 || !(parse(parts[0]) is T low) || !(parse(parts[1]) is T high))
            {
                return null;
            }

            return Tuple.Create<T?, T?>(low, high);
        }
    }
}
