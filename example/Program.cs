// The host's part: starts the database replacement, loads the scenes the Unity editor would hold
// (built in code by Scenes) and runs the frame loop as the typed commands ask.
using System;
using System.IO;
using RealtimeDatabase;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = Option(args, "--db", null);
            string version = Option(args, "--version", Scenes.version);
            string data = Option(args, "--data", Path.Combine(Path.GetTempPath(), "cymero-db.json"));
            DatabaseServer server = null;
            if (url == null)
            {
                int port = int.Parse(Option(args, "--port", DatabaseServer.FreePort().ToString()));
                server = new DatabaseServer(port, data, Path.Combine(AppContext.BaseDirectory, "StartDatabase.json"));
                server.Start();
                url = server.Url;
                Console.WriteLine("Database: " + url + " (" + data + ")");
            }

            // The sign-in stand-in keeps its nicknames beside the data file, as the account server would.
            Commands commands = Scenes.StartGame(url, version, Path.ChangeExtension(data, ".nicknames.json"));
            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                string answer = commands.Run(line);
                if (answer.Length > 0)
                    Console.Write(answer);
                if (line.Trim() == "quit")
                    break;
            }
            server?.Stop();
            return 0;
        }

        static string Option(string[] args, string name, string fallback)
        {
            int index = Array.IndexOf(args, name);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : fallback;
        }
    }
}
