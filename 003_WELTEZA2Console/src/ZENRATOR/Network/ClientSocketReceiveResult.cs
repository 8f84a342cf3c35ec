using System.Net.Sockets;

namespace ZENRATOR.Network
{
    class ClientSocketReceiveResult {
        public bool Result { get; set; }
        public ReceiveContentType ReceiveType { get; set; }
        public double DefaultProgressValue { get; set; }


        public byte[] XmlBuffer { get; set; }
        public byte[] BinaryBuffer { get; set; }

        /// <summary>
        /// Failure default. Its type is TYPE_REPLY, so a wait loop stops on it and reports the
        /// failure.
        /// </summary>
        public ClientSocketReceiveResult() {
            Result = false;
            ReceiveType = ReceiveContentType.TYPE_REPLY;
            DefaultProgressValue = 0.0f;

            XmlBuffer = null;
            BinaryBuffer = null;
        }

        /// <summary>
        /// Success form; the progress value stays 0.
        /// </summary>
        public ClientSocketReceiveResult(byte[] xmlBuffer, byte[] binaryBuffer) {
            Result = true;
            ReceiveType = ReceiveContentType.TYPE_REPLY;
            XmlBuffer = xmlBuffer;
            BinaryBuffer = binaryBuffer;
        }
    }
}
