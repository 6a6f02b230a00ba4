// Plumbing of the device stand-ins (StandInMachine, StandInArcSensor). They listen on 127.0.0.1
// only: the discovery request on UDP 15000 ("@torvavel?@", answered with "@torvavel!@" and the
// name and id as JSON), https on 443, and the SpeedNet stand-in's line protocol on TCP 4711
// (stubs/Stubs/SpeedNet). The self-signed https certificate is added to the current user's trusted
// roots, as a device's certificate is installed on a phone, so the app's own certificate check
// accepts it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TorroVik.Machine
{
    public abstract class StandInDevice : IDisposable
    {
        public string Name;
        public string Id;

        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly List<IDisposable> listeners = new List<IDisposable>();

        public void Start()
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 15000));
            var https = new TcpListener(IPAddress.Loopback, 443);
            var speedNet = new TcpListener(IPAddress.Loopback, 4711);
            listeners.Add(udp);
            listeners.Add(https.Server);
            listeners.Add(speedNet.Server);
            https.Start();
            speedNet.Start();
            X509Certificate2 certificate = TrustedCertificate();
            _ = AnswerDiscoveryAsync(udp);
            _ = AcceptAsync(https, client => ServeHttpsAsync(client, certificate));
            _ = AcceptAsync(speedNet, ServeSpeedNetAsync);
        }

        public void Dispose()
        {
            stop.Cancel();
            foreach (var listener in listeners)
                listener.Dispose();
        }

        /// <summary>Status, content type and content of an https request.</summary>
        protected abstract (int, string, string) Answer(string method, string path, Dictionary<string, string> headers, string body);

        /// <summary>The answer line to one SpeedNet request; connected is the session's state after HELLO.</summary>
        protected abstract string Command(string command, string argument, ref bool connected);

        protected static string Ok(string data = null) => data == null ? "OK" : "OK " + Convert.ToBase64String(Encoding.UTF8.GetBytes(data));

        private async Task AnswerDiscoveryAsync(UdpClient udp)
        {
            while (!stop.IsCancellationRequested)
            {
                UdpReceiveResult request;
                try { request = await udp.ReceiveAsync(stop.Token); }
                catch (Exception) { return; }
                if (Encoding.UTF8.GetString(request.Buffer) != "@torvavel?@") continue;
                byte[] answer = Encoding.UTF8.GetBytes("@torvavel!@" + new System.Text.Json.Nodes.JsonObject { ["Name"] = Name, ["Id"] = Id }.ToJsonString());
                await udp.SendAsync(answer, answer.Length, request.RemoteEndPoint);
                Console.WriteLine("discovery from " + request.RemoteEndPoint);
            }
        }

        private async Task AcceptAsync(TcpListener listener, Func<TcpClient, Task> serve)
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(stop.Token); }
                catch (Exception) { return; }
                _ = Task.Run(async () =>
                {
                    using (client)
                    {
                        try { await serve(client); }
                        catch (Exception e) when (e is IOException || e is SocketException || e is AuthenticationException) { }
                    }
                });
            }
        }

        private static X509Certificate2 TrustedCertificate()
        {
            const string subject = "CN=127.0.0.1, O=TorroVik machine stand-in";
            using var my = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            my.Open(OpenFlags.ReadWrite);
            var certificate = my.Certificates.Cast<X509Certificate2>()
                .FirstOrDefault(c => c.Subject == subject && c.HasPrivateKey && c.NotAfter > DateTime.Now.AddDays(1));
            if (certificate == null)
            {
                var request = new CertificateRequest(subject, ECDsa.Create(ECCurve.NamedCurves.nistP256), HashAlgorithmName.SHA256);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
                certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pkcs12), null, X509KeyStorageFlags.PersistKeySet);
                my.Add(certificate);
                using var root = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
                root.Open(OpenFlags.ReadWrite);
                root.Add(X509CertificateLoader.LoadCertificate(certificate.RawData));
            }
            return certificate;
        }

        private async Task ServeHttpsAsync(TcpClient client, X509Certificate2 certificate)
        {
            using var tls = new SslStream(client.GetStream());
            await tls.AuthenticateAsServerAsync(certificate);
            var reader = new StreamReader(tls, Encoding.UTF8);
            string[] requestLine = ((await reader.ReadLineAsync()) ?? "").Split(' ');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string line; !string.IsNullOrEmpty(line = await reader.ReadLineAsync());)
                headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
            var body = new char[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
            if (body.Length > 0)
                await reader.ReadBlockAsync(body, 0, body.Length);
            string path = requestLine.Length > 1 ? requestLine[1].Split('?')[0] : "/";
            Console.WriteLine("https " + string.Join(" ", requestLine.Take(2)));

            (int status, string type, string content) = Answer(requestLine[0], path, headers, new string(body));
            byte[] payload = Encoding.UTF8.GetBytes(content);
            string head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : status == 401 ? "Unauthorized" : "Not Found")}\r\n"
                + $"Content-Type: {type}; charset=utf-8\r\nContent-Length: {payload.Length}\r\nConnection: close\r\n"
                + (status == 401 ? "WWW-Authenticate: Basic realm=\"machine\"\r\n" : "") + "\r\n";
            await tls.WriteAsync(Encoding.ASCII.GetBytes(head));
            await tls.WriteAsync(payload);
        }

        private async Task ServeSpeedNetAsync(TcpClient client)
        {
            var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\n" };
            bool connected = false;
            for (string line; (line = await reader.ReadLineAsync()) != null;)
            {
                string[] parts = line.Split(' ', 2);
                string argument = parts.Length > 1 ? Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])) : "";
                await writer.WriteLineAsync(Command(parts[0], argument, ref connected));
            }
        }
    }
}
