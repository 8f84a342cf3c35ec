using System;
using System.Net;
using System.Net.Sockets;
using ZENRATOR.Services;

namespace ZENRATOR.Network
{
    /// <summary>
    /// One connection to the service (a new one for each request), or, built on a connection that
    /// is already open, the service's side of it and the console's side of the update channel.
    /// Every message, both ways, is one frame:
    ///   byte    type       ReceiveContentType: 0 a message (request, reply or update),
    ///                      1 a default progress value, 2 a progress value with content
    ///   byte    flags      bit 0: no reply wanted (the sender closes after sending)
    ///   double  progress   the value of a progress frame, 0 otherwise
    ///   int32   length of the XML part, int32 length of the binary part
    ///   then the XML part (UTF-8 of a WELTEZAXml) and the binary part.
    /// Numbers are little-endian. A request is answered by any number of progress frames and then
    /// one reply; a reply without an XML part is a failed reply.
    /// </summary>
    internal class WELTEZAClientSocket : ClientSocket
    {
        private const int HeaderSize = 18;
        private const byte NoReplyFlag = 0x01;

        private readonly IPEndPoint _target;

        /// <summary>
        /// The secured transport is not part of this library: a socket asked for it does not
        /// connect rather than send in plain text.
        /// </summary>
        public bool EnableSecurity { get; set; }
        public IdentifyRole Role { get; set; }
        public IKeyManagerProvider KeyManagerProvider { get; set; }

        public WELTEZAClientSocket(IPAddress target, int port)
        {
            _target = new IPEndPoint(target, port);
        }

        public WELTEZAClientSocket(TcpClient connectedClient)
        {
            SetSocket(connectedClient);
        }

        public bool Connect()
        {
            if (EnableSecurity)
            {
                return false;
            }

            TcpClient client = TimeoutTcpClient.TryConnectV2(_target, ConnectTimeout);
            if (client == null)
            {
                return false;
            }

            SetSocket(client);
            return true;
        }

        /// <summary>
        /// Sends one message in blocks of PacketBlockSize; sendProgress gets the percentage sent.
        /// </summary>
        public bool Send(byte[] xml, byte[] binary, IProgress<double> sendProgress, bool noReply)
        {
            if (!CanSend)
            {
                return false;
            }

            xml = xml ?? new byte[0];
            binary = binary ?? new byte[0];
            byte[] frame = new byte[HeaderSize + xml.Length + binary.Length];
            frame[0] = (byte)ReceiveContentType.TYPE_REPLY;
            frame[1] = noReply ? NoReplyFlag : (byte)0;
            BitConverter.GetBytes(xml.Length).CopyTo(frame, 10);
            BitConverter.GetBytes(binary.Length).CopyTo(frame, 14);
            xml.CopyTo(frame, HeaderSize);
            binary.CopyTo(frame, HeaderSize + xml.Length);

            for (int offset = 0; offset < frame.Length; offset += PacketBlockSize)
            {
                int size = Math.Min(PacketBlockSize, frame.Length - offset);
                SendData(frame, offset, size);
                if (sendProgress != null)
                {
                    sendProgress.Report((offset + size) * 100.0 / frame.Length);
                }
            }
            return true;
        }

        public ClientSocketReceiveResult Receive()
        {
            byte[] header = ReceivePart(HeaderSize);
            ReceiveContentType type = (ReceiveContentType)header[0];
            if (!Enum.IsDefined(typeof(ReceiveContentType), type))
            {
                throw new InvalidContentTypeException("Unknown content type " + header[0]);
            }

            byte[] xml = ReceivePart(BitConverter.ToInt32(header, 10));
            byte[] binary = ReceivePart(BitConverter.ToInt32(header, 14));
            ClientSocketReceiveResult result = (xml != null) ? new ClientSocketReceiveResult(xml, binary) : new ClientSocketReceiveResult() { BinaryBuffer = binary };
            result.ReceiveType = type;
            result.DefaultProgressValue = BitConverter.ToDouble(header, 2);
            result.NoReply = (header[1] & NoReplyFlag) != 0;
            return result;
        }

        /// <summary>
        /// Null for an empty part, since ReceiveData can't wait for zero bytes.
        /// </summary>
        private byte[] ReceivePart(int size)
        {
            if (size == 0)
            {
                return null;
            }

            byte[] buffer = new byte[size];
            ReceiveData(buffer, 0, size);
            return buffer;
        }
    }
}
