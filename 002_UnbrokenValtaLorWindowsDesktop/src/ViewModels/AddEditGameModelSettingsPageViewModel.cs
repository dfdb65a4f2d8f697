/*
 * Lets a game override the default 3D model settings by choosing one of four preloaded settings
 * editors. On form load it reads the game's stored settings into the matching editor, and on save
 * it writes them back. Each change of the override flag or the selected editor passes that
 * editor's settings to the FlowModel in the view, so the preview redraws.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Properties;
using ValtaLor.Identifiers;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddEditGameModelSettingsPageViewModel : AddEditGamePageViewModelBase
    {
        private bool _overrideDefaultModelSettings;
        private Game _game;
        private ModelSettingsViewModelBase _selectedSettings;

        public Game Game
        {
            get => _game;
            private set => _game = value;
        }

        public bool IsPremium => PremiumExtension.IsPremium();

        public bool OverrideDefaultModelSettings
        {
            get => _overrideDefaultModelSettings;
            set
            {
                if (_overrideDefaultModelSettings == value)
                    return;

                _overrideDefaultModelSettings = value;
                NotifyOfPropertyChange(() => OverrideDefaultModelSettings);

                // Turning the override on selects the first editor as a default. Turning it off
                // clears the selection, which also redraws the preview with null settings.
                SelectedSettings = _overrideDefaultModelSettings ? PossibleModelSettings?.FirstOrDefault() : null;
            }
        }

        public static string OverrideDefaultModelSettingsLabel => Strings.LabelOverrideDefaultSettings;

        public BindableCollection<ModelSettingsViewModelBase> PossibleModelSettings { get; } = new BindableCollection<ModelSettingsViewModelBase>();
        public ICommand PremiumLinkCommand => new ActionCommand(() => Root.OpenWebLink("https://www.product-site.example/premium"));
        public string PremiumLinkLabel => Strings.LabelPremiumLink;
        public string PremiumMessage => Strings.Label3dModelsArePremium;

        public ModelSettingsViewModelBase SelectedSettings
        {
            get => _selectedSettings;
            set
            {
                // There is no equality check, so assigning the same editor again still raises both
                // notifications and redraws the preview.
                _selectedSettings = value;
                NotifyOfPropertyChange(() => SelectedSettings);
                NotifyOfPropertyChange(() => SelectedSettingsView);
                
                RefreshBoxModel(_selectedSettings?.GetSettings());
            }
        }

        public UIElement SelectedSettingsView
        {
            get
            {
                if (SelectedSettings == null)
                    return null;

                // The view is located and bound on each read of this property, which happens after
                // the SelectedSettingsView notification raised by the setter.
                var view = ViewLocator.LocateForModel(SelectedSettings, null, null);
                ViewModelBinder.Bind(SelectedSettings, view, null);
                return view;
            }
        }

        public AddEditGameModelSettingsPageViewModel()
            : base(Strings.LabelModelSettings)
        {
            // Preloading all possible model settings view models
            PossibleModelSettings.Add(new BoxModelSettingsViewModel(this));
            PossibleModelSettings.Add(new DvdCaseModelSettingsViewModel(this));
            PossibleModelSettings.Add(new JewelCaseModelSettingsViewModel(this));
            PossibleModelSettings.Add(new LongJewelCaseModelSettingsViewModel(this));
        }

        public override void OnFormLoad(AddEditGameViewModel rootModel)
        {
            Game = rootModel?.Game;
            
            // If the game has its own model settings, select the matching settings and load them in
            var settings = Game?.ModelSettings;
            if (settings != null)
            {
                // Setting the flag first selects the first editor. The next line replaces it with
                // the editor whose TypeName matches the stored ModelType, or null if none matches.
                OverrideDefaultModelSettings = true;
                SelectedSettings = PossibleModelSettings.FirstOrDefault(s => s.TypeName == settings.ModelType);
                // The redraw in the SelectedSettings setter runs before LoadSettings, so it uses
                // the editor's values from before the load.
                SelectedSettings?.LoadSettings(settings);
            }
        }

        public override void Save(Game game)
        {
            // When the override is off, the game's ModelSettings is set to null, whatever editor
            // was last selected.
            game.ModelSettings = _overrideDefaultModelSettings ? _selectedSettings?.GetSettings() : null;
        }

        public void RefreshBoxModel(ModelSettings settings)
        {
            // The ?. guards skip the redraw when no FlowModel is found in the view.
            var flowModel = FindVisualChildren<FlowModel>(View)?.FirstOrDefault();
            flowModel?.RedrawModel(Game, settings);
        }

        public override bool ValidateValues()
        {
            // This page has no checks of its own, so it never blocks saving.
            return true;
        }
    }
}
