// Stand-in for the studio's game server: a plain HTTP listener on 127.0.0.1 that answers the
// game's requests for any host name (HTTP_PROXY points the game's URLs at it). version.php gives
// the build's version, get_iktsua_id.php the number of ids handed out before, and the event pages
// keep each event's p and e and print them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Butler
{
    public class Server
    {
        public readonly List<KeyValuePair<int, int>> events = new List<KeyValuePair<int, int>>();
        readonly TcpListener listener;
        public string version;
        public int idsHandedOut;

        public Server(int port, string version = "7")
        {
            this.version = version;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            var server = new Server(int.Parse(args[0]), args.Length > 1 ? args[1] : "7");
            server.Start();
            Console.WriteLine("butler listening on 127.0.0.1:" + args[0]);
            Task.Delay(-1).Wait();
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        public void Stop() { listener.Stop(); }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
                int length = 0;
                for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
                var body = new char[length];
                for (int read = 0; read < length;) read += reader.Read(body, read, length - read);
                string reply = Answer(requestLine.Length > 1 ? requestLine[1] : "", Form(new string(body)));
                byte[] bytes = Encoding.ASCII.GetBytes(reply ?? "");
                string head = (reply == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Type: text/plain\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(bytes);
            }
        }

        static Dictionary<string, string> Form(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            return form;
        }

        string Answer(string target, Dictionary<string, string> form)
        {
            string path = target.Split('?')[0];
            if (path.EndsWith("/version.php")) return version;
            if (path.EndsWith("/get_iktsua_id.php"))
                lock (events) return (idsHandedOut++).ToString();
            if (path.EndsWith("/add_iktsua_event.php") || path.EndsWith("/add_event.php"))
            {
                form.TryGetValue("p", out string p);
                form.TryGetValue("e", out string e);
                lock (events) events.Add(new KeyValuePair<int, int>(int.Parse(p ?? "0"), int.Parse(e ?? "0")));
                Console.WriteLine("event p=" + p + " e=" + e);
                return "";
            }
            return null;
        }
    }
}
