/*
 * Presents a game's custom fields as editable name/value rows and writes them back to the game on
 * save. OnFormLoad merges the game's own fields with every field name the data manager knows,
 * giving the extra names an empty value, and sorts the rows by name. Each row reloads its list of
 * suggested values from the data manager whenever its key changes. Save replaces the game's fields
 * with the rows as they stand.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Strings = Unbroken.ValtaLor.Properties.Strings;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddEditGameCustomFieldsPageViewModel : AddEditGamePageViewModelBase
    {
        public class CustomFieldData
        {
            private string key;
            readonly ObservableCollection<string> possibleValues;
            private string val;

            public CustomFieldData()
            {
                key = string.Empty;
                Value = string.Empty;
                possibleValues = new ObservableCollection<string>();
            }

            public CustomFieldData(string key, string value = "")
            {
                this.key = key;
                Value = value;
                this.possibleValues = new ObservableCollection<string>();
                // Unlike the parameterless constructor, this one loads suggestions at once. A null
                // or blank key passes the whitespace check in PopulatePossibleValues and leaves
                // the list empty.
                PopulatePossibleValues();
            }

            public string Key
            {
                get => key;
                set
                {
                    // Null is stored as an empty string, and setting the same key again skips
                    // reloading the suggestions.
                    if (key == (value ?? string.Empty))
                        return;
                    key = value ?? string.Empty;
                    PopulatePossibleValues();
                }
            }

            public ObservableCollection<string> PossibleValues => possibleValues;

            public string Value
            {
                get => this.val;
                set { this.val = value; }
            }

            private void PopulatePossibleValues()
            {
                PossibleValues.Clear();

                if (string.IsNullOrWhiteSpace(key))
                    return;

                foreach (var value in Root.DataManager.GetAllCustomFieldValues(Key, true, true, false, false, false, false, false))
                    PossibleValues.Add(value);
            }
        }

        readonly BindableCollection<CustomFieldData> customFields;

        public BindableCollection<CustomFieldData> CustomFields => customFields;

        public string NameLabel => Strings.LabelName;

        public string ValueLabel => Strings.LabelValue;

        public AddEditGameCustomFieldsPageViewModel()
            : base(Strings.FieldCustomFields)
        {
            customFields = new BindableCollection<CustomFieldData>();
        }

        public override void OnFormLoad(AddEditGameViewModel rootModel)
        {
            var pairsToAdd = new List<KeyValuePair<string, string>>();

            if (rootModel.Game?.CustomFields?.Count > 0)
            {
                foreach (var field in rootModel.Game.CustomFields)
                    pairsToAdd.Add(new KeyValuePair<string, string>(field.Name, field.Value));
            }

            var allCustomFieldNames = Root.DataManager?.GetAllCustomFieldNames();
            if (allCustomFieldNames?.Length > 0)
            {
                foreach (var name in allCustomFieldNames)
                {
                    var nameCopy = name;
                    // Names the game already has keep their stored value. For example, game
                    // {Genre: RPG} with known names [Genre, Studio] gives rows Genre=RPG and
                    // Studio with an empty value.
                    if (!pairsToAdd.Any(pair => pair.Key == nameCopy))
                        pairsToAdd.Add(new KeyValuePair<string, string>(nameCopy, string.Empty));
                }
            }

            foreach (var pair in pairsToAdd.OrderBy(pair => pair.Key))
                CustomFields.Add(new CustomFieldData(pair.Key, pair.Value));
        }

        public override void Save(Game game)
        {
            // Take is called until Count reaches zero, so no old field remains. Then every row,
            // including ones with an empty Value, is passed to AddCustomField.
            while (game.CustomFields.Count > 0)
                game.CustomFields.Take();

            foreach (var field in CustomFields)
                game.AddCustomField(field.Key, field.Value);
        }

        /// <summary>
        /// This page reports valid for any input.
        /// </summary>
        public override bool ValidateValues() => true;
    }
}
