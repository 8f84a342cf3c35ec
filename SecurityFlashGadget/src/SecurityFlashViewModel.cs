/*
 * SecurityFlashView subscribes to SwitchPageCalled in its constructor and rebuilds its page each
 * time the event fires. Pages send "SFChangePage" through the Mediator with "Create", "Remove" or
 * "Introduction". The event is raised without a null check, so a handler must be attached before
 * OnShow runs or any message arrives.
 */
using System;
using System.Windows.Controls;

namespace SecurityFlash
{
    /// <summary>
    /// Chooses which page SecurityFlashView shows: Introduction when the gadget is shown, then
    /// whatever the pages ask for on "SFChangePage".
    /// </summary>
    internal class SecurityFlashViewModel : ZENRATOR.ViewModelBase
    {
        private SecurityFlashPage _currentView;
        public SecurityFlashPage CurrentView
        {
            get { return _currentView; }
            set
            {
                if (_currentView != value)
                {
                    _currentView = value;
                    base.NotifyPropertyChanged("CurrentView");
                }
            }
        }

        public Control Owner { get; protected set; }
        public event EventHandler SwitchPageCalled = null;

        public SecurityFlashViewModel(Control owner)
        {
            Owner = owner;
            Owner.DataContext = this;

            base.Mediator.Register(this, "SFChangePage");
        }

        public bool OnShow()
        {
            CurrentView = SecurityFlashPage.PAGE_INTRODUCTION;
            SwitchPageCalled(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// The event fires even when the page is unchanged, so asking again for the current page
        /// rebuilds it. Any other argument, including one that is not a string, is ignored and
        /// raises no event.
        /// </summary>
        public override void MessageNotification(string message, object args)
        {
            if (message != "SFChangePage") return;

            string page = args as string;
            if (page == "Create")
                CurrentView = SecurityFlashPage.PAGE_CREATE;
            else if (page == "Remove")
                CurrentView = SecurityFlashPage.PAGE_REMOVE;
            else if (page == "Introduction")
                CurrentView = SecurityFlashPage.PAGE_INTRODUCTION;
            else
                return;
            SwitchPageCalled(this, EventArgs.Empty);
        }
    }
}
