using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Unbroken.ValtaLor.Windows
{
    /// <summary>
    /// Runs work on the UI thread (the WPF application's dispatcher) or in the background.
    /// Without a running WPF application (tools, tests) the UI-thread calls run inline.
    /// </summary>
    public static class Threading
    {
        /// <summary>Runs the action on the UI thread and waits for it to finish.</summary>
        public static void Invoke(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }

            dispatcher.Invoke(action, priority);
        }

        /// <summary>Runs the action on the UI thread at background priority and waits for it to finish.</summary>
        public static void InvokeBackground(Action action, DispatcherPriority priority = DispatcherPriority.Background)
        {
            Invoke(action, priority);
        }

        /// <summary>Runs the action on the UI thread at normal priority and waits for it to finish.</summary>
        public static void InvokeNormal(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            Invoke(action, priority);
        }

        /// <summary>Queues the action on the thread pool.</summary>
        public static void Queue(Action action)
        {
            ThreadPool.QueueUserWorkItem(_ => Run(action));
        }

        /// <summary>Starts the action at once on a thread of its own, not waiting behind queued pool work.</summary>
        public static void PriorityQueue(Action action)
        {
            var thread = new Thread(() => Run(action))
            {
                IsBackground = true,
                Name = "Threading.PriorityQueue"
            };
            thread.Start();
        }

        /// <summary>Starts a long-running action (e.g. a queue-processing loop) outside the thread pool.</summary>
        public static void QueueLongRunning(Action action)
        {
            Task.Factory.StartNew(() => Run(action), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Runs the action for every item, one after another on the calling thread (callers run it from
        /// background work and share counters and lists between items, so items are not run in parallel).
        /// </summary>
        public static void ForEach<T>(IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        private static Dispatcher GetDispatcher()
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return null;
            }
            return dispatcher;
        }

        // An exception in background work is handed to the UI thread, where the application's
        // unhandled-exception handling reports it; without a UI thread it is traced.
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var dispatcher = GetDispatcher();
                if (dispatcher != null)
                {
                    var info = ExceptionDispatchInfo.Capture(ex);
                    dispatcher.BeginInvoke(new Action(info.Throw));
                }
                else
                {
                    Trace.TraceError(ex.ToString());
                }
            }
        }
    }
}
