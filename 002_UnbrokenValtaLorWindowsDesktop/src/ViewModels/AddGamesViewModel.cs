/*
 * Builds the list of ways to add games that the add-games window shows. Each option pairs a header
 * and detail text with an import or install action. When the view attaches, the window is stored
 * in a static property that every option shares, so picking any option closes that window and then
 * runs its action. AttachView must run before an option's Command is used; otherwise Window is
 * null and picking an option runs the action without closing anything.
 */
using Caliburn.Micro;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Desktop.DialogTheming.Controls;
using Unbroken.ValtaLor.Windows.Desktop.MenuActions;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddGamesViewModel : ViewModelBase
    {
        public class AddGamesOption
        {
            /// <summary>
            /// Static, so every option reads the same window, and each AttachView call overwrites
            /// it with the most recently attached view.
            /// </summary>
            public static Window Window { get; set; }

            private readonly ICommand _innerCommand;

            private readonly string _detail;

            private readonly string _header;

            private void InvokeCommand()
            {
                // The close is handed to Threading.Invoke at Input priority and the inner command
                // then runs with a null parameter. If the inner command is null, picking the
                // option only closes the window.
                Threading.Invoke(() => { Window?.Close(); }, DispatcherPriority.Input);

                _innerCommand?.Execute(null);
            }

            /// <summary>
            /// A new ActionCommand is created on each read. It wraps InvokeCommand, so binding to
            /// Command closes the window, unlike InnerCommand.
            /// </summary>
            public ICommand Command => new ActionCommand(InvokeCommand);

            /// <summary>
            /// Exposes the raw action, which runs without closing the window.
            /// </summary>
            public ICommand InnerCommand => _innerCommand;

            public string Detail => _detail;

            public string Header => _header;

            public AddGamesOption(string header, string detail, ICommand innerCommand)
            {
                _header = header;
                _detail = detail;
                _innerCommand = innerCommand;
            }
        }

        private readonly BindableCollection<AddGamesOption> _options;
        public BindableCollection<AddGamesOption> Options => _options;

        public string PageText => Strings.LabelHowWouldYouLikeToPopulateYourCollection;
        public string WindowTitle => Strings.LabelAddGames;

        public AddGamesViewModel()
        {
            // The order of entries here is the order of Options. Each action is the static Go
            // method of a menu-action class wrapped in an ActionCommand.
            _options = new BindableCollection<AddGamesViewModel.AddGamesOption>
            {
                new AddGamesOption(Strings.LabelImportRomFiles, Strings.MessageImportRomFiles, new ActionCommand(ImportRomFilesMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportMameFullset, Strings.MessageImportMameFullset, new ActionCommand(ImportMameArcadeFullSetMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportAmazonGames, Strings.MessageImportAmazonGamesv2, new ActionCommand(ImportAmazonGamesMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportEaGames, Strings.MessageImportEaGamesv2, new ActionCommand(ImportEaGamesMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportEpicGames, Strings.MessageImportEpicGamesv2, new ActionCommand(ImportEpicGamesMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportGogGames, Strings.MessageImportGogGamesv2, new ActionCommand(ImportGogGamesMenuAction.Go)),
                new AddGamesOption(Strings.LabelMicrosoftStoreXboxGames, Strings.MessageImportMicrosoftStoreXboxGamesv2, new ActionCommand(ImportXboxMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportSteamGames, Strings.MessageImportSteamGamesv2, new ActionCommand(ImportSteamGamesMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportUplayGames, Strings.MessageImportUplayGamesv2, new ActionCommand(ImportUplayGamesMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportMsDosGames, Strings.MessageImportMsDosGames, new ActionCommand(ImportDosGamesMenuAction.Go)),
                new AddGamesOption(Strings.LabelInstallMsDosGames, Strings.MessageInstallMsDosGames, new ActionCommand(InstallDosGameMenuAction.Go)),
                new AddGamesOption(Strings.LabelImportWindowsGames, Strings.MessageImportWindowsGames, new ActionCommand(ImportWindowsGamesMenuAction.Go)),
            };
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // If the attached view is not a Window, this sets the shared Window to null, so
            // options close nothing until a Window-based view attaches.
            AddGamesOption.Window = View as Window;
            // The minimise and maximise buttons are hidden only when the view is a Window and also
            // a ThemedWindow.
            if (AddGamesOption.Window != null && view is ThemedWindow themedWindow)
                themedWindow.MinMaxVisibility = Visibility.Collapsed;
        }
    }
}
