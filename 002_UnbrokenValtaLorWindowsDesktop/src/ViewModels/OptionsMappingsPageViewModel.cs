/*
 * Backs the controller mappings page, with one ControllerBindingViewModel row per InputAction.
 * Each row gets OnBindingChanged as a callback; when any row reports a change, every row is told
 * to stop taking input. OnPageEnter must come before OnPageLeave: entering starts a
 * GameControllerPoller that sends pressed buttons to all rows, and leaving disposes it and stops
 * every row. Save hands saving to each row.
 */
using Caliburn.Micro;
using Unbroken.ValtaLor.Windows.Data;
using Unbroken.ValtaLor.Windows.GameControllers;

#pragma warning disable CS1591

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class OptionsMappingsPageViewModel : OptionsPageViewModelBase
    {
        public OptionsMappingsPageViewModel() : base(Properties.Strings.LabelMappings)
        {
            // The rows appear in this order in the bound collection. Five play-menu rows (pause
            // screen, exit game, focus, volume up and volume down) pass an extra true; the screen
            // capture row does not.
            m_Bindings = new BindableCollection<ControllerBindingViewModel>
            {
                new ControllerBindingViewModel(Properties.Strings.LabelSelect, InputAction.Select, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelBack, InputAction.Back, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelContextMenu, InputAction.ContextMenu,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelPlayGame, InputAction.PlayGame,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelShowImages, InputAction.ShowImages,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelToggleSidebar, InputAction.ToggleSidebar,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelToggleGameDetails,
                    InputAction.ToggleGameDetails, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelZoomIn, InputAction.ZoomIn, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelZoomOut, InputAction.ZoomOut, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelPageUp, InputAction.PageUp, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelPageDown, InputAction.PageDown, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelFlipBox, InputAction.FlipBoxArt, OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelPlayMusic, InputAction.PlayThemeMusic,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelScrollBoxesUp, InputAction.ScrollBoxArtUp,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelScrollBoxesDown, InputAction.ScrollBoxArtDown,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelMoveMouseUp, InputAction.MoveMouseUp,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelMoveMouseDown, InputAction.MoveMouseDown,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelMoveMouseLeft, InputAction.MoveMouseLeft,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelMoveMouseRight, InputAction.MoveMouseRight,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelNavigateUp, InputAction.NavigateUp,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelNavigateDown, InputAction.NavigateDown,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelNavigateLeft, InputAction.NavigateLeft,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelNavigateRight, InputAction.NavigateRight,
                    OnBindingChanged),

                new ControllerBindingViewModel(Properties.Strings.LabelShowPauseScreen, InputAction.PlayMenuShowPauseScreen,
                    OnBindingChanged, true),

                new ControllerBindingViewModel(Properties.Strings.LabelExitGame, InputAction.PlayMenuExitGame,
                    OnBindingChanged, true),

                new ControllerBindingViewModel(Properties.Strings.LabelFocusValtaLor, InputAction.PlayMenuFocusValtaLor,
                    OnBindingChanged, true),

                new ControllerBindingViewModel(Properties.Strings.LabelIncreaseVolume, InputAction.PlayMenuIncreaseVolume,
                    OnBindingChanged, true),

                new ControllerBindingViewModel(Properties.Strings.LabelDecreaseVolume, InputAction.PlayMenuDecreaseVolume,
                    OnBindingChanged, true),

                new ControllerBindingViewModel(Properties.Strings.LabelScreenCapture, InputAction.PlayMenuScreenCapture,
                    OnBindingChanged)
            };
        }

        public BindableCollection<ControllerBindingViewModel> Bindings => m_Bindings;

        /// <summary>
        /// Each row saves its own binding; the page adds nothing of its own.
        /// </summary>
        public override void Save()
        {
            foreach (var binding in Bindings)
            {
                binding.Save();
            }
        }

        // While the page shows, the buttons pressed on a controller go to the row that waits for them ("Set").
        public override void OnPageEnter()
        {
            // A new poller is built on every entry. Its callback goes through Threading.Invoke,
            // and every row gets the same set of pressed buttons to take or ignore.
            m_Controllers = new GameControllerPoller(status => Threading.Invoke(() =>
            {
                foreach (var binding in Bindings)
                {
                    binding.TakeInput(status.PressedButtons);
                }
            }));
            m_Controllers.Start();
        }

        public override void OnPageLeave()
        {
            // The null-conditional covers leaving the page without having entered it.
            m_Controllers?.Dispose();
            // Clearing the field means the disposed poller is not reused on the next entry, which
            // builds a fresh one.
            m_Controllers = null;
            // Reuses the change handler so that no row is still waiting for input after the page
            // closes.
            OnBindingChanged();
        }

        /// <summary>
        /// After any one row reports a change, every row, including that one, is told to stop
        /// taking input.
        /// </summary>
        private void OnBindingChanged()
        {
            foreach (var binding in Bindings)
            {
                binding.StopTakingInput();
            }
        }

        private readonly BindableCollection<ControllerBindingViewModel> m_Bindings;

        /// <summary>
        /// Null while the page is not shown; set by OnPageEnter and cleared by OnPageLeave.
        /// </summary>
        private GameControllerPoller m_Controllers;
    }
}
