// Stand-in for a welding machine (a device, not rebuilt): listens on 127.0.0.1 only and answers the
// app's discovery request ("@torvavel?@" as a UDP datagram to port 15000) with "@torvavel!@" and
// its name and id as JSON. Usage: dotnet run --project stubs/Machine -- [name] [id]
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        string name = args.Length > 0 ? args[0] : "TPS 320i stand-in";
        string id = args.Length > 1 ? args[1] : "28001234";
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 15000));
        Console.WriteLine($"machine stand-in \"{name}\" ({id}) answers discovery on 127.0.0.1:15000");
        while (true)
        {
            IPEndPoint sender = null;
            byte[] request = udp.Receive(ref sender);
            if (Encoding.UTF8.GetString(request) != "@torvavel?@") continue;
            string answer = "@torvavel!@" + "{\"Name\":\"" + name + "\",\"Id\":\"" + id + "\"}";
            byte[] datagram = Encoding.UTF8.GetBytes(answer);
            udp.Send(datagram, datagram.Length, sender);
            Console.WriteLine("discovery from " + sender);
        }
    }
}
