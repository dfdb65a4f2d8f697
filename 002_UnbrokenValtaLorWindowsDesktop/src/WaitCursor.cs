using System;
using System.Windows.Input;

namespace Unbroken.ValtaLor.Windows.Desktop
{
    /// <summary>
    /// Shows the wait cursor over the program until disposed, then puts back the cursor that was set before.
    /// Made off the UI thread (or without a WPF application) it leaves the cursor alone.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly System.Windows.Threading.Dispatcher _dispatcher;
        private readonly Cursor _previous;
        private bool _disposed;

        public WaitCursor()
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || !dispatcher.CheckAccess())
            {
                return;
            }

            _dispatcher = dispatcher;
            _previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            if (_dispatcher == null)
            {
                return;
            }
            if (_dispatcher.CheckAccess())
            {
                Mouse.OverrideCursor = _previous;
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(() => Mouse.OverrideCursor = _previous));
            }
        }
    }
}
