using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZENRATOR.Network
{
    /// <summary>
    /// The console's side of one update connection the service opened. The service sends
    /// WELTEZAXml messages in WELTEZAClientSocket's framing; each one is raised as UpdateEvent, and
    /// ClosedEvent (with this socket's key) follows when the connection ends.
    /// </summary>
    internal class WELTEZAClientUpdateSocket
    {
        public event EventHandler<WELTEZAPacketEventArgs> UpdateEvent;
        public event EventHandler<Guid> ClosedEvent;

        private readonly Guid _key;
        private readonly TcpClient _tcpClient;
        private WELTEZAClientSocket _socket = null;

        public WELTEZAClientUpdateSocket(Guid key, TcpClient tcpClient)
        {
            _key = key;
            _tcpClient = tcpClient;
        }

        /// <summary>
        /// False when the connection can't be used. Updates come at any time, so reads don't time
        /// out.
        /// </summary>
        public bool Init()
        {
            try
            {
                _socket = new WELTEZAClientSocket(_tcpClient) { ReceiveTimeout = Timeout.Infinite };
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads on a background thread until the service closes the connection or sends
        /// something that isn't a WELTEZA message.
        /// </summary>
        public void Start()
        {
            Thread reader = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        ClientSocketReceiveResult packet = _socket.Receive();
                        WELTEZAXml content = WELTEZAXml.Deserialize(Encoding.UTF8.GetString(packet.XmlBuffer ?? new byte[0]));
                        UpdateEvent?.Invoke(this, new WELTEZAPacketEventArgs(content, packet.BinaryBuffer));
                    }
                }
                catch (Exception)
                {
                }

                ClosedEvent?.Invoke(this, _key);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public void Close()
        {
            if (_socket != null)
            {
                _socket.Dispose();
            }
            else
            {
                _tcpClient.Close();
            }
        }
    }
}
