/*
 * Final page of the Android export wizard, showing how many games the package will contain. The
 * count comes from the games page when that page is limited to selected games, and from the
 * platforms page otherwise.
 */
using System;
using System.Globalization;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidReadyWizardPageViewModel : WizardPageViewModelBase
    {
        private readonly ExportToAndroidGamesWizardPageViewModel _GamesModel;
        private readonly ExportToAndroidPlatformsWizardPageViewModel _PlatformsModel;

        public ExportToAndroidReadyWizardPageViewModel(ExportToAndroidGamesWizardPageViewModel gamesModel, ExportToAndroidPlatformsWizardPageViewModel platformsModel)
        {
            Title = Strings.LabelReadyToCreatePackage;

            _GamesModel = gamesModel;
            _PlatformsModel = platformsModel;
        }

        /// <summary>
        /// Recomputed on every read, so it reflects whatever the earlier pages currently hold.
        /// </summary>
        private int GameCount => this._GamesModel.SelectedGamesOnly ? this._GamesModel.SelectedGames.Count : this._PlatformsModel.SelectedGames.Count;

        public string ReadyLabel => String.Format(CultureInfo.CurrentCulture, Strings.LabelExportProcess, GameCount);

        public override bool Validate()
        {
            return true;
        }

        public override void OnActivated()
        {
            // Raising the change on each activation makes the view re-read ReadyLabel, so going
            // back, changing the selection and returning shows the new count.
            NotifyOfPropertyChange(() => ReadyLabel);
        }

        public override void OnDeactivated()
        {
        }

        public override void OnCancelled()
        {
        }
    }
}
