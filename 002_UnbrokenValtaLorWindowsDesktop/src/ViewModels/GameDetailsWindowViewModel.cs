namespace Unbroken.ValtaLor.Windows.Desktop.ViewModels
{
    using System;
    using System.Windows;
    using Unbroken.ValtaLor.Windows.Data;

    /// <summary>
    /// A window of game details: either the main window's details popped out into their own window (the details follow
    /// the main window's selection through <see cref="BaseModel"/>), or the details of one game.
    /// </summary>
    public class GameDetailsWindowViewModel : ViewModelBase
    {
        private readonly bool isPoppedOut;
        private readonly double left;
        private readonly double top;
        private readonly double width;
        private readonly double height;
        private readonly bool maximized;
        private GameDetailsViewModel baseModel;
        private bool closed;

        /// <summary>The main window's details in their own window at the given place.</summary>
        public GameDetailsWindowViewModel(double left, double top, double width, double height, bool maximized)
        {
            isPoppedOut = true;
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
            this.maximized = maximized;
            baseModel = App.MainViewModel.GameDetailsViewModel;
        }

        /// <summary>The details of one game in their own window.</summary>
        public GameDetailsWindowViewModel(Game game)
        {
            baseModel = new GameDetailsViewModel(game, null, () => closed);
        }

        /// <summary>The details shown in the window.</summary>
        public GameDetailsViewModel BaseModel
        {
            get => baseModel;
            set
            {
                baseModel = value;
                NotifyOfPropertyChange(() => BaseModel);
            }
        }

        public Window Window { get; private set; }

        public override void AttachView(object view, object context = null)
        {
            base.AttachView(view, context);
            if (view is Window window)
            {
                SetWindow(window);
            }
            else if (view is FrameworkElement element)
            {
                element.Loaded += (sender, args) => SetWindow(Window.GetWindow(element));
            }
        }

        private void SetWindow(Window window)
        {
            if (window == null || Window != null)
            {
                return;
            }

            Window = window;
            if (isPoppedOut)
            {
                window.SizeToContent = SizeToContent.Manual;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = left;
                window.Top = top;
                window.Width = width;
                window.Height = height;
                window.WindowState = maximized ? WindowState.Maximized : WindowState.Normal;
            }

            // Options, Features: the details window in the colours of the options
            if (Root.DataManager.Settings.ColorizeGameDetailsPopup)
            {
                window.Background = ControlsBackgroundBrush;
                window.Foreground = ForegroundBrush;
            }

            window.Closed += OnWindowClosed;
        }

        private void OnWindowClosed(object sender, EventArgs args)
        {
            closed = true;
            if (isPoppedOut)
            {
                // the details go back into the main window
                App.MainViewModel.PopInGameDetails(false);
            }
            else
            {
                baseModel?.Dispose();
            }
        }

        public void Close()
        {
            if (Window != null)
            {
                Window.Close();
            }
            else if (isPoppedOut)
            {
                App.MainViewModel.PopInGameDetails(false);
            }
        }
    }
}
