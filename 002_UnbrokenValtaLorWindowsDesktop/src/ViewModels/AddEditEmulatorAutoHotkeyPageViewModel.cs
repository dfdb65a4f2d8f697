/*
 * Edits one AutoHotkey script for an emulator form, with loading, saving and default lookup
 * supplied by the caller as callbacks. OnFormLoad takes the starting text from the load callback
 * and subscribes to the details page's EmulatorSelected event, so picking an emulator swaps in
 * that emulator's default script. OnPageEnter reads the pause screen page's enable flag each time,
 * and that flag together with the premium state decides whether the controls are editable and
 * which notice shows. Save hands the current text to the save callback.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using Unbroken.ValtaLor.Properties;
using Unbroken.ValtaLor.Windows.Desktop.Commands;
using Unbroken.ValtaLor.Windows.Data;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class AddEditEmulatorAutoHotkeyPageViewModel : AddEditEmulatorPageViewModelBase
    {
        private readonly Action<string> m_OnSaveAction;
        private readonly bool m_IsPauseScript;
        private readonly bool m_PremiumOnly;
        private readonly Func<string> m_OnLoadAction;
        private readonly Func<string, string> m_GetDefault;
        private AddEditEmulatorViewModel m_RootModel;
        private bool m_IsPauseScreenEnabled;
        private string m_Script;

        /// <summary>
        /// A pause script is editable only while the pause screen page has it enabled, and a
        /// non-pause script ignores that flag; both also need premium unless the page was built
        /// with premiumOnly false.
        /// </summary>
        public bool EnableControls => IsPremium && (m_IsPauseScreenEnabled || !m_IsPauseScript);
        public string HelpLabel => Strings.LabelHelp;
		public ICommand HelpCommand => new ActionCommand(() => Root.OpenWebLink("https://autohotkey.com/docs/AutoHotkey.htm"));
		public bool IsPremium => Root.IsValtaLorPremium || !m_PremiumOnly;
		public string PauseScreenMessage => Strings.MessageNoChangesCanBeMadeWhilePauseScreenDisabled;
        /// <summary>
        /// The premium notice wins: when it is visible this message is collapsed, so at most one
        /// shows, e.g. a non-premium user with a disabled pause screen sees only the premium
        /// notice.
        /// </summary>
        public Visibility PauseScreenMessageVisibility => PremiumNotificationVisibility == Visibility.Visible ? Visibility.Collapsed : (m_IsPauseScript && !m_IsPauseScreenEnabled ? Visibility.Visible : Visibility.Collapsed);
        public Visibility PremiumNotificationVisibility => IsPremium ? Visibility.Collapsed : Visibility.Visible;
        public string ResetToDefaultLabel => Strings.LabelResetToDefault;
		public ICommand ResetToDefaultCommand => new ActionCommand(OnResetToDefault);

        public string Script
        {
            get { return m_Script; }
            // The setter raises no change notification, so the methods that replace the text call
            // NotifyOfPropertyChange themselves.
            set { m_Script = value; }
        }

        /// <summary>
        /// Any callback may be null: loading or resetting then yields an empty string and saving
        /// does nothing.
        /// </summary>
        public AddEditEmulatorAutoHotkeyPageViewModel(string title, Func<string, string> getDefault, Func<string> onLoadAction, Action<string> onSaveAction, bool premiumOnly = true, bool isPauseScript = true) : base(title)
        {
            m_GetDefault = getDefault;
            m_IsPauseScript = isPauseScript;
            m_OnLoadAction = onLoadAction;
            m_OnSaveAction = onSaveAction;
            m_PremiumOnly = premiumOnly;
        }

        public override void OnFormLoad(AddEditEmulatorViewModel rootModel)
        {
            m_RootModel = rootModel;
            Script = m_OnLoadAction?.Invoke() ?? string.Empty;

            // Without a root model or details page no subscription is made, and selecting an
            // emulator will not reset the script.
            var detailModel = rootModel?.GetChild<AddEditEmulatorDetailsPageViewModel>();
			if (detailModel != null)
				detailModel.EmulatorSelected += ResetToDefault;
        }

        public override void OnPageEnter()
        {
			// Re-read on every entry because the flag may have been changed on the pause screen
			// page since the last visit; a missing root or page counts as disabled.
			m_IsPauseScreenEnabled = m_RootModel?.GetChild<AddEditEmulatorPauseScreenPageViewModel>()?.EnablePauseScreen ?? false;
            NotifyOfPropertyChange(() => EnableControls);
		}

        public void ResetToDefault(string emulatorName)
        {
            Script = m_GetDefault?.Invoke(emulatorName) ?? string.Empty;
            NotifyOfPropertyChange(() => Script);
        }

        public override void Save(Emulator emulator)
        {
            m_OnSaveAction?.Invoke(Script);
        }

        public override bool ValidateValues()
        {
            return true;
        }

        private void OnResetToDefault()
        {
            // Resets using the emulator name currently on the details page, or an empty string
            // when that page or the root is absent.
            Script = m_GetDefault?.Invoke(m_RootModel?.GetChild<AddEditEmulatorDetailsPageViewModel>()?.EmulatorName ?? string.Empty) ?? string.Empty;
            NotifyOfPropertyChange(() => Script);
        }
    }
}
