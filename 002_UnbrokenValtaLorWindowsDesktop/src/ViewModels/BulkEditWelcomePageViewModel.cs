namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System.Collections.Generic;
    using System.Globalization;
    using Properties;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>The first page of the bulk edit wizard: says how many games it changes.</summary>
    public class BulkEditWelcomePageViewModel : WizardTextPageViewModel
    {
        public BulkEditWelcomePageViewModel(List<Game> games)
            : base(Strings.LabelBulkEditWizard, string.Format(CultureInfo.CurrentCulture, Strings.MessageBulkEditWizardWelcome, games?.Count ?? 0))
        {
        }
    }
}
