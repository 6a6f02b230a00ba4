/*
 * Runs a TCP listener on the IPv4 loopback address and turns each accepted client into a router
 * that a platform-specific subclass supplies. The constructor binds and starts the listener, then
 * starts the accept loop on a background task. The loop owns the list of live routers, and each
 * router reports completion through a callback that removes and disposes it. Dispose stops the
 * listener, which ends the loop, and then blocks until the loop has disposed the routers it still
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Torvavel.MCUConnect
{
    internal abstract class LocalHostServer : IDisposable
    {
        public readonly MachineConnectionParameterset connectionParameterset;
        IPEndPoint ipEndPoint;

        readonly TcpListener listenForClientConnection;

        #region Platform Dependent in Inheriting Classes

        /// <summary>
        /// Called once for each accepted client on the loop's task. The returned router is expected
        /// to invoke the callback when it finishes, so that it can be removed and disposed.
        /// </summary>
        protected abstract Router GetNewRouter(TcpClient client, RouterFinishedCallback finishedCalback);

        #endregion Platform Dependent in Inheriting Classes

        /// <summary>
        /// Starts unsignaled, so waiting on it blocks until the loop has finished. The loop
        /// resets it on entry and sets it in its final cleanup.
        /// </summary>
        readonly System.Threading.ManualResetEvent listeningForClientConnectionLoopFinished = new System.Threading.ManualResetEvent(false);

        public LocalHostServer(MachineConnectionParameterset connectionParameterset, int preferedLocalPort)
        {
            this.connectionParameterset = connectionParameterset;

            var address = IPAddress.Parse("127.0.0.1");
            var localEndPoint = new IPEndPoint(address, preferedLocalPort);
            listenForClientConnection = new TcpListener(localEndPoint);
            // If the preferred port cannot be bound, for example because it is already in use, the
            // listener falls back to port 0 and the OS picks a free port.
            try
            {
                listenForClientConnection.Start();
            }
            catch (SocketException)
            {
                localEndPoint = new IPEndPoint(address, 0);
                listenForClientConnection = new TcpListener(localEndPoint);
                listenForClientConnection.Start();
            }
            // Reads the endpoint that was actually bound. After a fallback its port differs from
            // preferedLocalPort, so clients must connect to EndPoint.
            ipEndPoint = (IPEndPoint)listenForClientConnection.LocalEndpoint;

            StartListeningForClientConnection();
        }

        ~LocalHostServer()
        {
            // Passing false releases nothing, so the listener and routers are cleaned up only
            // through Dispose().
            Dispose(false);
        }

        public IPEndPoint EndPoint { get => ipEndPoint; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stopping the listener makes the pending accept throw, which ends the loop.
                // Waiting on the event means the loop's cleanup has run before Dispose returns.
                // After this, EndPoint returns null.
                listenForClientConnection.Stop();
                ipEndPoint = null;
                try
                {
                    listeningForClientConnectionLoopFinished.WaitOne();
                }
                catch (ObjectDisposedException)
                {
                    //nothing we need to do
                }
                listeningForClientConnectionLoopFinished.Dispose();
            }

        }

        #region listen for new client connections

        void StartListeningForClientConnection()
        {
            Task.Run(async () => await ListeningForClientConnectionLoop());
        }

        async Task ListeningForClientConnectionLoop()
        {
            var nativeRouter = new List<Router>();
            listeningForClientConnectionLoopFinished.Reset();
            // Disposes a router only while it is still tracked. A duplicate report, or one that
            // arrives after the final cleanup cleared the list, does not dispose the router a
            // second time.
            void NativeRouterFinished(Router finishedRouter)
            {
                lock (nativeRouter)
                {
                    if (nativeRouter.Contains(finishedRouter))
                    {
                        nativeRouter.Remove(finishedRouter);
                        finishedRouter.Dispose();
                    }
                }
            }
            try
            {
                TcpClient client = null;
                while (true)
                {
                    try
                    {
                        // Any failure here, including the exception raised once Stop is called,
                        // ends the loop instead of retrying.
                        client = await listenForClientConnection.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        //Exit the loop if listener is stopped (ObjectDisposedException)
                        //or anything else happens...
                        break;
                    }

                    if (client != null)
                    {
                        lock (nativeRouter)
                        {
                            var router = GetNewRouter(client, NativeRouterFinished);
                            nativeRouter.Add(router);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally    //Aufräumarbeiten im Falle meines Todes...
            {
                // Takes a snapshot and clears the list under the lock, so callbacks that remove
                // routers do not change the sequence being disposed or dispose them again.
                Router[] remaining;
                lock (nativeRouter)
                {
                    remaining = nativeRouter.ToArray();
                    nativeRouter.Clear();
                }
                foreach (var r in remaining) r.Dispose();

                this.listeningForClientConnectionLoopFinished.Set();
            }
        }

        #endregion listen for new client connections
    }

}
