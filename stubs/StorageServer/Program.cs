// Stand-in for the storage server that SqData downloads synergiclines.json, constants.xml and
// tags.xml from. Listens on 127.0.0.1 only; "<file>?comp=metadata" answers the file's ETag
// (a hash of its content), "<file>" its content.
// Usage: dotnet run --project stubs/StorageServer -- [port] [folder]
// Without a folder it serves the backups that ship with TorroVik.Utils under the server's file names.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

class Program
{
    static string BackupOf(string name)
    {
        string utils = Path.Combine("TorroVik.Utils", "src");
        return name switch
        {
            "synergiclines.json" => Path.Combine(utils, "SynergicLines", "MigMag", "synergiclines_full.json"),
            "constants.xml" or "tags.xml" => Path.Combine(utils, "AzureSqData", "BackUpFiles", name),
            _ => null
        };
    }

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
        string folder = args.Length > 1 ? args[1] : null;
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/public/");
        listener.Start();
        Console.WriteLine($"storage stand-in on http://127.0.0.1:{port}/public/ serving {(folder == null ? "TorroVik.Utils's backups" : Path.GetFullPath(folder))}");
        while (true)
        {
            var context = listener.GetContext();
            string name = Path.GetFileName(context.Request.Url.AbsolutePath);
            string path = folder != null ? Path.Combine(folder, name) : BackupOf(name);
            var response = context.Response;
            if (name == "" || path == null || !File.Exists(path))
            {
                response.StatusCode = 404;
            }
            else
            {
                byte[] content = File.ReadAllBytes(path);
                response.Headers["ETag"] = "\"" + Convert.ToHexString(SHA256.HashData(content)).Substring(0, 16) + "\"";
                bool metadata = context.Request.QueryString.AllKeys.Contains("comp");
                if (!metadata)
                    response.OutputStream.Write(content, 0, content.Length);
                Console.WriteLine((metadata ? "metadata " : "download ") + name);
            }
            response.Close();
        }
    }
}
