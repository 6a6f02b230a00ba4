// Starts a device stand-in (StandInMachine.cs, StandInArcSensor.cs) on 127.0.0.1.
// Usage: dotnet run --project stubs/Machine -- [name] [id] [torvavelnumber] [image version] [platform version]
//        dotnet run --project stubs/Machine -- --arcsensor [name] [id]
using System;
using System.Linq;
using System.Threading;
using TorroVik.Machine;

class Program
{
    static void Main(string[] args)
    {
        if (args.FirstOrDefault() == "--arcsensor")
        {
            var arcSensor = new StandInArcSensor();
            if (args.Length > 1) arcSensor.Name = args[1];
            if (args.Length > 2) arcSensor.Id = args[2];
            arcSensor.Start();
            Console.WriteLine($"ArcSensor stand-in \"{arcSensor.Name}\" ({arcSensor.Id}) on 127.0.0.1: discovery UDP 15000, https 443, SpeedNet 4711");
            Thread.Sleep(Timeout.Infinite);
        }
        var machine = new StandInMachine();
        if (args.Length > 0) machine.Name = args[0];
        if (args.Length > 1) machine.Id = args[1];
        if (args.Length > 2) machine.TorvavelNumber = args[2];
        if (args.Length > 3) machine.ImageVersion = args[3];
        if (args.Length > 4) machine.PlatformVersion = args[4];
        machine.Start();
        Console.WriteLine($"machine stand-in \"{machine.Name}\" ({machine.Id}) on 127.0.0.1: discovery UDP 15000, https 443, SpeedNet 4711");
        Console.WriteLine($"web interface login {machine.Username}/{machine.Password}; pairing QR code: http://127.0.0.1/pair?code={machine.PairingCode}");
        Thread.Sleep(Timeout.Infinite);
    }
}
