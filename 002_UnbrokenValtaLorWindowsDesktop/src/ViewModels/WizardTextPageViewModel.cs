using System.Windows;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// A wizard page that only shows a heading and a text (e.g. a welcome page); with addFinishButton its Next finishes the wizard.
    /// </summary>
    public class WizardTextPageViewModel : WizardPageViewModelBase
    {
        public WizardTextPageViewModel(string title, string text, bool addFinishButton = false, bool centered = false)
        {
            Title = title;
            Text = text;
            Centered = centered;
            if (addFinishButton)
            {
                IsFinish = true;
                NextButtonLabel = Unbroken.ValtaLor.Properties.Strings.LabelFinish;
            }
        }

        public string Text { get; }

        public bool Centered { get; }

        public TextAlignment TextAlignment => Centered ? TextAlignment.Center : TextAlignment.Left;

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
