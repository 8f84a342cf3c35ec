/*
 * Defines the outcome types of a network request: error codes with their user-facing texts, a
 * result object carrying a reply XML and buffer, a progress value with an optional message, and
 * the role telling a local peer from a remote one. NetworkRequestResult starts as failed with
 * NOT_SET_RESULT, and marking it successful clears the error to NO_ERROR; it then converts to a
 * WELTEZARequestResult.
 */
using System.Net.Sockets;

namespace ZENRATOR.Network
{
    /// <summary>
    /// The codes form two separate ranges, 0x01 to 0x07 and 0x65 to 0x67; GetNetworkErrorMessage
    /// matches only listed cases, so a new code needs its own case there to get a specific text.
    /// </summary>
    internal enum NetworkError : int
    {
        NO_ERROR                = 0x00,
        UNKNOWN                 = 0x01,
        NOT_SET_RESULT          = 0x02,
        SOCKET_BUSY_TIMEOUT     = 0x03,
        CONNECT_FAILED          = 0x04,
        SEND_REQUEST_FAILED     = 0x05,
        RECEIVED_REPLY_FAILED   = 0x06,
        INVALID_REQUEST_ROLE    = 0x07,
        PLUGIN_NO_SUPPORT       = 0x65,
        INVALID_CORE_COMMAND    = 0x66,
        PLUGIN_REPLY_FAILED     = 0x67,
    }

    static class NetworkErrorHelper
    {
        /// <summary>
        /// Any code without a case, including NO_ERROR, UNKNOWN and INVALID_REQUEST_ROLE, gets the
        /// default "Unknown Error..." text.
        /// </summary>
        public static string GetNetworkErrorMessage(NetworkError errorCode)
        {
            string errorMessage = string.Empty;
            switch (errorCode)
            {
                case NetworkError.NOT_SET_RESULT:
                    errorMessage = "Not set a result";
                    break;
                case NetworkError.SOCKET_BUSY_TIMEOUT:
                    errorMessage = "network is busy, please try again";
                    break;
                case NetworkError.CONNECT_FAILED:
                    errorMessage = "Failed to connect to service";
                    break;
                case NetworkError.SEND_REQUEST_FAILED:
                    errorMessage = "Failed to send request";
                    break;
                case NetworkError.RECEIVED_REPLY_FAILED:
                    errorMessage = "Failed to receive service reply";
                    break;
                case NetworkError.PLUGIN_NO_SUPPORT:
                    errorMessage = "Service doesn't support this feature.";
                    break;
                case NetworkError.INVALID_CORE_COMMAND:
                    errorMessage = "Invalid core command";
                    break;
                case NetworkError.PLUGIN_REPLY_FAILED:
                    errorMessage = "Service's reply failed";
                    break;
                default:
                    errorMessage = "Unknown Error...";
                    break;
            }


            return errorMessage;
        }
    }

    internal class NetworkRequestResult
    {
        private bool _result = false;
        public bool Result
        {
            get
            {
                return _result;
            }
            // Setting true forces Error to NO_ERROR, while setting false leaves Error untouched,
            // so a caller recording a failure has to set Error itself; assigning the current value
            // changes nothing.
            set
            {
                if (_result != value)
                {
                    _result = value;
                    if (_result)
                    {
                        Error = NetworkError.NO_ERROR;
                    }
                }
            }
        }

        public WELTEZAXml ReplyXml { get; set; }
        public byte[] ReplyBuffer { get; set; }
        public NetworkError Error { get; set; }

        public NetworkRequestResult()
        {
            // This assignment does nothing because _result already starts false; Error is set
            // afterwards, so a fresh result reads as failed with NOT_SET_RESULT.
            Result = false;
            ReplyXml = null;
            ReplyBuffer = null;
            Error = NetworkError.NOT_SET_RESULT;
        }

        /// <summary>
        /// A failed result maps to an empty WELTEZARequestResult. A successful one needs ReplyXml to be
        /// non-null, because its ActionContent is read.
        /// </summary>
        public WELTEZARequestResult ToWELTEZARequestResult()
        {
            if (!_result)
            {
                return new WELTEZARequestResult();
            }

            return new WELTEZARequestResult(ReplyXml.ActionContent, ReplyBuffer);
        }
    }

    class RequestProgress
    {
        public int Percent
        {
            get;
            private set;
        }

        public string Message
        {
            get;
            private set;
        }

        /// <summary>
        /// Message stays null with this overload.
        /// </summary>
        public RequestProgress(int percent)
        {
            Percent = percent;
        }

        public RequestProgress(int percent, string message)
        {
            Percent = percent;
            Message = message;
        }
    }

    /// <summary>
    /// ClientUpdateListener binds to the loopback address for LocalMachine and to any address for
    /// RemoteMachine.
    /// </summary>
    internal enum IdentifyRole : int
    {
        LocalMachine    = 0x00,
        RemoteMachine   = 0x01,
    }
}
