/*
 * Lets listeners subscribe to a ViewModelBase's CloseRequest event without that view model holding
 * strong references to them. AddHandler and RemoveHandler check their arguments and forward to one
 * manager instance registered for this type. The WeakEventManager base calls StartListening when a
 * source gains its first listener and StopListening when its last one goes. These attach and
 * detach OnCloseRequestEvent, which hands each event to DeliverEvent so it reaches the handlers
 * that are still alive.
 */
using System;
using System.Security.Principal;
using System.Windows;

namespace ZENRATOR
{
    public class CloseRequestEventWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// The constructor is private, so instances are created only through CurrentManager.
        /// </summary>
        private CloseRequestEventWeakEventManager()
        {
        }

        public static void AddHandler(ViewModelBase source, EventHandler<CloseRequestEventArgs> handler)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (handler == null)
                throw new ArgumentNullException("handler");

            CurrentManager.ProtectedAddHandler(source, handler);
        }


        public static void RemoveHandler(ViewModelBase source, EventHandler<CloseRequestEventArgs> handler)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (handler == null)
                throw new ArgumentNullException("handler");

            CurrentManager.ProtectedRemoveHandler(source, handler);
        }


        private static CloseRequestEventWeakEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(CloseRequestEventWeakEventManager);
                // This is null the first time, so a manager is created and registered under this
                // type, and later calls get that same instance back.
                CloseRequestEventWeakEventManager currentManager = (CloseRequestEventWeakEventManager)GetCurrentManager(managerType);

                if (currentManager == null)
                {
                    currentManager = new CloseRequestEventWeakEventManager();
                    SetCurrentManager(managerType, currentManager);
                }
                return currentManager;
            }
        }

        protected override ListenerList NewListenerList()
        {
            // A typed list lets DeliverEvent invoke EventHandler<CloseRequestEventArgs> handlers
            // directly.
            return new ListenerList<CloseRequestEventArgs>();
        }

        protected override void StartListening(object source)
        {
            // The cast holds because sources only come in through AddHandler, which accepts only a
            // ViewModelBase.
            ViewModelBase viewModelBase = (ViewModelBase)source;
            viewModelBase.CloseRequest += OnCloseRequestEvent;
        }
        protected override void StopListening(object source)
        {
            ViewModelBase viewModelBase = (ViewModelBase)source;
            viewModelBase.CloseRequest -= OnCloseRequestEvent;
        }

        private void OnCloseRequestEvent(object sender, CloseRequestEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
