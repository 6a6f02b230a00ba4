// Stand-in for a welding machine (a device, not rebuilt). It listens on 127.0.0.1 only:
// - UDP 15000: answers the discovery request "@torvavel?@" with "@torvavel!@" and its name and id;
// - HTTPS 443: its web interface page, /dyn/version.xml (no job licence among its licences), and
//   /cgi-bin/getJoblist.cgi and /cgi-bin/storeJobs.cgi behind basic auth (stored jobs are listed again);
// - TCP 4711: the SpeedNet stand-in's line protocol (stubs/Stubs/SpeedNet): HELLO with a paired
//   certificate, PAIR with the code it prints, PERMISSIONS, JOBLIST, STOREJOBS.
// Its self-signed certificate is added to the current user's trusted roots, as a machine's
// certificate is installed on a phone, so the app's own certificate check accepts it.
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
using System.Xml.Linq;

namespace TorroVik.Machine
{
    public class StandInMachine : IDisposable
    {
        public string Name = "TPS 320i stand-in";
        public string Id = "28001234";
        public string TorvavelNumber = "4,075,215";
        public string ImageVersion = "2.3.0-19005";
        public string PlatformVersion = "2.3.0";
        public string Username = "admin";
        public string Password = "admin";
        public string PairingCode = new Random().Next(100000, 1000000).ToString();

        private readonly List<XElement> jobs = new List<XElement>();
        private readonly HashSet<string> pairedCertificates = new HashSet<string>();
        private int stamp = 1;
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

        private (int, string, string) Answer(string method, string path, Dictionary<string, string> headers, string body)
        {
            switch (path)
            {
                case "/":
                case "/index.html":
                    return (200, "text/html", $"<html><head><title>{Name}</title></head><body><h1>{Name}</h1>"
                        + $"<p>Serial number {Id}, software {ImageVersion}</p><p>{jobs.Count} jobs stored</p></body></html>");
                case "/dyn/version.xml":
                    return (200, "text/xml", VersionXml());
                case "/cgi-bin/getJoblist.cgi":
                case "/cgi-bin/storeJobs.cgi":
                    string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Username + ":" + Password));
                    if (!headers.TryGetValue("Authorization", out var authorization) || authorization != expected)
                        return (401, "text/plain", "Unauthorized");
                    if (path.EndsWith("storeJobs.cgi") && method == "POST")
                        StoreJobs(body);
                    return (200, "text/xml", JobListXml());
                default:
                    return (404, "text/plain", "Not Found");
            }
        }

        private string VersionXml() =>
            new XElement("device",
                new XElement("device",
                    new XElement("type", "PS"),
                    new XElement("name", Name),
                    new XElement("torvavelnumber", TorvavelNumber),
                    new XElement("serialnumber", Id),
                    new XElement("device",
                        new XElement("name", "MCU"),
                        new XElement("licenses"),
                        new XElement("pcb",
                            new XElement("name", "MCU"),
                            new XElement("torvavelnumber", TorvavelNumber),
                            new XElement("sw",
                                new XElement("name", "Image"),
                                new XElement("version", ImageVersion),
                                new XElement("platformversion", PlatformVersion)))))).ToString();

        private string JobListXml()
        {
            lock (jobs)
                return new XElement("joblist", new XAttribute("stamp", stamp),
                    jobs.Select(job => new XElement("job", new XAttribute("u", (string)job.Attribute("uid")),
                        new XAttribute("n", (string)job.Element("name") ?? ""), new XAttribute("r", 1)))).ToString();
        }

        private void StoreJobs(string userJobs)
        {
            lock (jobs)
            {
                foreach (var job in XElement.Parse(userJobs).Elements("job"))
                {
                    jobs.RemoveAll(stored => (string)stored.Attribute("uid") == (string)job.Attribute("uid"));
                    jobs.Add(job);
                    Console.WriteLine($"job {(string)job.Attribute("uid")} stored: {(string)job.Element("name")}");
                }
                stamp++;
            }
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
                string answer;
                switch (parts[0])
                {
                    case "HELLO":
                        lock (pairedCertificates)
                            connected = pairedCertificates.Contains(argument);
                        answer = connected ? "OK" : "ERR certificate not paired";
                        break;
                    case "PAIR":
                        string[] pairing = argument.Split('\n');
                        bool accepted = pairing.Length > 1 && pairing[1] == PairingCode;
                        if (accepted)
                            lock (pairedCertificates)
                                pairedCertificates.Add(pairing[0]);
                        Console.WriteLine("pairing " + (pairing.Length > 2 ? pairing[2] : "") + (accepted ? " accepted" : " refused"));
                        answer = accepted ? "OK" : "ERR wrong pairing code";
                        break;
                    case "PERMISSIONS" when connected:
                        // status 0, permission 203 (job storage) read and write
                        answer = "OK " + Convert.ToBase64String(new byte[] { 0, 0, 203, 2 });
                        break;
                    case "JOBLIST" when connected:
                        answer = "OK " + Convert.ToBase64String(Encoding.UTF8.GetBytes(JobListXml()));
                        break;
                    case "STOREJOBS" when connected:
                        StoreJobs(argument);
                        answer = "OK " + Convert.ToBase64String(BitConverter.GetBytes(0u));
                        break;
                    default:
                        answer = "ERR " + parts[0] + " refused";
                        break;
                }
                await writer.WriteLineAsync(answer);
            }
        }
    }
}
