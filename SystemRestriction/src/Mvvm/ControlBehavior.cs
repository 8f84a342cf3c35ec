/*
 * Runs commands bound through attached behaviors on a background dispatcher thread, with one
 * worker per UI thread. TryExecute reads the command and parameter from the sender and creates the
 * calling thread's worker on first use, caching it in a static map. It posts CanExecute and
 * Execute to that worker and blocks only until the posted delegate holds the worker's lock. When a
 * UI dispatcher finishes shutting down, its worker is shut down and removed. Exceptions on a
 * worker are marked handled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;

namespace Mvvm
{
    public class ControlBehavior
    {
        protected delegate ICommand GetCommand(DependencyObject obj);

        protected delegate void SetCommand(DependencyObject obj, ICommand value);

        protected delegate object GetParameter(DependencyObject obj);

        protected delegate object SetParameter(DependencyObject obj, object value);

        /// <summary>
        /// Maps each UI dispatcher to its worker. The map is static and shared by every subclass.
        /// </summary>
        private static Dictionary<Dispatcher, Dispatcher> _dispatchers = new Dictionary<Dispatcher, Dispatcher>();

        protected static void TryExecute<T>(object sender, GetCommand getCmd, GetParameter getParam)
            where T : DependencyObject
        {
            T uiElement = sender as T;
            ICommand cmd = getCmd(uiElement);
            object param = getParam(uiElement);

            if (cmd == null)
            {
                return; //no delegate registered for this element
            }

            Dispatcher uidispatcher = Dispatcher.FromThread(Thread.CurrentThread);

            if (!_dispatchers.ContainsKey(uidispatcher))
            {
                _dispatchers[uidispatcher] = CreateDispatcher();
               
                _dispatchers[uidispatcher].UnhandledException += Dispatcher_UnhandledException;
                uidispatcher.ShutdownFinished += UIDispatcher_ShutdownFinished;
            }
            Dispatcher worker = _dispatchers[uidispatcher];
            ManualResetEvent invokeEvent = new ManualResetEvent(false);
            // Polls every 100 ms while the worker's shutdown has started but not yet finished.
            while (worker.HasShutdownStarted && !worker.HasShutdownFinished)
            {
                System.Threading.Thread.Sleep(100);
            }
            worker.BeginInvoke((Action)(() =>
            {
                // Commands from one UI thread run one at a time. The shutdown handler takes the
                // same lock. The worker is read before posting, so this thread never reads the map.
                lock (worker)
                {
                    invokeEvent.Set();
                    if (cmd.CanExecute(param))
                    {
                        cmd.Execute(param);
                    }
                }
            }));
            // The UI thread waits only until the worker takes the lock, not until Execute ends. A
            // click that arrives while an earlier command from the same UI thread is still running
            // therefore blocks until that command finishes.
            invokeEvent.WaitOne();
            invokeEvent.Close();
        }

        static void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the worker's Dispatcher.Run loop alive after a
            // command throws.
            e.Handled = true;
        }

        static void UIDispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            if (sender is Dispatcher d && _dispatchers.ContainsKey(d))
            {
                // Taking the worker's lock waits for any running command to finish before the
                // worker is shut down.
                lock (_dispatchers[d])
                {
                    _dispatchers[d].InvokeShutdown();
                    _dispatchers.Remove(d);
                }
            }
        }

        private static Dispatcher CreateDispatcher()
        {
            Dispatcher dispatcher = null;
            ManualResetEvent dispatcherReadyEvent = new ManualResetEvent(false);
            // The new thread creates its own dispatcher by reading CurrentDispatcher, signals, and
            // then runs the message loop until InvokeShutdown.
            Thread thread = new Thread(() =>
            {
                try
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    dispatcherReadyEvent.Set();
                    Dispatcher.Run();
                }
                catch
                {

                }
            });

            thread.Start();
            // Waiting here makes sure the dispatcher variable is assigned before it is returned.
            dispatcherReadyEvent.WaitOne();
            dispatcherReadyEvent.Close();
            return dispatcher;
        }
    }
}
