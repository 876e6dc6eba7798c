// Replacement of the maker's download counter at http://games.example/appsystem/Unity.php: a small
// HTTP server on loopback, reached by the game through the standard HTTP_PROXY setting. A POST
// with Action=AddDownload and a package counts that package's download and answers "success".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class AppSystem
{
    public static readonly Dictionary<string, int> downloads = new Dictionary<string, int>();

    /// <summary>Usage: AppSystem [port], 8085 by default.</summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
        Start(port);
        Console.WriteLine($"AppSystem listening on 127.0.0.1:{port}");
        Thread.Sleep(Timeout.Infinite);
    }

    public static TcpListener Start(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    Serve(listener.AcceptTcpClient());
                }
            }
            catch (SocketException)
            {
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine() ?? "";
            int length = 0;
            for (string h; !string.IsNullOrEmpty(h = reader.ReadLine());)
            {
                if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                {
                    length = int.Parse(h.Substring(15));
                }
            }
            var body = new char[length];
            reader.ReadBlock(body, 0, length);
            Dictionary<string, string> form = new string(body).Split('&').Select(p => p.Split('=', 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p.Length > 1 ? p[1] : ""));
            string answer = "error: unknown request";
            if (request.StartsWith("POST ") && request.Contains("/appsystem/Unity.php") && form.GetValueOrDefault("Action") == "AddDownload"
                && form.TryGetValue("package", out string package))
            {
                lock (downloads)
                {
                    downloads[package] = downloads.GetValueOrDefault(package) + 1;
                    Console.WriteLine($"AppSystem: download of {package} counted ({downloads[package]} in all)");
                }
                answer = "success";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {(answer == "success" ? "200 OK" : "400 Bad Request")}\r\n"
                + $"Content-Type: text/plain\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n"));
            stream.Write(bytes);
        }
    }
}
