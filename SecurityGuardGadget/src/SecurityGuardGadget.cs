using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ZENRATOR;

namespace SecurityGuard
{
    /// <summary>
    /// Entry point the console loads. It is a plain gadget, not an ISecurityGuardGadget, so the
    /// console lists it and the features page does not load it as one of its own modules. The
    /// constructor builds nothing, because the console also creates it in its validation domain.
    /// </summary>
    public class SecurityGuardGadget : GadgetBase
    {
        /// <summary>
        /// Security Guard modules, filled once per process when the features page first opens.
        /// The list object is never replaced, so the console's copy of it sees the modules.
        /// </summary>
        internal static List<IGadget> _sgadgetList = new List<IGadget>();

        private SecurityGuardViewModel _vm;
        private object _mainPage;

        /// <summary>
        /// Raised by OnShow. The view model answers it by asking the service whether a password is
        /// set.
        /// </summary>
        public event EventHandler GadgetIsShowing;

        public override string AppName { get { return "Security Guard"; } }

        public override Version AppVersion { get { return new Version(0, 0, 0, 1); } }

        public override string AppContractName { get { return "SecurityGuard"; } }

        public override int AppID { get { return 22; } }

        public override GadgetGroupID GroupID { get { return GadgetGroupID.SecurityManagement; } }

        public override int Order { get { return 7; } }

        public override object MainPage { get { return _mainPage; } }

        /// <summary>
        /// Read by the console through reflection right after Init, to find modules by contract.
        /// </summary>
        public List<IGadget> SGadgetList { get { return _sgadgetList; } }

        /// <summary>
        /// Runs on the UI thread, since it builds the main view. The view model's Init result is
        /// not passed on.
        /// </summary>
        public override bool Init(IMatrix matrixService)
        {
            MatrixService = matrixService;
            _vm = new SecurityGuardViewModel();
            _vm.Init(this, matrixService);
            _mainPage = new SecurityGuardView() { DataContext = _vm };
            return true;
        }

        public override bool OnShow()
        {
            if (GadgetIsShowing != null)
                GadgetIsShowing(this, null);
            return true;
        }

        public WELTEZARequestResult SendAndWait(XElement request)
        {
            return SendRequestAndWait(request);
        }
    }
}
