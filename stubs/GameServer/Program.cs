// Stand-in for the game's server: GET /api/apps/game/timestamp.action answers the time in ms since 1970.
// Also takes proxy-form requests ("GET http://game.example/api/... HTTP/1.1"), so the game reaches it via http_proxy.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server
    {
        TcpListener listener;

        /// <summary>Added to the current time in every answer (tests of a new day).</summary>
        public TimeSpan Offset { get; set; }

        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener l = listener;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await l.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Handle(client));
                }
            });
            return Port;
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
        }

        public string Timestamp()
        {
            return DateTimeOffset.UtcNow.Add(Offset).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
        }

        void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine();
                    if (requestLine == null)
                        return;
                    string line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }

                    string[] parts = requestLine.Split(' ');
                    string target = parts.Length > 1 ? parts[1] : "/";
                    string path = target.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                        ? new Uri(target).AbsolutePath
                        : target.Split('?')[0];
                    bool found = parts[0] == "GET" && path == "/api/apps/game/timestamp.action";
                    string body = found ? Timestamp() : "not found";
                    Console.WriteLine(requestLine + (found ? " -> " + body : " -> 404"));
                    string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\n" +
                        "Content-Type: text/plain; charset=utf-8\r\n" +
                        "Content-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n" +
                        "Connection: close\r\n\r\n";
                    byte[] bytes = Encoding.UTF8.GetBytes(head + body);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + e.Message);
                }
            }
        }
    }

    public static class Program
    {
        /// <summary>args: [port (8765)] [offset hours]; the offset may also come from GAME_SERVER_OFFSET_HOURS.</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            string hours = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_OFFSET_HOURS");
            Server server = new Server();
            if (!string.IsNullOrEmpty(hours))
                server.Offset = TimeSpan.FromHours(double.Parse(hours, CultureInfo.InvariantCulture));
            server.Start(port);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + server.Port + " (offset " + server.Offset + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
