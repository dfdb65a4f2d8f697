namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Caliburn.Micro;
    using Properties;
    using Unbroken.ValtaLor.Data;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// Bulk edit wizard: the field to change and its new value. Text, yes/no and date fields get one value; fields
    /// holding several values (genres, developers...) get values to remove and values to add (";" between them).
    /// Save writes the change into every game of the wizard.
    /// </summary>
    public class BulkEditFieldSelectPageViewModel : WizardPageViewModelBase
    {
        public enum FieldKind
        {
            Text,
            Number,
            YesNo,
            Date,
            MultiString
        }

        /// <summary>A game field the bulk edit can change.</summary>
        public class EditableField
        {
            public EditableField(string name, FieldKind kind, Func<GameBase, object> get, Action<GameBase, object> set)
            {
                Name = name;
                Kind = kind;
                Get = get;
                Set = set;
            }

            public string Name { get; }

            public FieldKind Kind { get; }

            public Func<GameBase, object> Get { get; }

            public Action<GameBase, object> Set { get; }

            public override string ToString() => Name;
        }

        private readonly List<Game> m_Games;
        private EditableField m_SelectedField;
        private string m_TextValue;
        private bool m_YesNoValue;
        private DateTime? m_DateValue;

        public BulkEditFieldSelectPageViewModel(List<Game> games)
        {
            m_Games = games ?? new List<Game>();
            Title = Strings.LabelBulkEditWizard;
            Fields = new BindableCollection<EditableField>(CreateFields().OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase));
            FieldValues = new BindableCollection<string>();
        }

        public BindableCollection<EditableField> Fields { get; }

        /// <summary>The values the selected field has among all games (suggestions for the new value).</summary>
        public BindableCollection<string> FieldValues { get; }

        public EditableField SelectedField
        {
            get => m_SelectedField;
            set
            {
                m_SelectedField = value;
                FieldValues.Clear();
                if (value != null && value.Kind != FieldKind.YesNo && value.Kind != FieldKind.Date)
                {
                    FieldValues.AddRange(Root.DataManager.Games.Values
                        .SelectMany(g => SplitValues(value.Get(g)))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .OrderBy(v => v, StringComparer.CurrentCultureIgnoreCase));
                }

                NextButtonEnabled = value != null;
                NotifyOfPropertyChange(() => SelectedField);
                NotifyOfPropertyChange(() => SelectedFieldName);
                NotifyOfPropertyChange(() => TextVisibility);
                NotifyOfPropertyChange(() => YesNoVisibility);
                NotifyOfPropertyChange(() => DateVisibility);
                NotifyOfPropertyChange(() => MultiStringVisibility);
            }
        }

        public string SelectedFieldName => SelectedField?.Name;

        public string TextValue
        {
            get => m_TextValue;
            set { m_TextValue = value; NotifyOfPropertyChange(() => TextValue); }
        }

        public bool YesNoValue
        {
            get => m_YesNoValue;
            set { m_YesNoValue = value; NotifyOfPropertyChange(() => YesNoValue); }
        }

        public DateTime? DateValue
        {
            get => m_DateValue;
            set { m_DateValue = value; NotifyOfPropertyChange(() => DateValue); }
        }

        public Visibility TextVisibility => SelectedField?.Kind == FieldKind.Text || SelectedField?.Kind == FieldKind.Number ? Visibility.Visible : Visibility.Collapsed;

        public Visibility YesNoVisibility => SelectedField?.Kind == FieldKind.YesNo ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DateVisibility => SelectedField?.Kind == FieldKind.Date ? Visibility.Visible : Visibility.Collapsed;

        public Visibility MultiStringVisibility => SelectedField?.Kind == FieldKind.MultiString ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>The view's box of values to remove (";" between them) from a several-values field.</summary>
        public TextBox MultiStringRemoveBox { get; private set; }

        /// <summary>The view's box of values to add (";" between them) to a several-values field.</summary>
        public TextBox MultiStringAddBox { get; private set; }

        /// <summary>True when a platform change also moves the games' images to the new platform's folders (set by the platform change page).</summary>
        public bool MoveImagesOnPlatformChange { get; set; }

        /// <summary>The new value as the field stores it (null for an empty value).</summary>
        public object FieldValue
        {
            get
            {
                switch (SelectedField?.Kind)
                {
                    case FieldKind.YesNo:
                        return YesNoValue;
                    case FieldKind.Date:
                        return DateValue;
                    case FieldKind.Number:
                        return int.TryParse(TextValue?.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out var number) ? number : (object)null;
                    case FieldKind.Text:
                        return string.IsNullOrWhiteSpace(TextValue) ? null : TextValue.Trim();
                    default:
                        return null;
                }
            }
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (view is FrameworkElement element)
            {
                MultiStringRemoveBox = element.FindName("MultiStringRemoveBox") as TextBox ?? MultiStringRemoveBox;
                MultiStringAddBox = element.FindName("MultiStringAddBox") as TextBox ?? MultiStringAddBox;
            }
        }

        public override void OnActivated()
        {
            NextButtonEnabled = SelectedField != null;
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate()
        {
            if (SelectedField == null)
                return false;

            if (SelectedField.Kind == FieldKind.Number && !string.IsNullOrWhiteSpace(TextValue) && FieldValue == null)
            {
                MessageBoxManager.ShowError(WizardViewModel?.Window, string.Format(CultureInfo.CurrentCulture, "{0}: {1}", SelectedField.Name, TextValue));
                return false;
            }

            return true;
        }

        /// <summary>Writes the new value into every game (and moves their images when the platform changes and that was asked).</summary>
        public void Save()
        {
            var field = SelectedField;
            if (field == null)
                return;

            var remove = SplitValues(MultiStringRemoveBox?.Text);
            var add = SplitValues(MultiStringAddBox?.Text);
            var value = FieldValue;
            foreach (var game in m_Games)
            {
                if (game == null)
                    continue;

                if (field.Kind == FieldKind.MultiString)
                {
                    var values = SplitValues(field.Get(game))
                        .Where(v => !remove.Contains(v, StringComparer.OrdinalIgnoreCase))
                        .ToList();
                    values.AddRange(add.Where(a => !values.Contains(a, StringComparer.OrdinalIgnoreCase)));
                    field.Set(game, values);
                }
                else
                {
                    if (field.Name == Strings.FieldPlatform && MoveImagesOnPlatformChange && value is string platform
                        && !string.Equals(platform, game.Platform, StringComparison.OrdinalIgnoreCase))
                    {
                        MoveImages(game, platform);
                    }

                    field.Set(game, value);
                }

                game.DateModified = DateTime.Now;
            }
        }

        /// <summary>Forgets the chosen field and values (the wizard starts over).</summary>
        public void Reset()
        {
            SelectedField = null;
            TextValue = null;
            YesNoValue = false;
            DateValue = null;
            MoveImagesOnPlatformChange = false;
            if (MultiStringRemoveBox != null)
                MultiStringRemoveBox.Text = string.Empty;
            if (MultiStringAddBox != null)
                MultiStringAddBox.Text = string.Empty;
        }

        /// <summary>Moves the game's image files from its platform's image folders to the new platform's, keeping type and region folders.</summary>
        internal static void MoveImages(Game game, string newPlatform)
        {
            foreach (var imageType in Plugins.Data.ImageTypes.GetList())
            {
                var oldFolder = game.GetImagesFolder(imageType);
                var newFolder = Path.Combine(NamingHelper.RootFolder, "Images", NamingHelper.CoerceValidFileName(newPlatform), imageType);
                foreach (var file in game.GetImageFilePathsForAllRegions(imageType))
                {
                    try
                    {
                        var relative = file.Substring(oldFolder.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                        var destination = Path.Combine(newFolder, relative);
                        Directory.CreateDirectory(Path.GetDirectoryName(destination));
                        for (var i = 2; File.Exists(destination); i++)
                            destination = Path.Combine(Path.GetDirectoryName(destination), Path.GetFileNameWithoutExtension(file) + "-" + i.ToString("00", CultureInfo.InvariantCulture) + Path.GetExtension(file));
                        File.Move(file, destination);
                    }
                    catch (Exception ex)
                    {
                        Root.Logging?.PublishIgnoredException(ex);
                    }
                }
            }

            game.ClearAllImageCaches();
        }

        internal static List<string> SplitValues(object value)
        {
            IEnumerable<string> values;
            if (value is string s)
                values = s.Split(';');
            else if (value is IEnumerable<string> list)
                values = list;
            else if (value == null)
                values = Enumerable.Empty<string>();
            else
                values = new[] { Convert.ToString(value, CultureInfo.CurrentCulture) };

            return values.Where(v => v != null).Select(v => v.Trim()).Where(v => v.Length > 0).ToList();
        }

        private static string JoinValues(object value) => string.Join("; ", SplitValues(value));

        private static IEnumerable<EditableField> CreateFields()
        {
            yield return new EditableField(Strings.FieldPlatform, FieldKind.Text, g => g.Platform, (g, v) => g.Platform = v as string);
            yield return new EditableField(Strings.FieldRating, FieldKind.Text, g => g.Rating, (g, v) => g.Rating = v as string);
            yield return new EditableField(Strings.FieldRegion, FieldKind.Text, g => g.Region, (g, v) => g.Region = v as string);
            yield return new EditableField(Strings.FieldStatus, FieldKind.Text, g => g.Status, (g, v) => g.Status = v as string);
            yield return new EditableField(FilterTypes.Source, FieldKind.Text, g => g.Source, (g, v) => g.Source = v as string);
            yield return new EditableField(FilterTypes.ReleaseType, FieldKind.Text, g => g.ReleaseType, (g, v) => g.ReleaseType = v as string);
            yield return new EditableField(Strings.FieldVersion, FieldKind.Text, g => g.Version, (g, v) => g.Version = v as string);
            yield return new EditableField(Strings.FieldNotes, FieldKind.Text, g => g.Notes, (g, v) => g.Notes = v as string);
            yield return new EditableField(Strings.FieldMaxPlayers, FieldKind.Number, g => g.MaxPlayers, (g, v) => g.MaxPlayers = v as int?);
            yield return new EditableField(Strings.FieldReleaseDate, FieldKind.Date, g => g.ReleaseDate, (g, v) => g.ReleaseDate = v as DateTime?);
            yield return new EditableField(Strings.FieldFavorite, FieldKind.YesNo, g => g.Favorite, (g, v) => g.Favorite = v is true);
            yield return new EditableField(Strings.FieldComplete, FieldKind.YesNo, g => g.Completed, (g, v) => g.Completed = v is true);
            yield return new EditableField(Strings.FieldInstalled, FieldKind.YesNo, g => g.Installed, (g, v) => g.Installed = v is true);
            yield return new EditableField(FilterTypes.Portable, FieldKind.YesNo, g => g.Portable, (g, v) => g.Portable = v is true);
            yield return new EditableField(Strings.FieldGenre, FieldKind.MultiString, g => g.Genres, (g, v) => g.Genres = SplitValues(v));
            yield return new EditableField(Strings.FieldDeveloper, FieldKind.MultiString, g => g.Developer, (g, v) => g.Developer = JoinValues(v));
            yield return new EditableField(FilterTypes.Publisher, FieldKind.MultiString, g => g.Publisher, (g, v) => g.Publisher = JoinValues(v));
            yield return new EditableField(Strings.FieldPlayMode, FieldKind.MultiString, g => g.PlayMode, (g, v) => g.PlayMode = JoinValues(v));
            yield return new EditableField(Strings.FieldSeries, FieldKind.MultiString, g => g.Series, (g, v) => g.Series = JoinValues(v));
        }
    }
}
