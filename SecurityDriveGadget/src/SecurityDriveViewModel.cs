/*
 * Chooses which gadget page is shown and saves that choice through the host's config commands.
 * OnShow reads the SDPage key and picks a page. SDChangePage messages switch pages and write the
 * key back using the same codes: 1 for Create, 2 for Remove and 0 for Introduction. Both paths set
 * CurrentView and then raise SwitchPageCalled, and the view rebuilds its content in response.
 */
using System;
using System.Windows.Controls;
using System.Xml.Linq;

namespace SecurityDrive
{
    internal class SecurityDriveViewModel : ZENRATOR.ViewModelBase
    {
        private SecurityDrivePage _currentView;
        public SecurityDrivePage CurrentView
        {
            get { return _currentView; }
            set
            {
                // Change notification fires only on a real change, but callers raise
                // SwitchPageCalled regardless, so choosing the same page again still rebuilds it.
                if (_currentView != value)
                {
                    _currentView = value;
                    base.NotifyPropertyChanged("CurrentView");
                }
            }
        }

        public Control Owner { get; protected set; }
        public event EventHandler SwitchPageCalled = null;

        private SecurityDriveGadget _SDGadget = null;

        public SecurityDriveViewModel(Control owner, SecurityDriveGadget sdGadget)
        {
            Owner = owner;
            Owner.DataContext = this;
            _SDGadget = sdGadget;

            // The only message name registered here is the one MessageNotification tests for.
            base.Mediator.Register(this, "SDChangePage");
        }

        public bool OnShow()
        {
            XElement request = new XElement("Request", new XElement("Command", "ReadConfig"), new XElement("key", "SDPage"));
            ZENRATOR.WELTEZARequestResult result = this._SDGadget.SendCommand(request);
            // When the request fails or returns no reply, no page is chosen and no switch is
            // raised, yet OnShow still returns true. Any reply other than 1 or 2, such as 0, shows
            // the Introduction page.
            if (result.Result && result.ReplyXml != null)
            {
                if (result.ReplyXml.Element("Message").Value == "1")
                {
                    CurrentView = SecurityDrivePage.PAGE_CREATE;
                    SwitchPageCalled(this, new EventArgs());           
                }
                else if (result.ReplyXml.Element("Message").Value == "2")
                {
                    CurrentView = SecurityDrivePage.PAGE_REMOVE;
                    SwitchPageCalled(this, new EventArgs());
                }
                else
                {
                    CurrentView = SecurityDrivePage.PAGE_INTRODUCTION;
                    SwitchPageCalled(this, new EventArgs());
                }
            }
            return true;
        }

        public override void MessageNotification(string message, object args)
        {
            // Status defaults to 0, so any other message, or a page name outside the three
            // handled, writes 0 to the config below.
            string status = "0";
            if (message == "SDChangePage")
            {
                string page = args as string;

                if (page == "Create")
                {
                    CurrentView = SecurityDrivePage.PAGE_CREATE;
                    SwitchPageCalled(this, new EventArgs());
                    status = "1";
                }
                else if (page == "Remove")
                {
                    CurrentView = SecurityDrivePage.PAGE_REMOVE;
                    SwitchPageCalled(this, new EventArgs());
                    status = "2";
                }
                else if (page == "Introduction")
                {
                    CurrentView = SecurityDrivePage.PAGE_INTRODUCTION;
                    SwitchPageCalled(this, new EventArgs());
                    status = "0";
                }
            }

            XElement request = new XElement("Request", new XElement("Command", "WriteConfig"), new XElement("key", "SDPage"), new XElement("data", status));
            _SDGadget.SendCommand(request);
        }
    }
}
