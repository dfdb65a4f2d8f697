/*
 * Backs a wizard page with one boolean option, ImportDuplicates, which defaults to false; its
 * title and label are read from Strings, the lifecycle overrides do nothing, and validation never
 * fails.
 */
using System.Windows;
using Unbroken.ValtaLor.Windows;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class WindowsImportCustomOptionsViewModel : WizardPageViewModelBase
    {
		private bool m_ImportDuplicates;
		public bool ImportDuplicates
		{
			get
			{
				return this.m_ImportDuplicates;
			}
			set
			{
				this.m_ImportDuplicates = value;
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

        /// <summary>
        /// Returns true whatever ImportDuplicates holds, since neither value of the option is
        /// invalid.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
