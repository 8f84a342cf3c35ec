/*
 * Builds and reads the one-element WELTEZA envelope. Serialize checks that the contract name and
 * content are present, then writes a root with P, A and C attributes around the content.
 * Deserialize undoes this, checking in turn for non-empty text, well-formed XML, the root name
 * with a known action, the protocol version, the contract name and a content element. Each failed
 * check throws its own exception type.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZENRATOR.Network
{
    /// <summary>
    /// The XML envelope of every message between the programs and the service:
    /// &lt;WELTEZA P="1.0" A="REQUEST" C="SecurityGuard"&gt;&lt;Command V="HasPwd"/&gt;&lt;/WELTEZA&gt;
    /// P is the protocol version, A the action, C the contract name, and the one child element is
    /// the ActionContent. An ERR message carries the decimal NetworkError code as its content's
    /// text: &lt;Error&gt;101&lt;/Error&gt;.
    /// </summary>
    internal class WELTEZAXml
    {
        public enum ActionType
        {
            REQUEST,
            REPLY,
            UPDATE,
            ERR
        }

        public const string ProtocolVersion = "1.0";

        public ActionType Action { get; private set; }
        public string ContractName { get; set; }
        public XElement ActionContent { get; set; }

        public WELTEZAXml(ActionType action)
        {
            Action = action;
        }

        public static string Serialize(WELTEZAXml xml)
        {
            if (xml == null)
            {
                throw new NullRequestXmlException("No message to serialize.");
            }
            if (string.IsNullOrEmpty(xml.ContractName))
            {
                throw new NullContractNameException("The message has no contract name.");
            }
            if (xml.ActionContent == null)
            {
                throw new NullActionXmlException("The message has no content.");
            }

            // The action is written by its enum name, for example "REPLY", which Deserialize reads
            // back with Enum.TryParse.
            XElement root = new XElement("WELTEZA",
                new XAttribute("P", ProtocolVersion),
                new XAttribute("A", xml.Action),
                new XAttribute("C", xml.ContractName),
                xml.ActionContent);
            // DisableFormatting writes the message on one line with no added indentation.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        public static WELTEZAXml Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                throw new NullRequestXmlException("The message is empty.");
            }

            XElement root;
            try
            {
                root = XElement.Parse(text);
            }
            catch (XmlException e)
            {
                throw new InvalidRMXmlFormatException(e.Message, e);
            }

            ActionType action;
            // A missing A attribute casts to null and fails TryParse. A numeric string such as "9"
            // parses to an undefined value, which IsDefined then rejects.
            if (root.Name != "WELTEZA" || !Enum.TryParse((string)root.Attribute("A"), out action) || !Enum.IsDefined(typeof(ActionType), action))
            {
                throw new InvalidRMXmlFormatException("Not a WELTEZA message.");
            }

            string version = (string)root.Attribute("P");
            // This is an exact string match, so "1.00" or a missing P is rejected. The exception
            // carries both versions.
            if (version != ProtocolVersion)
            {
                throw new InvalidRMXmlProtocolException("Unsupported protocol version.")
                {
                    SourceProtocolVersion = version,
                    CurrentProtocolVersion = ProtocolVersion
                };
            }

            string contractName = (string)root.Attribute("C");
            if (string.IsNullOrEmpty(contractName))
            {
                throw new NullContractNameException("The message has no contract name.");
            }

            // Only the first child element becomes the content. Any further elements are dropped,
            // and text nodes are not counted.
            XElement content = root.Elements().FirstOrDefault();
            if (content == null)
            {
                throw new NullActionXmlException("The message has no content.");
            }

            // Detaching the content leaves it without a parent, so the returned ActionContent is
            // no longer tied to the parsed envelope.
            content.Remove();
            return new WELTEZAXml(action) { ContractName = contractName, ActionContent = content };
        }
    }
}
