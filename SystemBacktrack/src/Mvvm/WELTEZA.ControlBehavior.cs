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
        /// Returns once the command is queued on the background dispatcher, without waiting for it
        /// to start; nothing happens if no command is set.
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
                Dispatcher worker;
                // The map is shared by every UI thread, so it is only read or changed under its lock.
                lock (_dispatchers)
                {
                    if (!_dispatchers.ContainsKey(uidispatcher))
                    {
                        _dispatchers[uidispatcher] = CreateDispatcher();
                        _dispatchers[uidispatcher].UnhandledException += Dispatcher_UnhandledException;
                        uidispatcher.ShutdownFinished += UIDispatcher_ShutdownFinished;
                    }
                    worker = _dispatchers[uidispatcher];
                }

                // Waits while the worker is shutting down, so the queued work is not dropped on a
                // dispatcher that is stopping.
                while (worker.HasShutdownStarted && !worker.HasShutdownFinished)
                    Thread.Sleep(100);

                // The UI thread does not wait for the command to start: a command still running
                // ahead of it, or one that invokes back onto the UI thread, would block it.
                worker.BeginInvoke(
                    new Action(() => {
                        // The lock keeps the command from running while
                        // UIDispatcher_ShutdownFinished is shutting the same worker down.
                        lock (worker)
                        {
                            if (cmd.CanExecute(param)) {
                                cmd.Execute(param);
                            }
                        }
                    })
                );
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
            Dispatcher worker;
            // The map is read and changed under its own lock, which is never held while waiting
            // for the worker's lock.
            lock (_dispatchers)
            {
                if (!_dispatchers.TryGetValue(d, out worker))
                    return;
            }
            lock (worker)
            {
                worker.InvokeShutdown();
                lock (_dispatchers)
                {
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
