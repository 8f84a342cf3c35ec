/*
 * Plain serializable record of one gadget the service reports as valid, with its group and order.
 */
using System;

namespace WELTEZA2Console
{
    [Serializable]
    public class ServiceValidGadget
    {
        public int Order;
        public string FilePath;
        public string ContractName;
        public string GroupName;
    }
}
