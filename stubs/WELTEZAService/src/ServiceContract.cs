// Stand-in for the background service: the base of its contracts, one class per contract name.
using System.Xml.Linq;

namespace WELTEZAService
{
    internal abstract class ServiceContract
    {
        public abstract string Name { get; }

        /// <summary>
        /// A core contract answers a command it does not know with INVALID_CORE_COMMAND, a
        /// plug-in contract with PLUGIN_NO_SUPPORT.
        /// </summary>
        public virtual bool IsCore
        {
            get { return false; }
        }

        /// <summary>
        /// The reply's content for the request's content; null for a command this contract does
        /// not know. An exception is answered with PLUGIN_REPLY_FAILED.
        /// </summary>
        public abstract XElement Handle(XElement request);

        protected static XElement Reply(params object[] content)
        {
            return new XElement("Reply", content);
        }

        /// <summary>
        /// The &lt;Message&gt; reply of SecurityDrive and SecurityFlash.
        /// </summary>
        protected static XElement Message(object value)
        {
            return Reply(new XElement("Message", value));
        }

        protected static string Outcome(bool success)
        {
            return success ? "Success" : "Fail";
        }
    }
}
