/*
 * Placeholder options page that passes its title to the base class and only shows a prompt to
 * choose a sub-page.
 */
using Unbroken.ValtaLor.Plugins;
using Unbroken.ValtaLor.Plugins.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels {
    public class OptionsBlankPageViewModel : OptionsPageViewModelBase {

        public OptionsBlankPageViewModel(string title) : base(title) {
           
        }

        public string Description {
            get {
                return Unbroken.ValtaLor.Properties.Strings.LabelSelectSubPage;
            }
        }

        /// <summary>
        /// The page has no settings, so saving does nothing.
        /// </summary>
        public override void Save() {

        }
    }
}
