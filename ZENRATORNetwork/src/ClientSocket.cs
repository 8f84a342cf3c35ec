/*
 * Wraps one TcpClient and its NetworkStream for subclasses: a subclass hands over a connected
 * client through SetSocket, then moves bytes with SendData and the exact-length ReceiveData. Send
 * and receive timeouts are kept in fields and copied onto the stream both when SetSocket runs and
 * whenever the properties change later, so they can be set before or after connecting. Writes and
 * reads each hold their own lock, so one send and one receive may run at the same time while two
 * sends or two receives wait for each other. Close and Dispose both release the stream first and
 * then the client, and Close throws once the object has been disposed.
 */
using System;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;

namespace ZENRATOR.Network
{
    internal class ClientSocket : IDisposable
    {
        #region Field and Property

        private TcpClient _tcpClient = null;
        private NetworkStream _networkStream = null;
        private bool _disposed = false;

        private object _nsWriteLock = new object();
        private object _nsReadLock = new object();

        private int _packetBlockSize = 1024 * 1024;

        public bool IsConnected
        {
            get
            {
                if (_tcpClient == null)
                {
                    return false;
                }

                // TcpClient.Connected reflects the state as of the last socket operation, so this
                // can still read true after the peer has gone, until a send or receive fails.
                return _tcpClient.Connected;
            }
        }

        public int PacketBlockSize
        {
            get { return _packetBlockSize; }
            set
            {
                if (_packetBlockSize != value)
                {
                    _packetBlockSize = value;
                }
            }
        }

        /// <summary>
        /// Milliseconds, so 30 * 1000 is 30 seconds; ReceiveTimeout uses the same default and
        /// ConnectTimeout defaults to 5 seconds.
        /// </summary>
        private int _sendTimeout = (30 * 1000);
        public int SendTimeout
        {
            get { return _sendTimeout; }
            set
            {
                if (_sendTimeout != value)
                {
                    _sendTimeout = value;
                    if (_networkStream != null)
                    {
                        _networkStream.WriteTimeout = value;
                    }
                }
            }
        }

        private int _receiveTimeout = (30 * 1000);
        public int ReceiveTimeout
        {
            get { return _receiveTimeout; }
            set
            {
                if (_receiveTimeout != value)
                {
                    _receiveTimeout = value;
                    if (_networkStream != null)
                    {
                        _networkStream.ReadTimeout = value;
                    }
                }
            }
        }

        private int _connectTimeout = (5 * 1000);
        public int ConnectTimeout
        {
            get { return _connectTimeout; }
            set
            {
                if (_connectTimeout != value)
                {
                    _connectTimeout = value;
                }
            }
        }

        public bool CanSend
        {
            get
            {
                // False before SetSocket and after Close or Dispose, because both null the client
                // and the stream.
                return (_tcpClient != null && _tcpClient.Connected && _networkStream != null && _networkStream.CanWrite);
            }
        }

        public bool CanReceive
        {
            get
            {
                return (_tcpClient != null && _tcpClient.Connected && _networkStream != null && _networkStream.CanRead);
            }
        }

        #endregion

        #region Con/Destructor

        public ClientSocket()
        {
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false, as from the finalizer, only the flag is set, so the stream and
        /// client are released only by an explicit Dispose or Close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_networkStream != null)
                    {
                        _networkStream.Dispose();
                        _networkStream = null;
                    }

                    if (_tcpClient != null)
                    {
                        _tcpClient.Close();
                        _tcpClient = null;
                    }
                }

                _disposed = true;
            }
        }

        ~ClientSocket()
        {
            Dispose(false);
        }

        #endregion

        #region Close

        public virtual void Close()
        {
            if (_disposed)
            {
                throw new System.ObjectDisposedException("ClientSocket");
            }

            if (_networkStream != null)
            {
                _networkStream.Dispose();
                _networkStream = null;
            }

            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes over the client, so a later Close or Dispose closes it; client must be non-null
        /// and connected, since GetStream is called on it at once.
        /// </summary>
        protected void SetSocket(TcpClient client)
        {
            this._tcpClient = client;
            _networkStream = _tcpClient.GetStream();
            _networkStream.WriteTimeout = this.SendTimeout;
            _networkStream.ReadTimeout = this.ReceiveTimeout;
        }

        /// <summary>
        /// Needs SetSocket to have run first; Write blocks until all size bytes are handed to the
        /// socket, and an expired SendTimeout surfaces as an IOException.
        /// </summary>
        protected void SendData(byte[] buffer, int offset, int size)
        {
            lock (_nsWriteLock)
            {
                _networkStream.Write(buffer, offset, size);
            }
        }

        /// <summary>
        /// Fills exactly size bytes starting at buffer[offset], looping because Read may return
        /// fewer bytes than asked; e.g. with size 10, a first Read returning 4 is followed by a
        /// Read for the remaining 6 at offset+4, and when that returns 6 receiveOffset reaches 10
        /// and the loop ends.
        /// </summary>
        protected void ReceiveData(byte[] buffer, int offset, int size)
        {

            int singleDataSize = 0;
            int receiveOffset = 0;

            lock (_nsReadLock)
            {
                do
                {
                    singleDataSize = _networkStream.Read(buffer, offset + receiveOffset, (size - receiveOffset));
                    // A Read returning 0 means the peer closed the connection; it is raised as
                    // ConnectionReset instead of looping on with no progress.
                    if (singleDataSize == 0)
                    {
                        throw new System.Net.Sockets.SocketException((int)SocketError.ConnectionReset);
                    }

                    receiveOffset += singleDataSize;
                } while (receiveOffset != size);
            }
        }

        #endregion
    }

}
