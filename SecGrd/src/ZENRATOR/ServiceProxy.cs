/*
 * Wraps an XElement command in a REQUEST message addressed to a named contract and sends it
 * through the shared network singleton to the loopback address, blocking until the result arrives.
 */
using System;
using System.Net;
using System.Xml.Linq;
using System.Xml.XPath;

using ZENRATOR.Network;

namespace ZENRATOR
{
    class ServiceProxy
    {
        #region Private Member Variables

        // member variables
        string _contract = string.Empty;
       

        #endregion

        #region Constructors and Destructor

        public ServiceProxy(string name)
        {
            _contract = name;
        }

        #endregion

        #region Public Methods

        public Network.NetworkRequestResult SendRequestAndWait(XElement request)
        {
            // Sends no binary payload and reports no progress.
            return SendRequestAndWait(request, null, null, null);
        }

        public Network.NetworkRequestResult SendRequestAndWait(XElement request, byte[] buffer, IProgress<double> sendProgress, IProgress<double> serviceProgress)
        {
            WELTEZAXml requestXML = new WELTEZAXml(WELTEZAXml.ActionType.REQUEST);
            requestXML.ContractName = _contract;
            requestXML.ActionContent = request;

            return SingletonBase<Network.WELTEZANetwork>.Instance.SendRequestAndWait(IPAddress.Loopback, requestXML, buffer, sendProgress, serviceProgress);
        }

        #endregion
    }
}
