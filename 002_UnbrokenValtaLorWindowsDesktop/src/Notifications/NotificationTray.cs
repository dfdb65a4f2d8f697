/*
 * A window that stacks notification cards in its bottom-right corner, newest lowest, and slides
 * them into place whenever the stack changes. Once loaded, it adds the unread notifications from
 * the starter onward, then follows NotificationCenter's raised and dismissed events. Clicking a
 * card marks it read and removes it. A card with a LifeSpan gets a due time in a queue that a
 * background thread works through. Hovering a card drops its due time, and leaving the card queues
 * a fresh one. Each change to the cards is marshalled to the UI thread, and the window closes
 * after its last card has animated out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Unbroken.ValtaLor.Windows.Desktop.ViewModels;
using Caliburn.Micro;

namespace Unbroken.ValtaLor.Windows.Desktop.Notifications;

public partial class NotificationTray : Window
{
    /// <summary>
    /// Only used by TrayLoaded, which skips every notification raised before this one.
    /// </summary>
    readonly Notification _StarterNotification;
    /// <summary>
    /// Kept in the order cards were added. The last entry sits at the bottom of the stack.
    /// </summary>
    readonly List<KeyValuePair<NotificationViewModel, FrameworkElement>> _Notifications = new();
    /// <summary>
    /// Shared by the UI thread and the timing thread. CancelTimerThread replaces the whole queue,
    /// so the timing thread checks the head again after sleeping.
    /// </summary>
    ConcurrentQueue<KeyValuePair<DateTime, NotificationViewModel>> _Timings = new();
    Thread? _TimingThread;
    bool _IsLoaded;

    [DllImport( "user32.dll" )]
    public static extern IntPtr SetWindowLong( IntPtr hWnd, int nIndex, int dwNewLong );

    [DllImport( "user32.dll" )]
    public static extern int GetWindowLong( IntPtr hWnd, int nIndex );

    public NotificationTray( Notification firstNotification )
    {
        InitializeComponent();
        var margin = Root.Margin;
        // Raises the bottom margin by the primary screen height, minus the full-screen client
        // height, minus the caption height, so the stack clears that strip of the screen.
        margin.Bottom += SystemParameters.PrimaryScreenHeight - SystemParameters.FullPrimaryScreenHeight - SystemParameters.WindowCaptionHeight;
        Root.Margin = margin;
        _StarterNotification = firstNotification;
    }

    public void AddNotification( Notification notification )
    {
        // Returns early for a null notification, before TrayLoaded has run, or when a card for the
        // same Notification already exists.
        if (notification is null || !_IsLoaded || _Notifications.Any( p => p.Key.Notification == notification ))
            return;

        Threading.Invoke( () =>
        {
            var vm = new NotificationViewModel( notification, true );
            if (ViewLocator.LocateForModel( vm, null, null ) is not FrameworkElement ui)
                return;

            ViewModelBinder.Bind( vm, ui, null );
            ui.Cursor = Cursors.Hand;
            ui.MouseLeftButtonDown += RemoveNotification;
            ui.SetValue( Canvas.RightProperty, 6d );
            ui.Width = 400;
            ui.SizeChanged += NotificationSizeChanged;
            // Starts the card far below the canvas so that ChangeNotificationPositions sees a
            // wrong position and animates it up into its slot.
            ui.SetValue( Canvas.BottomProperty, -1080d );
            Root.Children.Add( ui );
            _Notifications.Add( new KeyValuePair<NotificationViewModel, FrameworkElement>( vm, ui ) );
            ChangeNotificationPositions();

            if (notification.LifeSpan is { } lifeSpan)
            {
                ui.MouseEnter += CancelTimerThread;
                ui.MouseLeave += ResumeTimerThread;
                // For example, a LifeSpan of 5000 makes the card due 5 seconds after it was added.
                _Timings.Enqueue( new KeyValuePair<DateTime, NotificationViewModel>( DateTime.Now.AddMilliseconds( notification.LifeSpan.Value ), vm ) );
                // Only one timing thread runs at a time. A running thread will reach this entry
                // after the ones ahead of it.
                if (_TimingThread is not null)
                    return;

                _TimingThread = new Thread( TimingThread );
                _TimingThread.Start();
            }
        }, System.Windows.Threading.DispatcherPriority.Input );
    }

    void RemoveNotification( object sender, MouseButtonEventArgs e )
    {
        if (sender is not FrameworkElement { } ui)
            return;

        var target = _Notifications.FirstOrDefault( n => n.Value == ui );
        // When nothing matches, FirstOrDefault returns a default pair whose Value is null, so this
        // check stops unknown senders.
        if (target.Value != ui)
            return;

        NotificationCenter.MarkNotificationRead( target.Key.Notification );
        RemoveNotification( target.Key.Notification );
    }

    void NotificationSizeChanged( object sender, SizeChangedEventArgs e ) { ChangeNotificationPositions(); }

    void CancelTimerThread( object sender, MouseEventArgs e )
    {
        // Remove any items in the queue that are associated with the FrameworkElement that was hovered over.
        if (sender is not FrameworkElement { } ui)
            return;

        var target = _Notifications.FirstOrDefault( n => n.Value == ui );
        if (target.Value != ui)
            return;

        // Removing an item from a ConcurrentQueue in place is not possible, so the queue is
        // rebuilt without the hovered card's entries and then swapped in.
        var candidates = new ConcurrentQueue<KeyValuePair<DateTime, NotificationViewModel>>();
        foreach (var timing in _Timings)
        {
            if (timing.Value != target.Key)
                candidates.Enqueue( timing );
        }

        _Timings = candidates;
    }

    void ResumeTimerThread( object sender, MouseEventArgs e )
    {

        // Add a timing for the item that was hovered over to ensure that it gets removed.
        if (sender is not FrameworkElement { } ui)
            return;

        var target = _Notifications.FirstOrDefault( n => n.Value == ui );
        if (target.Value != ui)
            return;

        if (target.Key is not { LifeSpan: { } life })
            return;

        // The countdown starts again from the full LifeSpan, not from the time that was left when
        // the hover began.
        _Timings.Enqueue( new KeyValuePair<DateTime, NotificationViewModel>( DateTime.Now.AddMilliseconds( life ), target.Key ) );
        if (_TimingThread is not null)
            return;

        _TimingThread = new Thread( TimingThread );
        _TimingThread.Start();
    }

    void TimingThread()
    {
        // Ends when the queue is empty. Entries are handled in queue order, so an entry due
        // earlier waits behind one enqueued before it.
        while (_Timings.TryPeek( out var timing ))
        {
            var sleepTime = timing.Key - DateTime.Now;
            if (sleepTime.TotalMilliseconds > 0)
                Thread.Sleep( (int)sleepTime.TotalMilliseconds );

            // The head may have changed while the thread slept, for example through a hover. The
            // entry is dequeued and its card removed only if the head is still the same entry.
            if (_Timings.TryPeek( out var currentPeek ) && currentPeek.Key == timing.Key && currentPeek.Value == timing.Value)
            {
                _Timings.TryDequeue( out _ );
                Threading.Invoke( () => { RemoveNotification( timing.Value.Notification ); }, System.Windows.Threading.DispatcherPriority.Input );
            }
        }

        // Clearing the field lets the next enqueue start a new thread.
        _TimingThread = null;
    }

    public void RemoveNotification( Notification notification )
    {
        var target = _Notifications.FirstOrDefault( p => p.Key.Notification == notification );
        if (target.Key?.Notification != notification)
            return;

        // The entry leaves the list first, so the remaining cards close the gap while this card
        // sinks to bottom 0 and fades out over 125 ms behind the others.
        _Notifications.Remove( target );
        ChangeNotificationPositions();

        var currentValue = target.Value.GetValue( Canvas.BottomProperty );
        if (currentValue is double)
        {
            target.Value.SetValue( Panel.ZIndexProperty, -100 );
            var positionAnimation = new DoubleAnimation( 0, TimeSpan.FromMilliseconds( 125 ) );
            positionAnimation.Completed += ( sender, args ) =>
            {
                Root.Children.Remove( target.Value );
                // The window closes only when the last card's removal animation has finished.
                if (Root.Children.Count == 0)
                    Close();
            };

            target.Value.BeginAnimation( Canvas.BottomProperty, positionAnimation );
            var opacityAnimation = new DoubleAnimation( 0, TimeSpan.FromMilliseconds( 125 ) );
            target.Value.BeginAnimation( OpacityProperty, opacityAnimation );
        }
        else
        {
            Root.Children.Remove( target.Value );
        }
    }

    void ChangeNotificationPositions()
    {
        // Cards stack upward from 6 px with 6 px gaps, starting from the newest. For example, with
        // heights 100 (older) and 80 (newer), the newer card goes to 6 and the older card to 6 +
        // 80 + 6 = 92.
        var currentBottom = 6d;
        for (var i = _Notifications.Count - 1; i >= 0; i--)
        {
            var (_, ui) = _Notifications[i];
            if (ui.GetValue( Canvas.BottomProperty ) is not double originalBottom)
                throw new NullReferenceException();

            // Before layout has run, ActualHeight is 0, so the measured DesiredSize height is used
            // instead.
            var height = ui.ActualHeight > 0 ? ui.ActualHeight : ui.DesiredSize.Height;
            // A card already within 0.01 of its slot is not animated again.
            if (Math.Abs( originalBottom - currentBottom ) < 0.01)
            {
                currentBottom += height + 6;
                continue;
            }

            var positionAnimation = new DoubleAnimation( currentBottom, TimeSpan.FromMilliseconds( 125 ) );
            ui.BeginAnimation( Canvas.BottomProperty, positionAnimation );
            currentBottom += height + 6;
        }
    }

    void TrayLoaded( object sender, RoutedEventArgs e )
    {
        // Loaded can fire more than once, but setup and event subscription must happen only once.
        if (_IsLoaded)
            return;

        _IsLoaded = true;
        var wiHelper = new WindowInteropHelper( this );
        // Reads the window long at index -20 and writes it back with bit 0x8000000 added, so the
        // bits already set are kept.
        _ = SetWindowLong( wiHelper.Handle, -20, GetWindowLong( wiHelper.Handle, -20 ) | 0x8000000 );
        bool started = false;
        // If the starter notification is not in the list, none of these notifications are added.
        foreach (var notification in NotificationCenter.Notifications.OrderBy( n => n.DateRaised ))
        {
            if (!started && notification == _StarterNotification)
            started = true;
            if (!started) continue;
            if (notification.DateRead.HasValue) continue;
            AddNotification( notification );
        }

        NotificationCenter.NotificationRaised += NotificationAdded;
        NotificationCenter.NotificationDismissed += NotificationDismissed;
    }

    /// <summary>
    /// NotificationCenter events may arrive off the UI thread, so both handlers dispatch their work
    /// at Input priority.
    /// </summary>
    void NotificationAdded( Notification obj ) => Threading.Invoke( () => AddNotification( obj ), System.Windows.Threading.DispatcherPriority.Input );

    void NotificationDismissed( Notification obj ) => Threading.Invoke( () => RemoveNotification( obj ), System.Windows.Threading.DispatcherPriority.Input );
}
