// Stand-in for the Firebase Realtime Database REST interface: one JSON tree served over HTTP on
// loopback (GET/PUT <path>.json), kept in a data file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RealtimeDatabase
{
    public class DatabaseServer
    {
        readonly int port;
        readonly string dataFile, startContentFile;
        readonly object sync = new object();
        HttpListener listener;
        JToken tree;

        public DatabaseServer(int port, string dataFile, string startContentFile)
        {
            this.port = port;
            this.dataFile = dataFile;
            this.startContentFile = startContentFile;
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + port + "/"; }
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int freePort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return freePort;
        }

        public void Start()
        {
            lock (sync)
                tree = Parse(File.ReadAllText(File.Exists(dataFile) ? dataFile : startContentFile));
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            HttpListener curListener = listener;
            new Thread(() => Serve(curListener)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve(HttpListener curListener)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = curListener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            // Only the URL path is read, so query parameters that Firebase honours, such as auth
            // or print, are ignored here.
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            if (path.EndsWith(".json"))
                path = path.Substring(0, path.Length - 5);
            string[] keys = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string answer;
            try
            {
                lock (sync)
                {
                    if (context.Request.HttpMethod == "PUT")
                    {
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        answer = Put(keys, Parse(body)).ToString(Formatting.None);
                        File.WriteAllText(dataFile, tree.ToString(Formatting.Indented));
                    }
                    else if (context.Request.HttpMethod == "GET")
                    {
                        JToken node = tree;
                        foreach (string key in keys)
                            node = (node as JObject)?[key];
                        answer = node == null ? "null" : node.ToString(Formatting.None);
                    }
                    else
                    {
                        // Only GET and PUT are served here. PATCH, POST and DELETE, which the
                        // Firebase REST interface accepts, get 405.
                        response.StatusCode = 405;
                        answer = "{\"error\":\"method not allowed\"}";
                    }
                }
            }
            catch (Exception e)
            {
                response.StatusCode = 400;
                answer = JsonConvert.ToString(e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        // Replaces the node at keys with value, creating objects on the way.
        JToken Put(string[] keys, JToken value)
        {
            if (keys.Length == 0)
                return tree = value;
            if (!(tree is JObject parent))
                tree = parent = new JObject();
            for (int i = 0; i < keys.Length - 1; i++)
            {
                if (!(parent[keys[i]] is JObject child))
                    parent[keys[i]] = child = new JObject();
                parent = child;
            }
            // A PUT of null stores a JSON null under the key, where Firebase deletes the node. An
            // empty object is also kept here, whereas Firebase stores no empty nodes.
            parent[keys[keys.Length - 1]] = value;
            return value;
        }

        // Strings stay strings (no date parsing), so the stored JSON comes back unchanged.
        static JToken Parse(string json)
        {
            return JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });
        }
    }
}
