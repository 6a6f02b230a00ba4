// Stand-in for the SpeedNet library (SpeedNetTypesCSharp), which no registry serves. It keeps
// only the members that the app calls and speaks a small line protocol over TCP: one request line
// "<command> [base64 argument]" and one answer line "OK [base64 data]" or "ERR <text>".
// stubs/Machine answers it on 127.0.0.1 (the welding machine's MCU and the ArcSensor's SCU).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SpeedNetTypesCSharp.Devices
{
    public class Steuerungseinheit_MCU : SpeedNetConnection
    {
        private Steuerungseinheit_MCU(TcpClient client) : base(client)
        {
        }

        /// <summary>Connects and presents the device certificate; the machine refuses one it has not paired.</summary>
        public static Task<Steuerungseinheit_MCU> ConnectAsync(IPEndPoint endPoint, string certificate, CancellationToken cancellationToken)
            => OpenAsync(endPoint, certificate, client => new Steuerungseinheit_MCU(client), cancellationToken);

        /// <summary>Asks the machine to accept the certificate with the code that it shows; throws IOException when it refuses.</summary>
        public static async Task PairAsync(IPEndPoint endPoint, string certificate, string code, string deviceName, CancellationToken cancellationToken)
        {
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(endPoint.Address, endPoint.Port, cancellationToken);
                await new Steuerungseinheit_MCU(client).RequestAsync("PAIR", Encoding.UTF8.GetBytes(certificate + "\n" + code + "\n" + deviceName), cancellationToken);
            }
        }

        public Task<byte[]> getMyPermissionsAsync(CancellationToken cancellationToken)
            => RequestAsync("PERMISSIONS", null, cancellationToken);

        public async Task<string> requestJobList_AsTextAsync(CancellationToken cancellationToken)
            => Encoding.UTF8.GetString(await RequestAsync("JOBLIST", null, cancellationToken));

        public async Task<uint> storeJobsAsync(byte[] jobs, CancellationToken cancellationToken)
            => BitConverter.ToUInt32(await RequestAsync("STOREJOBS", jobs, cancellationToken), 0);
    }

    /// <summary>One SpeedNet session: a request line, an answer line.</summary>
    public abstract class SpeedNetConnection : IDisposable
    {
        private readonly TcpClient client;
        private readonly StreamReader reader;
        private readonly StreamWriter writer;

        protected SpeedNetConnection(TcpClient client)
        {
            this.client = client;
            var stream = client.GetStream();
            reader = new StreamReader(stream, Encoding.ASCII);
            writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\n" };
        }

        /// <summary>Connects and presents the device certificate (HELLO); the session is closed again when the device refuses it.</summary>
        protected static async Task<T> OpenAsync<T>(IPEndPoint endPoint, string certificate, Func<TcpClient, T> create, CancellationToken cancellationToken)
            where T : SpeedNetConnection
        {
            var client = new TcpClient();
            await client.ConnectAsync(endPoint.Address, endPoint.Port, cancellationToken);
            T connection = create(client);
            try
            {
                await connection.RequestAsync("HELLO", Encoding.UTF8.GetBytes(certificate ?? ""), cancellationToken);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        protected async Task<byte[]> RequestAsync(string command, byte[] argument, CancellationToken cancellationToken)
        {
            await writer.WriteLineAsync(argument == null ? command : command + " " + Convert.ToBase64String(argument));
            string answer = await reader.ReadLineAsync(cancellationToken) ?? throw new IOException("connection closed");
            if (!answer.StartsWith("OK"))
                throw new IOException(answer);
            return answer.Length > 3 ? Convert.FromBase64String(answer.Substring(3)) : new byte[0];
        }

        public void Dispose() => client.Dispose();
    }
}
