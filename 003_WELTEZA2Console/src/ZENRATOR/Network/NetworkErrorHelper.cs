namespace ZENRATOR.Network
{
    static class NetworkErrorHelper {
        /// <summary>
        /// Maps a code to user-facing text. NO_ERROR, UNKNOWN, INVALID_REQUEST_ROLE and any other
        /// unlisted code get the default message.
        /// </summary>
        public static string GetNetworkErrorMessage(NetworkError errorCode) {
            string message = string.Empty;
            switch(errorCode) {
                case NetworkError.NOT_SET_RESULT: message = "Not set a result"; break;
                case NetworkError.SOCKET_BUSY_TIMEOUT: message = "network is busy, please try again"; break;
                case NetworkError.CONNECT_FAILED: message = "Failed to connect to service"; break;
                case NetworkError.SEND_REQUEST_FAILED: message = "Failed to send request"; break;
                case NetworkError.RECEIVED_REPLY_FAILED: message = "Failed to receive service reply"; break;
                case NetworkError.PLUGIN_NO_SUPPORT: message = "Service doesn't support this feature."; break;
                case NetworkError.INVALID_CORE_COMMAND: message = "Invalid core command"; break;
                case NetworkError.PLUGIN_REPLY_FAILED: message = "Service's reply failed"; break;
                default: message = "Unknown Error..."; break;
            }
            return message;
        }

    }
}
