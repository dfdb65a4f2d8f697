/*
 * First page of the Android export wizard. It shows the welcome text and a download prompt, hides
 * the back button, and makes each hyperlink in its view open through the application's web-link
 * handler.
 */
using System.Linq;
using System.Windows;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class ExportToAndroidWelcomeWizardPageViewModel : WizardPageViewModelBase
    {

        private bool _IsLinkAttachedAlready;

        public ExportToAndroidWelcomeWizardPageViewModel()
        {
            Title = Strings.LabelWelcomeToExportAndroidWizard;
            ShowBackButton = false;
        }

        public string WelcomeLabel => Strings.LabelAndroidWizardWelcomev2;

        public string DownloadLabel => Strings.LabelDownloadValtaLorAndroid;

        public override bool Validate()
        {
            return true;
        }

        public override void OnActivated()
        {
        }

        public override void OnDeactivated()
        {
        }

        public override void OnCancelled()
        {
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // The flag makes the Click handlers attach only once, so attaching the view again does
            // not open each link several times per click. Only hyperlinks present in the first
            // attached view are wired.
            if (!_IsLinkAttachedAlready)
            {
                _IsLinkAttachedAlready = true;

                foreach (var link in ViewModelBase.GetVisuals(View).OfType<System.Windows.Documents.Hyperlink>())
                {
                    link.Click += (sender, args) =>
                    {
                        // The handler captures its own link and passes that link's absolute URI,
                        // not the sender's.
                        Root.OpenWebLink(link.NavigateUri.AbsoluteUri);
                    };
                }
            }
        }
    }
}
