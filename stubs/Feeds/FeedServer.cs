// Stand-in for the feed servers that the app's feed URLs name, which can't be reached here.
// An HTTP proxy on 127.0.0.1: for http://HOST/PATH it serves the file FOLDER/HOST/PATH, and 404
// where there is none. Settings: PORT (0 picks a free one) and FOLDER (default: the sample feeds).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class FeedServer
{
    /// <summary>
    /// Starts serving in the background; returns the port.
    /// </summary>
    public static int Start(int port, string folder)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(_ => Answer(client, folder));
            }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static void Answer(TcpClient client, string folder)
    {
        using (client)
        using (var stream = client.GetStream())
        {
            var reader = new StreamReader(stream);
            // A proxied request line: GET http://HOST/PATH HTTP/1.1
            var uri = new Uri(reader.ReadLine().Split(' ')[1]);
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            string file = Path.Combine(folder, uri.Host + uri.AbsolutePath);
            byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
            string status = File.Exists(file) ? "200 OK" : "404 Not Found";
            stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
            stream.Write(body);
        }
    }

    /// <summary>
    /// Feeds [PORT] [FOLDER]: prints the proxy's address, then serves until ended.
    /// </summary>
    public static void Main(string[] args)
    {
        string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "feeds");
        Console.WriteLine("http://127.0.0.1:" + Start(args.Length > 0 ? int.Parse(args[0]) : 0, folder));
        Thread.Sleep(Timeout.Infinite);
    }
}
