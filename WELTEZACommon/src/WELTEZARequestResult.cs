/*
 * Outcome of a request sent through the matrix service. The parameterless constructor marks
 * failure with no reply. The two-argument constructor marks success and stores the reply XML and
 * buffer, either of which may be null. All properties stay settable afterwards.
 */
using System.Xml.Linq;

namespace ZENRATOR
{
    public class WELTEZARequestResult
    {
        public WELTEZARequestResult()
        {
            Result = false;
            ReplyXml = null;
            ReplyBuffer = null;
        }

        public WELTEZARequestResult(XElement replyXml, byte[] replyBuffer)
        {
            Result = true;
            ReplyXml = replyXml;
            ReplyBuffer = replyBuffer;
        }
        private bool _result;
        public bool Result
        {
            set
            {
                if (_result != value)
                {
                    _result = value;
                }
            }
            get { return _result; }
        }
        public XElement ReplyXml { get; set; }

        public byte[] ReplyBuffer { get; set; }
    }
}
