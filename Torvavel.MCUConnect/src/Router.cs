/*
 * Relays bytes between a connected TCP client and a subclass: a background loop reads client data
 * in chunks of up to 1024 bytes into TCPReceiver. Anything posted to TCPWriter is written back to
 * the client in order, one write at a time. When the client closes or a read fails, the receiver
 * is completed and the finished callback is invoked.
 */
using System;
using System.Threading;
using System.Threading.Tasks.Dataflow;
using System.Threading.Tasks;
using System.Net.Sockets;

namespace Torvavel.MCUConnect
{
    abstract class Router : IDisposable
    {
        protected ITargetBlock<byte[]> TCPWriter => tcpWriter;

        protected ISourceBlock<byte[]> TCPReceiver => tcpReceiver;


        private readonly BufferBlock<byte[]> tcpReceiver = new BufferBlock<byte[]>(new DataflowBlockOptions() { EnsureOrdered = true });

        private readonly ActionBlock<byte[]> tcpWriter;

        private readonly NetworkStream clientStream;

        /// <summary>
        /// Starts signalled and is reset while the read loop runs, so Dispose can wait for the loop
        /// to exit after closing the stream.
        /// </summary>
        private readonly ManualResetEvent receivingFromCientLoopStoped = new ManualResetEvent(true);

        private RouterFinishedCallback finishedCallback;

        public Router(TcpClient client, RouterFinishedCallback finishedCallback)
        {
            tcpWriter = new ActionBlock<byte[]>((bytesToSend) => this.SendToClient(bytesToSend), new ExecutionDataflowBlockOptions() { EnsureOrdered = true, MaxDegreeOfParallelism = 1 });
            this.finishedCallback = finishedCallback;
            clientStream = client.GetStream();
            StartReceivingFromCient();
        }

        ~Router()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears the callback first so the loop's exit is not reported to the owner, then disposes
        /// the stream to end a pending read and waits for the loop to stop.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.finishedCallback = null;
                clientStream.Dispose();
                try
                {
                    receivingFromCientLoopStoped.WaitOne();
                }
                catch (ObjectDisposedException) { }
                receivingFromCientLoopStoped.Dispose();
            }
        }

        /// <summary>
        /// Exceptions from the callback are swallowed so they cannot escape the read loop's finally
        /// block.
        /// </summary>
        protected void Finished()
        {
            try
            {
                finishedCallback?.Invoke(this);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Empty arrays are skipped and write errors are ignored, so output for a closed client is
        /// dropped silently.
        /// </summary>
        private void SendToClient(byte[] bytes)
        {
            if (bytes.Length != 0)
            {
                try
                {
                    clientStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception) { }
            }
        }

        private void StartReceivingFromCient()
        {
            Task.Run(async () => await ReceivingFromCientLoop());
        }

        protected void StopReceivingFromClient()
        {
            clientStream?.Close();
        }

        private async Task ReceivingFromCientLoop()
        {

            receivingFromCientLoopStoped.Reset();
            try
            {
                byte[] receivedBytes = new byte[1024];

                int numBytesToInterpret = 0;
                while (true)
                {
                    try
                    {
                        // A zero-byte read means the client closed the connection; that and any
                        // read exception end the loop.
                        numBytesToInterpret = await clientStream.ReadAsync(receivedBytes, 0, receivedBytes.Length);
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    if (numBytesToInterpret > 0)
                    {
                        // Copied into an exact-length array because the 1024-byte buffer is reused
                        // by the next read.
                        byte[] bytesToInterpret = new byte[numBytesToInterpret];
                        Array.Copy(receivedBytes, bytesToInterpret, numBytesToInterpret);
                        tcpReceiver.Post(bytesToInterpret);
                    }
                    else
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Completing the receiver lets consumers drain the queued chunks and then see the
                // end of the stream, before the stop signal and owner notification.
                tcpReceiver.Complete();
                receivingFromCientLoopStoped.Set();
                Finished();
            }
        }
    }
}
