/*
 * Final bulk-edit wizard page, shown once changes are complete: entering it saves through the
 * field-select page, and from here the user can close the wizard or start over.
 */
namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using Properties;

    public class BulkEditApplyChangeViewModel : WizardPageViewModelBase
    {
        private readonly BulkEditFieldSelectPageViewModel m_FieldSelectPage;

        public string CloseWizardLabel => Strings.LabelCloseTheWizard;

        public string NoLabel => Strings.LabelNoMoreChanges;

        public string PageText => Strings.MessageWouldYouLikeToMakeMoreChanges;

        public string StartOverLabel => Strings.LabelStartOverWizard;

        public string YesLabel => Strings.LabelYesMakeMoreChanges;

        public BulkEditApplyChangeViewModel(BulkEditFieldSelectPageViewModel fieldSelectPage)
        {
            m_FieldSelectPage = fieldSelectPage;
            // Back and Next are off, so the page is left only through Close or StartOver.
            this.BackButtonEnabled = false;
            this.NextButtonEnabled = false;
            this.Title = Strings.LabelChangesCompletedSuccessfully;
        }

        public void Close() => this.WizardViewModel?.Window?.Close();

        public override void OnActivated()
        {
            // Runs Save on the field-select page each time this page is activated; skipped if no
            // page was given.
            m_FieldSelectPage?.Save();
        }

        public override void OnCancelled()
        {
        }

        public override void OnDeactivated()
        {
        }

        public void StartOver()
        {
            // Resets the field-select page before navigating back to that page type for another
            // change.
            m_FieldSelectPage?.Reset();
            this.WizardViewModel?.GoToPageType(typeof(BulkEditFieldSelectPageViewModel));
        }

        public override bool Validate() => true;
    }
}
