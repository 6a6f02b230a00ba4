// Host stand-in: the console program that starts the app and reads one command a line.
using System;
using System.IO;
using System.Threading;

namespace TorroVik.Host
{
    static class Program
    {
        static string Option(string[] args, string name)
        {
            int i = Array.IndexOf(args, name);
            if (i < 0 || i + 1 >= args.Length) return null;
            string value = args[i + 1];
            return value.StartsWith("@") ? File.ReadAllText(value.Substring(1)) : value;
        }

        static void Main(string[] args)
        {
            var host = AppHost.Start(Option(args, "--migmag"), Option(args, "--wig"));
            Console.WriteLine(host.Run("show"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (line == "quit") break;
                if (line.StartsWith("wait "))
                {
                    Thread.Sleep(int.Parse(line.Substring(5)));
                    line = "show";
                }
                Console.WriteLine(host.Run(line));
            }
            host.Stop();
        }
    }
}
