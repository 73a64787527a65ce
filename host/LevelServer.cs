using System;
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
    /// links, a level as its text.
    /// </summary>
    public sealed class LevelServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root;

        public string Url { get; }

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
            string path = Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
            string body = null;
            if (Directory.Exists(path))
            {
                StringBuilder html = new StringBuilder("<html><body>\n");
                foreach (string file in Directory.GetFiles(path, "*.txt"))
                {
                    string name = Path.GetFileName(file);
                    html.Append("<a href=\"").Append(name).Append("\">").Append(name).Append("</a><br>\n");
                }
                body = html.Append("</body></html>\n").ToString();
            }
            else if (File.Exists(path))
                body = File.ReadAllText(path);
            if (body == null) context.Response.StatusCode = 404;
            byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not Found");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() { listener.Close(); }
    }
}
