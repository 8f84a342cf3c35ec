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

        /// <summary>
        /// These are shared by every TryConnect call, so the calls take turns through ConnectLock
        /// and each resets them before connecting. CurrentClient is the attempt now waited for; a
        /// late callback of an earlier, timed-out attempt leaves them alone.
        /// </summary>
        static bool IsConnectionSuccessful = false;
        static Exception socketexception;
        static ManualResetEvent TimeoutObject = new ManualResetEvent(false);
        static readonly object ConnectLock = new object();
        static TcpClient CurrentClient;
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

        public static TcpClient TryConnect(IPEndPoint remoteEndPoint, int timeoutMiliSecond)
        {
            lock (ConnectLock)
            {
                string serverip = Convert.ToString(remoteEndPoint.Address);
                int serverport = remoteEndPoint.Port;
                TcpClient tcpclient = new TcpClient();
                // Reset happens before BeginConnect so that a Set left over from an earlier attempt
                // cannot end this wait early.
                lock (TimeoutObject)
                {
                    TimeoutObject.Reset();
                    socketexception = null;
                    CurrentClient = tcpclient;
                }
                tcpclient.BeginConnect(serverip, serverport, new AsyncCallback(CallBackMethod), tcpclient);

                // False means the time ran out before the callback signalled.
                if (TimeoutObject.WaitOne(timeoutMiliSecond, false))
                {
                    // The callback has finished. False means the connect raised an error, which is
                    // kept in socketexception.
                    if (IsConnectionSuccessful)
                    {
                        return tcpclient;
                    }
                    tcpclient.Close();
                    return null;
                }

                // Closing the client on timeout abandons the pending connect, so no half-open client
                // is handed back.
                tcpclient.Close();
                return null;
            }
        }

        private static void CallBackMethod(IAsyncResult asyncresult)
        {
            TcpClient tcpclient = asyncresult.AsyncState as TcpClient;
            lock (TimeoutObject)
            {
                if (tcpclient != CurrentClient)
                {
                    return;
                }
                try
                {
                    IsConnectionSuccessful = false;

                    // Client is null once the caller has closed the client after a timeout. EndConnect
                    // is then skipped and the attempt counts as failed.
                    if (tcpclient.Client != null)
                    {
                        tcpclient.EndConnect(asyncresult);
                        IsConnectionSuccessful = true;
                    }
                }
                catch (Exception ex)
                {
                    IsConnectionSuccessful = false;
                    socketexception = ex;
                }
                finally
                {
                    // Signalled in finally so the waiting caller is released on success and on failure
                    // alike.
                    TimeoutObject.Set();
                }
            }
        }
        #endregion

        /// <summary>
        /// Same contract as TryConnect, but the event and flags are locals captured by the
        /// callback, so each call has its own state.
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
                tcpclient.Close();
                return null;
            }

            tcpclient.Close();
            return null;
        }
    }
}
