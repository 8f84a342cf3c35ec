/*
 * Abstract base for gadgets. Subclasses supply the identity members (name, version, contract name,
 * ID, group, order, main page) and Init. The base supplies lifecycle hooks that by default succeed
 * or do nothing, a read-only view of the setup dictionary, and request helpers. Every SendRequest
 * and SendRequestAndWait overload fills in null for any buffer or progress it omits. Each then
 * forwards to MatrixService and passes the gadget itself as the sender. MatrixService has a
 * protected setter and is not assigned here, so a derived class must set it before any request or
 * animation call; otherwise those calls throw a NullReferenceException.
 */
using ZENRATOR;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace ZENRATOR
{
    /// <summary>
    /// A gadget is a (semi-autonomous) software component which displays its own graphical user interface
    /// on the user's desktop and interacts with the Matrix application.
    /// </summary>
    public abstract class GadgetBase : IGadget
    {
        /// <summary>
        /// This wrapper is cached and built on the first read of AppSetup.
        /// </summary>
        ReadOnlyDictionary<string, string> _appSetup;
        /// <summary>
        /// Derived classes fill this. The read-only wrapper keeps a reference to this exact
        /// instance, so entries added later still show through AppSetup. If the field is replaced
        /// after the first read, AppSetup does not see the new dictionary.
        /// </summary>
        protected Dictionary<string, string> _mutableAppSetup = new Dictionary<string, string>();

        #region Public Properties
        public abstract string AppName { get; }

        public abstract System.Version AppVersion { get; }

        public abstract string AppContractName { get; }

        public abstract int AppID { get; }

        public abstract GadgetGroupID GroupID { get; }

        public abstract int Order { get; }

        public abstract object MainPage { get; }

        public IMatrix MatrixService { get; protected set; }

        /// <summary>
        /// Returns the merged result of the received and the default AppSetup as specified in the XML file.
        /// </summary>
        public virtual ReadOnlyDictionary<string, string> AppSetup
        {
            get
            {
                // The wrapper is created once; every later read returns the same object.
                if (_appSetup == null)
                    _appSetup = new ReadOnlyDictionary<string, string>(_mutableAppSetup);

                return _appSetup;
            }
        }

        #endregion Public Properties

        #region IMatrixPlugIn Members
        public abstract bool Init(IMatrix matrixService);

        public virtual bool OnShow()
        {
            return true;
        }
        public virtual bool OnHide()
        {
            return true;
        }

        public virtual void OnClose()
        {
        }

        public virtual void OnUnInstall()
        {
        }

        public virtual bool ProcessMatrixCommand(string cmd, ref object result)
        {
            // By default no command is handled: the caller gets a message in result and false as
            // the return value.
            result = "Not support.";
            return false;
        }

        public virtual void ProcessServiceUpdate(XElement content)
        {
        }

        #endregion IMatrixPlugIn Members

        public GadgetBase()
        {
        }

        public bool SendRequest(XElement request)
        {
            // The shorter overloads all end up in the three-argument form with the missing pieces
            // set to null.
            return SendRequest(request, null, null);
        }

        public bool SendRequest(XElement request, byte[] buffer)
        {
            return SendRequest(request, buffer, null);
        }

        public bool SendRequest(XElement request, byte[] buffer, System.IProgress<double> progress)
        {
            return MatrixService.SendRequest(this, request, buffer, progress);
        }

        public WELTEZARequestResult SendRequestAndWait(XElement request)
        {
            // All wait overloads funnel into the four-argument form, which returns the matrix
            // service's result unchanged.
            return SendRequestAndWait(request, null, null, null);
        }

        public WELTEZARequestResult SendRequestAndWait(XElement request, System.IProgress<double> serviceProgress)
        {
            return SendRequestAndWait(request, null, null, serviceProgress);
        }

        public WELTEZARequestResult SendRequestAndWait(XElement request, byte[] buffer)
        {
            return SendRequestAndWait(request, buffer, null, null);
        }

        public WELTEZARequestResult SendRequestAndWait(XElement request, byte[] buffer, System.IProgress<double> sendProgress, System.IProgress<double> serviceProgress)
        {
            return MatrixService.SendRequestAndWait(this, request, buffer, sendProgress, serviceProgress);
        }

        protected void StartLoadingAnimation()
        {
            MatrixService.StartLoadingAnimation();
        }

        protected void StopLoadingAnimation()
        {
            MatrixService.StopLoadingAnimation();
        }
    }
}
