using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace WELTEZA2Console
{
    class CoreGadget : ZENRATOR.GadgetBase
    {
        /// <summary>
        /// Holds the reply's HideSecurityGuard text and stays "0" until a reply carrying that
        /// element is parsed.
        /// </summary>
        private string _hideSecurityGuard = "0";
        public string HideSecurityGuard
        {
            get { return _hideSecurityGuard; }
            private set
            {
                if (_hideSecurityGuard != value)
                {
                    _hideSecurityGuard = value;
                }
            }
        }

        /// <summary>
        /// Entries are only appended, never removed, so each successful call to TryConnectService
        /// adds to whatever earlier calls left.
        /// </summary>
        private List<ServiceValidGadget> _serviceValidGadgetList = new List<ServiceValidGadget>();
        public List<ServiceValidGadget> ServiceValidGadgetList
        {
            get { return _serviceValidGadgetList; }
            private set
            {
                if (_serviceValidGadgetList != value)
                {
                    _serviceValidGadgetList = value;
                }
            }
        }

        private Version _version = new Version(0, 1, 0, 0);
        public override string AppName { get { return "Core"; } }
        public override Version AppVersion { get { return _version; } }
        public override string AppContractName { get { return "Core"; } }
        public override int AppID { get { return 1; } }
        public override ZENRATOR.GadgetGroupID GroupID { get { return ZENRATOR.GadgetGroupID.Core; } }
        public override int Order { get { return 1; } }
        public override object MainPage { get { return null; } }
        /// <summary>
        /// Stores the matrix in the base class property and reports success without further checks.
        /// </summary>
        public override bool Init(ZENRATOR.IMatrix matrix) {
            MatrixService = matrix;
            return true;
        }
        /// <summary>
        /// Returns false only when the request itself fails; once a reply arrives it returns true,
        /// even if the reply XML is null or parsing stops partway.
        /// </summary>
        public bool TryConnectService()
        {
            // The request sent is <Commands><Cmd>GetUISettings</Cmd></Commands>.
            XElement xmlContent = new XElement("Commands");
            XElement xmlCmd = new XElement("Cmd", "GetUISettings");
            xmlContent.Add(xmlCmd);

            ZENRATOR.WELTEZARequestResult result = SendRequestAndWait(xmlContent);
            if (result.Result)
            {
                if (result.ReplyXml != null)
                {
                    // Any parsing exception is swallowed: entries added before it stay in the
                    // list, and the remaining groups and the flag are skipped. For example, a
                    // child without an O attribute throws on .Value and ends parsing there.
                    try
                    {
                        XElement xmlProductivity = result.ReplyXml.Element("Productivity");
                        if (xmlProductivity != null)
                        {
                            foreach (XElement xmlSubItem in xmlProductivity.Elements())
                            {
                                // Each child's tag name becomes the contract name and its O
                                // attribute the order, e.g. <Mail O="3"/> gives ContractName Mail
                                // and Order 3.
                                string contractName = xmlSubItem.Name.ToString();
                                int order = Convert.ToInt32(xmlSubItem.Attribute("O").Value);

                                ServiceValidGadget serviceValidGadgetData = new ServiceValidGadget();
                                serviceValidGadgetData.ContractName = contractName;
                                serviceValidGadgetData.Order = order;
                                serviceValidGadgetData.GroupName = "Productivity";

                                _serviceValidGadgetList.Add(serviceValidGadgetData);
                            }
                        }

                        XElement xmlSecurity = result.ReplyXml.Element("Security");
                        if (xmlSecurity != null)
                        {
                            foreach (XElement xmlSubItem in xmlSecurity.Elements())
                            {
                                string contractName = xmlSubItem.Name.ToString();
                                int order = Convert.ToInt32(xmlSubItem.Attribute("O").Value);

                                ServiceValidGadget serviceValidGadgetData = new ServiceValidGadget();
                                serviceValidGadgetData.ContractName = contractName;
                                serviceValidGadgetData.Order = order;
                                serviceValidGadgetData.GroupName = "Security";

                                _serviceValidGadgetList.Add(serviceValidGadgetData);

                                // Children of the SecurityGuard entry are added right after it
                                // with group name SecurityGuard, so the list keeps reply order:
                                // Productivity items first, then Security items with the guard
                                // items following their parent.
                                if (contractName == "SecurityGuard" && xmlSubItem.Elements() != null)
                                {
                                    foreach (XElement xmlGuardSubItem in xmlSubItem.Elements())
                                    {
                                        string guardContractName = xmlGuardSubItem.Name.ToString();
                                        int guardOrder = Convert.ToInt32(xmlGuardSubItem.Attribute("O").Value);

                                        ServiceValidGadget guardGadgetData = new ServiceValidGadget();
                                        guardGadgetData.ContractName = guardContractName;
                                        guardGadgetData.Order = guardOrder;
                                        guardGadgetData.GroupName = "SecurityGuard";

                                        _serviceValidGadgetList.Add(guardGadgetData);
                                    }
                                }
                            }
                        }
                        // If the reply has no HideSecurityGuard element, Element returns null and
                        // .Value throws; the catch absorbs this and the previous value stays.
                        HideSecurityGuard = result.ReplyXml.Element("HideSecurityGuard").Value;
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
