/*
 * Base view model. Every instance joins one static Mediator shared by all view models, and each
 * offers a CloseRequest event that carries a dialog result. MessageNotification does nothing
 * unless overridden, and registering for messages is left to derived code.
 */
using System;
using System.ComponentModel;
using System.Security.Principal;

namespace ZENRATOR
{
    // An abtract class which implements the Colleague interface and the INotifyPropertyChanged interface
    // A participant in the mediator.
    public abstract class ViewModelBase : BindableBase, IColleague
    {
        #region Private Properties

        /// <summary>
        /// Static, so view models of every derived type share this one Mediator. It is created when
        /// the type is initialized.
        /// </summary>
        static Mediator _mediatorInstance = new Mediator();

        #endregion Private Properties

        #region Constructor

        public ViewModelBase()
        {
            this.Mediator = _mediatorInstance;
        }
        #endregion Constructor

        #region IColleague Members


        public Mediator Mediator
        {
            get;
            private set;
        }

        public virtual void MessageNotification(string message, object args)
        {
        }

        #endregion IColleague Members

        #region close event

        public event EventHandler<CloseRequestEventArgs> CloseRequest;

        protected virtual void RaiseCloseRequest(bool? dialogResult)
        {
            // Copying the delegate to a local keeps a handler that unsubscribes between the check
            // and the call from making the invocation null.
            var handler = this.CloseRequest;
            if (handler != null)
            {
                // An exception from any handler is swallowed, and it also stops the remaining
                // handlers in the invocation list from running.
                try { handler(this, new CloseRequestEventArgs(dialogResult)); }
                catch (Exception) { }
            }
        }
        #endregion close event
    }
}
