/*
 * Backs a dialog for editing one of three AutoHotkey scripts kept in the application settings,
 * chosen by the AutoHotkeyScriptType passed to the constructor. The constructor picks the title,
 * icon, message and starting script text for that type. Ok writes the edited Script back to the
 * same settings property, then sets the window's DialogResult to true. Cancel sets it to false and
 * leaves the settings untouched. A WaitCursor is created at construction and disposed when the
 * attached view raises Loaded, so AttachView must receive a FrameworkElement for that disposal to
 * happen.
 */
using System.Windows;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class EditAutoHotkeyScriptViewModel : ViewModelBase
    {
        /// <summary>
        /// Selects which settings property is read and written; the constructor accepts only these
        /// three values.
        /// </summary>
        public enum AutoHotkeyScriptType { DosBox, ScummVm, Windows }

        /// <summary>
        /// Fixed at construction so Ok writes back to the same settings property the text was
        /// loaded from.
        /// </summary>
        private readonly AutoHotkeyScriptType _ScriptType;
        private readonly WaitCursor _WaitCursor;

        /// <summary>
        /// Set only after a FrameworkElement view has been seen, so a repeated AttachView call does
        /// not subscribe Loaded twice.
        /// </summary>
        private bool _IsLoaded;
        private readonly string _IconPath;
        private readonly string _Message;
        private string _Script;
        private readonly string _WindowTitle;

        public string CancelLabel
        {
            get
            {
                return Strings.LabelCancel;
            }
        }

        public string HelpLabel
        {
            get
            {
                return Strings.LabelHelp;
            }
        }

        public string IconPath
        {
            get
            {
                return _IconPath;
            }
        }

        public string Message
        {
            get
            {
                return _Message;
            }
        }

        public string OkLabel
        {
            get
            {
                return Strings.LabelOk;
            }
        }

        /// <summary>
        /// Working copy of the script; settings change only when Ok runs.
        /// </summary>
        public string Script
        {
            get
            {
                return _Script;
            }
            set
            {
                _Script = value;
            }
        }

        public string WindowTitle
        {
            get
            {
                return _WindowTitle;
            }
        }

        public EditAutoHotkeyScriptViewModel(AutoHotkeyScriptType scriptType)
        {
            _ScriptType = scriptType;

            switch (_ScriptType)
            {
                case AutoHotkeyScriptType.DosBox:
                    _WindowTitle = Strings.LabelEditAutoHotkeyScriptForDosBoxGames;
                    _IconPath = @"pack://application:,,,/WpfResources/DosBox.png";
                    _Message = Strings.LabelScriptRunDosBoxGame;
                    Script = Root.DataManager.Settings.DosBoxAutoHotkeyScript;
                    break;

                case AutoHotkeyScriptType.ScummVm:
                    _WindowTitle = Strings.LabelEditAutoHotkeyScriptForScummVmGames;
                    _IconPath = @"pack://application:,,,/WpfResources/ScummVM.png";
                    _Message = Strings.LabelScriptRunScummVmGame;
                    Script = Root.DataManager.Settings.ScummVmAutoHotkeyScript;
                    break;

                case AutoHotkeyScriptType.Windows:
                    _WindowTitle = Strings.LabelEditAutoHotkeyScriptForWindowsGames;
                    _IconPath = @"pack://application:,,,/WpfResources/Windows.png";
                    _Message = Strings.LabelScriptRunWindowsGame;
                    Script = Root.DataManager.Settings.WindowsAutoHotkeyScript;
                    break;

                default:
                    // Any other value, such as an integer cast to the enum, fails here, which is
                    // why Ok's switch needs no default case.
                    throw new System.ArgumentOutOfRangeException("scriptType");
            }

            _WaitCursor = new WaitCursor();
        }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);

            // A view that is not a FrameworkElement gets no Loaded handler, so the WaitCursor is
            // not disposed through this path.
            if (_IsLoaded || !(view is FrameworkElement element))
                return;

            _IsLoaded = true;
            element.Loaded += Loaded;
        }

        public void Cancel()
        {
            // Without a Window as the view there is no dialog result to set, so nothing happens.
            if (!(View is Window window))
                return;

            window.DialogResult = false;
        }

        public void Help()
        {
            Root.OpenWebLink("https://autohotkey.com/docs/AutoHotkey.htm");
        }

        public void Ok()
        {
            // Settings are updated before the view check, so they change even when the view is not
            // a Window.
            switch (_ScriptType)
            {
                case AutoHotkeyScriptType.DosBox:
                    Root.DataManager.Settings.DosBoxAutoHotkeyScript = Script;
                    break;

                case AutoHotkeyScriptType.ScummVm:
                    Root.DataManager.Settings.ScummVmAutoHotkeyScript = Script;
                    break;

                case AutoHotkeyScriptType.Windows:
                    Root.DataManager.Settings.WindowsAutoHotkeyScript = Script;
                    break;
            }

            if (!(View is Window window))
                return;

            window.DialogResult = true;
        }

        /// <summary>
        /// Handler subscribed in AttachView; disposes the WaitCursor created in the constructor.
        /// </summary>
        private void Loaded(object sender, RoutedEventArgs e)
        {
            _WaitCursor.Dispose();
        }
    }
}
