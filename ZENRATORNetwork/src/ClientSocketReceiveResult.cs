/*
 * Holds one message read from the socket, either a reply carrying an XML buffer and a binary
 * buffer or a progress notice, told apart by ReceiveType.
 */
using System.Net.Sockets;

namespace ZENRATOR.Network
{
    enum ReceiveContentType
    {
        TYPE_REPLY                  = 0,
        TYPE_DEFAULT_PROGRESS       = 1,
        TYPE_PROGRESS               = 2
    }

    class ClientSocketReceiveResult
    {
        public bool Result
        {
            get;
            set;
        } = false;

        public ReceiveContentType ReceiveType
        {
            get;
            set;
        } = ReceiveContentType.TYPE_REPLY;

        public double DefaultProgressValue
        {
            get;
            set;
        } = 0;

        public byte[] XmlBuffer
        {
            get;
            set;
        } = null;

        public byte[] BinaryBuffer
        {
            get;
            set;
        } = null;

        /// <summary>
        /// Set on a received request whose sender closes without waiting for a reply.
        /// </summary>
        public bool NoReply
        {
            get;
            set;
        } = false;

        public ClientSocketReceiveResult()
        {
        }

        /// <summary>
        /// Builds a successful reply, whereas the parameterless form leaves Result false and both
        /// buffers null.
        /// </summary>
        public ClientSocketReceiveResult(byte[] xmlBuffer, byte[] binaryBuffer)
        {
            Result = true;
            ReceiveType = ReceiveContentType.TYPE_REPLY;
            XmlBuffer = xmlBuffer;
            BinaryBuffer = binaryBuffer;
        }
    }
}
