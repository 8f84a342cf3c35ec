using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Collections.Generic;

namespace ZENRATOR.Network
{
    /// <summary>
    /// Accepts update connections (on the loopback address only for the LocalMachine role) and
    /// keeps each one under a fresh Guid. Their UpdateEvent is raised again as ClientUpdateEvent,
    /// with this listener as sender.
    /// </summary>
    internal class ClientUpdateListener : IDisposable
    {
        #region Fields

        /// <summary>
        /// Fixed port; the service connects here to push its updates.
        /// </summary>
        public const int ListenPort = 16843;

        private readonly IdentifyRole _role;
        private TcpListener _clientUpdateListener = null;
        public event EventHandler<WELTEZAPacketEventArgs> ClientUpdateEvent;

        private Dictionary<Guid, WELTEZAClientUpdateSocket> _updateSocketList = new Dictionary<Guid, WELTEZAClientUpdateSocket>();
        private object _updateSocketListLock = new object();
        private bool _disposed = false;

        #endregion

        public ClientUpdateListener(IdentifyRole role)
        {
            _role = role;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    //release managed resource
                    if (_clientUpdateListener != null)
                    {
                        _clientUpdateListener.Stop();
                    }
                }

                _disposed = true;
            }
        }

        ~ClientUpdateListener()
        {
            Dispose(false);
        }

        #endregion

        #region Methods

        public void Start()
        {
            StartListen();
        }

        private bool StartListen()
        {
            // Fixed port. Binding to Loopback means only processes on this machine can connect; a
            // RemoteMachine role takes updates from a service on another machine.
            IPAddress listenAddress = (_role == IdentifyRole.LocalMachine) ? IPAddress.Loopback : IPAddress.Any;

            // Any previous listener is stopped first so the port can be bound again on restart.
            if (_clientUpdateListener != null)
            {
                _clientUpdateListener.Stop();
                _clientUpdateListener = null;
            }

            try
            {
                _clientUpdateListener = new TcpListener(listenAddress, ListenPort);
                _clientUpdateListener.Start();
                _clientUpdateListener.BeginAcceptTcpClient(new AsyncCallback(ClientUpdateArrivalCallback), _clientUpdateListener);
            }
            catch (Exception)
            {
            }

            return true;
        }

        void ClientUpdateArrivalCallback(IAsyncResult ar)
        {
            TcpListener listener = ar.AsyncState as TcpListener;
            TcpClient tcpClient;
            try
            {
                tcpClient = listener.EndAcceptTcpClient(ar);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is SocketException)
            {
                // The listener was stopped (Dispose, or a restart in StartListen): this pending
                // accept ends here instead of throwing on the pool thread.
                return;
            }

            if (tcpClient != null)
            {
                // The socket reports this key in ClosedEvent, and OnSocketClosed uses it to find
                // and remove the entry.
                Guid socketKey = Guid.NewGuid();
                WELTEZAClientUpdateSocket updateSocket = new WELTEZAClientUpdateSocket(socketKey, tcpClient);
                if (updateSocket.Init())
                {
                    // Handlers are attached and the entry is stored before Start. That way, an
                    // update or close raised as soon as the socket starts is already routed and
                    // can find its entry.
                    updateSocket.ClosedEvent += OnSocketClosed;
                    updateSocket.UpdateEvent += OnSocketUpdate;
                    lock (_updateSocketListLock)
                    {
                        _updateSocketList.Add(socketKey, updateSocket);
                    }

                    updateSocket.Start();
                }
                else
                {
                    updateSocket.Close();
                }
            }

            // Re-arms the accept after every connection, including rejected ones. Only one accept
            // is pending at a time.
            try
            {
                listener.BeginAcceptTcpClient(new AsyncCallback(ClientUpdateArrivalCallback), listener);
            }
            catch (InvalidOperationException)
            {
                // Stopped meanwhile (ObjectDisposedException is one of these).
            }
        }

        private void OnSocketUpdate(object sender, WELTEZAPacketEventArgs e)
        {
            if (ClientUpdateEvent != null)
            {
                ClientUpdateEvent(this, e);
            }
        }

        /// <summary>
        /// Only keys still in the list are handled, so a repeated close notice for the same socket
        /// does nothing. Handlers are detached first so nothing from this socket reaches the
        /// listener after removal.
        /// </summary>
        private void OnSocketClosed(object sender, Guid e)
        {
            lock (_updateSocketListLock)
            {
                if (_updateSocketList.ContainsKey(e))
                {
                    var updateSocket = _updateSocketList[e];
                    updateSocket.ClosedEvent -= OnSocketClosed;
                    updateSocket.UpdateEvent -= OnSocketUpdate;
                    updateSocket.Close();
                    _updateSocketList.Remove(e);
                }
            }
        }

        #endregion
    }
}
