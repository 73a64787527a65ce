using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Host
{
    /// <summary>
    /// The level server is not rebuilt: this listener on 127.0.0.1 serves the shipped level folders
    /// (Resources/Levels) the way the game reads them online — a folder as an HTML listing of .txt
    /// links sorted by name (as a web server's index is), a level as its text. Each request is logged
    /// in one line, so a run shows what was downloaded.
    /// </summary>
    public sealed class LevelServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root;

        public string Url { get; }
        /// <summary>The paths asked for, in order (for tests).</summary>
        public ConcurrentQueue<string> Served { get; } = new ConcurrentQueue<string>();

        public LevelServer(string levelsFolder)
        {
            root = levelsFolder;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            string asked = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            string path = Path.Combine(root, asked.TrimStart('/'));
            string body = null, served = "not found";
            if (Directory.Exists(path))
            {
                StringBuilder html = new StringBuilder("<html><body>\n");
                string[] files = Directory.GetFiles(path, "*.txt");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    string name = Path.GetFileName(file);
                    html.Append("<a href=\"").Append(name).Append("\">").Append(name).Append("</a><br>\n");
                }
                body = html.Append("</body></html>\n").ToString();
                served = "listing of " + files.Length + " levels";
            }
            else if (File.Exists(path))
            {
                body = File.ReadAllText(path);
                served = "level text, " + body.Length + " chars";
            }
            Served.Enqueue(asked);
            Console.WriteLine("[levels] GET " + asked + ": " + served);
            if (body == null) context.Response.StatusCode = 404;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not Found");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() { listener.Close(); }
    }
}
