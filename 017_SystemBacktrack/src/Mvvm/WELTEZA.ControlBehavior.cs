using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;

namespace Mvvm
{
    /// <summary>
    /// Runs attached-property commands on one background dispatcher thread per UI dispatcher, so
    /// long commands do not block the window.
    /// </summary>
    public class ControlBehavior
    {
        // user interface main thread に　デフォのコマンドを投げる為のスレッドとディスパッチ
        private static Dictionary<Dispatcher, Dispatcher> _dispatchers = new Dictionary<Dispatcher, Dispatcher>();

        protected delegate ICommand GetCommand(DependencyObject obj);
        protected delegate object GetParameter(DependencyObject obj);
        protected delegate void SetCommand(DependencyObject obj, ICommand value);
        protected delegate object SetParameter(DependencyObject obj, object value);
        
        /// <summary>
        /// Returns once the background dispatcher has started the command, not when the command
        /// finishes; nothing happens if no command is set.
        /// </summary>
        protected static void TryExecute<T>(object sender, GetCommand getCmd, GetParameter getParam) where T : DependencyObject
        {
            T dep = sender as T;
            ICommand cmd = getCmd(dep);
            object param = getParam(dep);
            if (cmd == null)
                return;

            {
                // Keyed by the clicking thread's dispatcher, so every UI thread gets its own
                // worker thread.
                Dispatcher uidispatcher = Dispatcher.FromThread(Thread.CurrentThread);
                if (!_dispatchers.ContainsKey(uidispatcher))
                {
                    _dispatchers[uidispatcher] = CreateDispatcher();
                    _dispatchers[uidispatcher].UnhandledException += Dispatcher_UnhandledException;
                    uidispatcher.ShutdownFinished += UIDispatcher_ShutdownFinished;
                }

                ManualResetEvent invokeEvent = new ManualResetEvent(false);
                // Waits while the worker is shutting down, so the queued work is not dropped on a
                // dispatcher that is stopping.
                while (_dispatchers[uidispatcher].HasShutdownStarted && !_dispatchers[uidispatcher].HasShutdownFinished)
                    Thread.Sleep(100);

                _dispatchers[uidispatcher].BeginInvoke(
                    new Action(() => {
                        // The lock keeps the command from running while
                        // UIDispatcher_ShutdownFinished is shutting the same worker down.
                        lock (_dispatchers[uidispatcher])
                        {
                            // The event is set before CanExecute, so the clicking thread is
                            // released even if the command runs for a long time or throws.
                            invokeEvent.Set();
                            if (cmd.CanExecute(param)) {
                                cmd.Execute(param);
                            }
                        }
                    })
                );
                // Blocks the UI thread until the background thread has begun the work.
                invokeEvent.WaitOne();
            }
        }

        private static void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Exceptions thrown by commands are swallowed here so the worker thread keeps running.
            e.Handled = true;
        }

        private static void UIDispatcher_ShutdownFinished(object sender, EventArgs e)
        {
            // User Interface main thread が終わったら、dispatcherもシャットダウンする
            Dispatcher d = sender as Dispatcher;
            if (_dispatchers.ContainsKey(d)) {
                lock (_dispatchers[d])
                {
                    _dispatchers[d].InvokeShutdown();
                    _dispatchers.Remove(d);
                }
            }
        }

        /// <summary>
        /// デフォルトのコマンドを非同期で処理する為のスレッドとコマンド転送する為のディスパッチ生成して、
        /// スレッドを走らせる。
        /// </summary>
        /// <returns></returns>
        private static Dispatcher CreateDispatcher()
        {
            // Dispatcher.CurrentDispatcher must be read on the new thread, because it creates the
            // dispatcher bound to that thread.
            Dispatcher dispatcher = null;
            ManualResetEvent dispatcherReadyEvent = new ManualResetEvent(false);
            Thread dispatcherThread = new Thread(
                new ThreadStart(() => {
                    try {
                        dispatcher = Dispatcher.CurrentDispatcher;
                        dispatcherReadyEvent.Set();
                        Dispatcher.Run();
                    } catch { }
                }
            ));
            dispatcherThread.Start();
            // Waits until the thread has created its dispatcher; without this the method could
            // return null.
            dispatcherReadyEvent.WaitOne();
            return dispatcher;
        }
    }
}
