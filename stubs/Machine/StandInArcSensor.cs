// Stand-in for an ArcSensor (a device, not rebuilt), on 127.0.0.1 (see StandInDevice.cs). Its
// control unit takes the setup wizard's SpeedNet commands and keeps what it is given: each set
// command stores its text, and the matching get command answers it (or the device's first
// settings). Over https it answers getInstallationStatus.cgi ("0": a new installation, until
// installationFinished.cgi is posted, then "1").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace TorroVik.Machine
{
    public class StandInArcSensor : StandInDevice
    {
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>
        {
            ["IPSettings"] = "<ipsettings><dhcp>1</dhcp><ipv4>127.0.0.1</ipv4><maskv4>255.0.0.0</maskv4><gatewayv4></gatewayv4><dnsv4></dnsv4><dnsv4_2></dnsv4_2></ipsettings>",
            ["LocationData"] = "<location><name></name><plant></plant><hall></hall><cell></cell><useritem1></useritem1></location>",
            ["_r"] = "0.015",
            ["TimeSettings"] = "",
            ["_wirediameter"] = "1.2",
            ["Wiretype"] = "steel",
            ["WiFiEnabled"] = "0",
            ["WiFiCountryCode"] = "AT",
        };
        private readonly SortedDictionary<string, string> wifiNetworks = new SortedDictionary<string, string>();

        public bool InstallationFinished { get; private set; }

        public StandInArcSensor()
        {
            Name = "ArcSensor stand-in";
            Id = "29005678";
        }

        public string this[string setting] => settings[setting];

        protected override (int, string, string) Answer(string method, string path, Dictionary<string, string> headers, string body)
        {
            switch (path)
            {
                case "/getInstallationStatus.cgi":
                    return (200, "text/plain", InstallationFinished ? "1" : "0");
                case "/installationFinished.cgi" when method == "POST":
                    InstallationFinished = true;
                    return (200, "text/plain", "1");
                default:
                    return (404, "text/plain", "Not Found");
            }
        }

        protected override string Command(string command, string argument, ref bool connected)
        {
            Console.WriteLine("SCU " + command + (command == "HELLO" ? "" : " " + argument.Replace("\n", " | ")));
            if (command == "HELLO")
            {
                connected = true;
                return Ok();
            }
            if (!connected)
                return "ERR not connected";
            string[] arguments = argument.Split('\n', 2);
            lock (settings)
            {
                switch (command)
                {
                    case "getIPSettings":
                        return Ok(settings.TryGetValue("IPSettings" + arguments[0], out var ip) ? ip : settings["IPSettings"]);
                    case "setIPSettings":
                        settings["IPSettings" + arguments[0]] = arguments[1];
                        return Ok();
                    case "getIPInterfaces":
                        return Ok("<interfaces><interface name=\"Management\" IPv4=\"127.0.0.1\" MAC=\"02:00:00:00:00:01\" pn=\"1\"/>"
                            + $"<interface name=\"WLAN\" IPv4=\"{(settings["WiFiEnabled"] == "1" ? "127.0.0.1" : "")}\" MAC=\"02:00:00:00:00:02\" pn=\"2\"/></interfaces>");
                    case "getTimeSettings":
                        return Ok(settings["TimeSettings"] != "" ? settings["TimeSettings"] : TimeSettings(DateTime.UtcNow));
                    case "timezones":
                        return Ok("<zones><zone n=\"UTC\"/><zone n=\"Europe/Vienna\"/><zone n=\"Europe/Berlin\"/></zones>");
                    case "get_set_r":
                        return Ok("Success " + settings["_r"] + "f");
                    case "wiretype":
                        return Ok(settings["Wiretype"]);
                    case "isWiFiEnabled":
                        return Ok(settings["WiFiEnabled"]);
                    case "getWiFiCountryCodes":
                        return Ok("<countries><id n=\"Austria\" c=\"AT\"/><id n=\"Germany\" c=\"DE\"/><id n=\"Switzerland\" c=\"CH\"/></countries>");
                    case "startWiFiScan":
                        return Ok();
                    case "getScanResults":
                        return Ok("<ssids><service ssid=\"Workshop\"/><service ssid=\"Office\"/></ssids>");
                    case "getConfiguredWifiNetworks":
                        return Ok("<networks>" + string.Concat(wifiNetworks.Keys.Select(ssid => new XElement("network", new XAttribute("ssid", ssid)).ToString())) + "</networks>");
                    case "getCurrentWiFiStatus":
                        return Ok($"<wifistatus><ssid>{wifiNetworks.Keys.FirstOrDefault()}</ssid><status>{(wifiNetworks.Count > 0 ? "connected" : "")}</status></wifistatus>");
                    case "getWiFiSettings":
                        return wifiNetworks.TryGetValue(arguments[0], out var wifi) ? Ok(wifi) : "ERR unknown network";
                    case "setWiFiSettings":
                        wifiNetworks[arguments[0]] = arguments[1];
                        return Ok("0");
                    case "deleteSSID":
                        return Ok(wifiNetworks.Remove(arguments[0]) ? "0" : "1");
                    case "setResistance":
                        settings["_r"] = argument;
                        return Ok();
                    default:
                        // getX answers what setX stored: LocationData, _wirediameter, WiFiCountryCode ...
                        if (command.StartsWith("get") && settings.TryGetValue(command.Substring(3), out var value))
                            return Ok(value);
                        if (command.StartsWith("set") && settings.ContainsKey(command.Substring(3)))
                        {
                            settings[command.Substring(3)] = argument;
                            return Ok();
                        }
                        return "ERR " + command + " unknown";
                }
            }
        }

        private static string TimeSettings(DateTime now) =>
            new XElement("timesettings", new XElement("day", now.Day), new XElement("month", now.Month), new XElement("year", now.Year),
                new XElement("hour", now.Hour), new XElement("minute", now.Minute), new XElement("usentp", 0),
                new XElement("ntpserveraddress", ""), new XElement("timezone", "UTC")).ToString(SaveOptions.DisableFormatting);
    }
}
