/*
 * Lets the user set four DOSBox launch flags. The constructor reads each flag from nullable
 * settings, treating null as false, and Save writes all four back as concrete values. The exit
 * option is shown inverted.
 */
using System;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    /// <summary>
    /// The properties raise no change notifications, so the view only reads the values the
    /// constructor set when it binds.
    /// </summary>
    public class OptionsDosboxPageViewModel : OptionsPageViewModelBase
    {
        bool m_ShowAllCommands;
        bool m_DontExitDosBox;
        bool m_PauseBeforeCommands;
        bool m_PauseBeforeExit;

        public Boolean ShowAllCommands
        {
            get { return this.m_ShowAllCommands; }
            set { this.m_ShowAllCommands = value; }
        }
        public String ShowAllCommandsLabel => Strings.LabelShowAllDosboxCommands;

        public Boolean DontExitDosBox
        {
            get { return this.m_DontExitDosBox; }
            set { this.m_DontExitDosBox = value; }
        }
        public String DontExitDosBoxLabel => Strings.LabelDontExitDosboxOnGameExit;

        public Boolean PauseBeforeCommands
        {
            get { return this.m_PauseBeforeCommands; }
            set { this.m_PauseBeforeCommands = value; }
        }
        public String PauseBeforeCommandsLabel => Strings.LabelPauseBeforeCommands;

        public Boolean PauseBeforeExit
        {
            get { return this.m_PauseBeforeExit; }
            set { this.m_PauseBeforeExit = value; }
        }
        public String PauseBeforeExitLabel => Strings.LabelPauseBeforeDosboxExit;

        public OptionsDosboxPageViewModel()
            : base(Strings.LabelDosBox)
        {
            this.ShowAllCommands = Root.DataManager.Settings.ShowCommands ?? false;
            // The page shows the inverse of ExitDosBox. For example, true becomes false and false
            // becomes true, while null stays null through the negation and then falls back to
            // false.
            this.DontExitDosBox = !Root.DataManager.Settings.ExitDosBox ?? false;
            this.PauseBeforeCommands = Root.DataManager.Settings.PauseBeforeCommands ?? false;
            this.PauseBeforeExit = Root.DataManager.Settings.PauseBeforeExit ?? false;
        }

        public override void Save()
        {
            Root.DataManager.Settings.ShowCommands = this.ShowAllCommands;
            // Inverts the value again, so DontExitDosBox false is stored as ExitDosBox true. A
            // setting that was null is saved as true.
            Root.DataManager.Settings.ExitDosBox = !this.DontExitDosBox;
            Root.DataManager.Settings.PauseBeforeCommands = this.PauseBeforeCommands;
            Root.DataManager.Settings.PauseBeforeExit = this.PauseBeforeExit;
        }
    }
}
