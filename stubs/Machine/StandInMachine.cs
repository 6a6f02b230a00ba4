// Stand-in for a welding machine (a device, not rebuilt), on 127.0.0.1 (see StandInDevice.cs):
// - https: its web interface page, /dyn/version.xml (no job licence among its licences), and
//   /cgi-bin/getJoblist.cgi and /cgi-bin/storeJobs.cgi behind basic auth (stored jobs are listed again);
// - SpeedNet: HELLO with a paired certificate, PAIR with the code it prints, PERMISSIONS, JOBLIST, STOREJOBS.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace TorroVik.Machine
{
    public class StandInMachine : StandInDevice
    {
        public string TorvavelNumber = "4,075,215";
        public string ImageVersion = "2.3.0-19005";
        public string PlatformVersion = "2.3.0";
        public string Username = "admin";
        public string Password = "admin";
        public string PairingCode = new Random().Next(100000, 1000000).ToString();

        private readonly List<XElement> jobs = new List<XElement>();
        private readonly HashSet<string> pairedCertificates = new HashSet<string>();
        private int stamp = 1;

        public StandInMachine()
        {
            Name = "TPS 320i stand-in";
            Id = "28001234";
        }

        protected override (int, string, string) Answer(string method, string path, Dictionary<string, string> headers, string body)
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

        protected override string Command(string command, string argument, ref bool connected)
        {
            switch (command)
            {
                case "HELLO":
                    lock (pairedCertificates)
                        connected = pairedCertificates.Contains(argument);
                    return connected ? "OK" : "ERR certificate not paired";
                case "PAIR":
                    string[] pairing = argument.Split('\n');
                    bool accepted = pairing.Length > 1 && pairing[1] == PairingCode;
                    if (accepted)
                        lock (pairedCertificates)
                            pairedCertificates.Add(pairing[0]);
                    Console.WriteLine("pairing " + (pairing.Length > 2 ? pairing[2] : "") + (accepted ? " accepted" : " refused"));
                    return accepted ? "OK" : "ERR wrong pairing code";
                case "PERMISSIONS" when connected:
                    // status 0, permission 203 (job storage) read and write
                    return "OK " + Convert.ToBase64String(new byte[] { 0, 0, 203, 2 });
                case "JOBLIST" when connected:
                    return Ok(JobListXml());
                case "STOREJOBS" when connected:
                    StoreJobs(argument);
                    return "OK " + Convert.ToBase64String(BitConverter.GetBytes(0u));
                default:
                    return "ERR " + command + " refused";
            }
        }
    }
}
