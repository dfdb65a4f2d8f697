using System.Windows;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class WindowsImportCustomOptionsViewModel : WizardPageViewModelBase
    {
		private bool m_DatabaseMessage;
		public bool ImportDuplicates
		{
			get
			{
				return this.m_DatabaseMessage;
			}
			set
			{
				this.m_DatabaseMessage = value;
			}
		}
		public string ImportDuplicatesLabel
		{
			get
			{
				return Strings.LabelForceImportingDuplicateGames;
			}
		}
		public WindowsImportCustomOptionsViewModel()
        {
			this.Title = Strings.LabelWouldYouLikeToSpecifyAnyCustomOptions;
        }

		public override void OnActivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
