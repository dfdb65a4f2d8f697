/*
 * View model for a full-screen preview window of one game. It keeps the window it is first
 * attached to, so that pressing Escape or calling Close can shut that window.
 */
using System.Windows;
using System.Windows.Input;
using Unbroken.ValtaLor.Data;
using Unbroken.ValtaLor.Properties;

namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    public class FullscreenModelPreviewViewModel : ViewModelBase
    {
        private bool _IsInitialized;
        private Window _Window;
        private readonly Data.Game _Game;

        public string LabelClose => Strings.LabelCloseBare;
        public Data.Game Game => _Game;

        public FullscreenModelPreviewViewModel(Data.Game game)
        {
            _Game = game;
        }

        public override void AttachView(object view, object context = null)
        {
            // Only the first attached Window is used. Views that are not a Window are ignored and
            // leave the model uninitialized, so a later Window can still be taken.
            if (_IsInitialized == false)
            {
                if (view is Window window)
                {
                    _IsInitialized = true;
                    _Window = window;

                    window.KeyDown += (sender, args) =>
                    {
                        if (args.IsDown)
                        {
                            if (args.Key == Key.Escape)
                            {
                                if (sender is Window w)
                                {
                                    w.Close();
                                }
                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Does nothing if no Window has been attached yet.
        /// </summary>
        public void Close()
        {
            if (_Window != null)
            {
                _Window.Close();
            }
        }
    }
}
