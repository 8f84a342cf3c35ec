using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZENRATOR.Network
{
    /// <summary>
    /// Connects with a time limit. Returns the connected client, or null on failure or timeout.
    /// </summary>
    internal class TimeoutTcpClient
    {
        #region Static Fields

        static int _defaultTimeoutMS = 5000;
        public static int DefaultTimeoutMilliSecond
        {
            get { return _defaultTimeoutMS; }
            set
            {
                if (_defaultTimeoutMS != value)
                {
                    _defaultTimeoutMS = value;
                }
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Connects through TryConnectV2, whose calls each keep their own state, so calls may
        /// overlap and a late callback of a timed-out attempt affects no other call.
        /// </summary>
        public static TcpClient TryConnect(IPEndPoint remoteEndPoint, int timeoutMiliSecond)
        {
            return TryConnectV2(remoteEndPoint, timeoutMiliSecond);
        }
        #endregion

        /// <summary>
        /// The event and flags are locals captured by the callback, so each call has its own
        /// state.
        /// </summary>
        public static TcpClient TryConnectV2(IPEndPoint remoteEndPoint, int timeoutMiliSecond)
        {
            ManualResetEventSlim TimeoutEvent = new ManualResetEventSlim(false);
            bool isConnectionSuccessful = false;
            Exception socketException = null;

            string serverip = Convert.ToString(remoteEndPoint.Address);
            int serverport = remoteEndPoint.Port;
            TcpClient tcpclient = new TcpClient();

            var callback = new AsyncCallback((asyncresult) =>
            {
                try
                {
                    isConnectionSuccessful = false;
                    TcpClient callBackTcpClient = asyncresult.AsyncState as TcpClient;

                    if (callBackTcpClient.Client != null)
                    {
                        callBackTcpClient.EndConnect(asyncresult);
                        isConnectionSuccessful = true;
                    }
                }
                catch (Exception ex)
                {
                    isConnectionSuccessful = false;
                    socketException = ex;
                }
                finally
                {
                    TimeoutEvent.Set();
                }
            });

            tcpclient.BeginConnect(serverip, serverport, callback, tcpclient);

            if (TimeoutEvent.Wait(timeoutMiliSecond))
            {
                if (isConnectionSuccessful)
                {
                    return tcpclient;
                }
            }

            // A refused connect or a timeout: the client is closed, so no half-open client is
            // handed back.
            tcpclient.Close();
            return null;
        }
    }
}
