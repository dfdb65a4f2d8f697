/*
 * Abstract base for view models that edit one model type's settings: subclasses turn their editor
 * state into a ModelSettings object through GetSettings and fill it back from one through
 * LoadSettings. The constructors copy the model type's name and display text, and at most one of
 * them stores a platform or game editing view model; the other stays null. The label properties
 * read Properties.Strings on each get, so views bind to resource text.
 */
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public abstract class ModelSettingsViewModelBase : ViewModelBase {
        public abstract ModelSettings GetSettings();
        public abstract void LoadSettings( ModelSettings settings );

        /// <summary>
        /// Null unless the constructor taking a game editor was used, so subclasses must check it
        /// before use.
        /// </summary>
        protected AddEditGameModelSettingsPageViewModel AddEditGame { get; }
        /// <summary>
        /// Null unless the constructor taking a platform editor was used.
        /// </summary>
        protected AddEditPlatformViewModel AddEditPlatform { get; }
        /// <summary>
        /// ToString returns this value, so a list that shows items by ToString shows this text.
        /// </summary>
        public string DisplayName { get; }
        public string TypeName { get; }

        /// <summary>
        /// Nothing is cached; each get reads the resource string again.
        /// </summary>
        public string ForceModelSizeLabel => Properties.Strings.LabelForceModelSize;
        public string WidthLabel => Properties.Strings.LabelWidthColon;
        public string HeightLabel => Properties.Strings.LabelHeightColon;
        public string DepthLabel => Properties.Strings.LabelDepthColon; 
        public string EnableFullScanImagesLabel => Properties.Strings.LabelEnableFullScanImages;
        public string ForceBoxBackgroundColorLabel => Properties.Strings.LabelForceBoxBackgroundColor;
        public string ForceCaseBackgroundColorLabel => Properties.Strings.LabelForceCaseBackgroundColor;
        public string ForceCoverBackgroundColorLabel => Properties.Strings.LabelForceCoverBackgroundColor;
        public string SpineWidthPercentageLabel => Properties.Strings.LabelSpineWidthPercentage;
        public string LeftSideLabel => Properties.Strings.LabelLeftSide;
        public string RightSideLabel => Properties.Strings.LabelRightSide;
        public string TopSideLabel => Properties.Strings.LabelTopSide;
        public string BottomSideLabel => Properties.Strings.LabelBottomSide;
        public string DrawSpineImageLabel => Properties.Strings.LabelDrawSpineImage;
        public string DrawClearLogoImageLabel => Properties.Strings.LabelDrawClearLogoImage;
        public string RotationLabel => Properties.Strings.LabelRotation;
        public string SpineLabel => Properties.Strings.LabelSpine;
        public string SpineImagesPrioritizedLabel => Properties.Strings.LabelSpineImagesPrioritized;
        public string LandscapeLabel => Properties.Strings.LabelLandscape;



        /// <summary>
        /// Neither owning editor is stored here, so AddEditGame and AddEditPlatform both stay null.
        /// </summary>
        protected ModelSettingsViewModelBase( ModelType modelType ) {
            this.TypeName = modelType.Name;
            this.DisplayName = modelType.DisplayString;
        }

        protected ModelSettingsViewModelBase( ModelType modelType, AddEditPlatformViewModel addEditPlatform ) {
            this.TypeName = modelType.Name;
            this.DisplayName = modelType.DisplayString;
            this.AddEditPlatform = addEditPlatform;
        }

        protected ModelSettingsViewModelBase( ModelType modelType, AddEditGameModelSettingsPageViewModel addEditGame ) {
            this.TypeName = modelType.Name;
            this.DisplayName = modelType.DisplayString;
            this.AddEditGame = addEditGame;
        }

        public override string ToString() => this.DisplayName;
    }
}
