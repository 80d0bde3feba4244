// Shared setup: the database replacement on a free loopback port and the game started through
// the example's own code, with the player's typed commands and the database's records at hand.
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using CymeRo;
using CymeRo.DB;
using Example;
using Newtonsoft.Json.Linq;
using RealtimeDatabase;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Game : global::System.IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly DatabaseServer server;
        readonly string data = Path.GetTempFileName();
        readonly StringWriter console = new StringWriter();
        readonly TextWriter stdout = global::System.Console.Out;
        Commands commands;

        public Game(string version = Scenes.version)
        {
            File.Delete(data);
            server = new DatabaseServer(DatabaseServer.FreePort(), data, Path.Combine(global::System.AppContext.BaseDirectory, "StartDatabase.json"));
            server.Start();
            global::System.Console.SetOut(console);
            Restart(version);
        }

        /// <summary>Starts the game anew (scene 0) on the same database.</summary>
        public void Restart(string version = Scenes.version) => commands = Scenes.StartGame(server.Url, version, Path.ChangeExtension(data, ".nicknames.json"));

        /// <summary>Runs typed lines and gives back what they print.</summary>
        public string Run(params string[] lines) => string.Concat(lines.Select(commands.Run));

        public string Show() => commands.Run("show");

        /// <summary>One frame of the example's loop.</summary>
        public void Frame() => Host.RunFrame(Commands.frame);

        /// <summary>Console output so far (log lines, opened addresses, errors).</summary>
        public string Log => console.ToString();

        public GameManager Manager => GameObject.Find("GameManager").GetComponent<GameManager>();
        public User User => Manager.thisUser;
        public SceneManager Scene => Manager.sceneManager;
        public CymeRo.System.Base PlayerBase => Scene.bases[Scene.playerNumber];
        public CymeRo.System.Base EnemyBase => Scene.bases[1 - Scene.playerNumber];

        public void SignIn(string name) => Run("wait 1", "type username " + name, "type password pw", "click signIn", "wait 2");

        /// <summary>
        /// Plays the started battle to its end: the player builds the base (when asked) and buys a
        /// footman each second. Gives the experience counted on the ending frame (base, then the
        /// five unit types), then runs one more frame so the reward panel's texts are set.
        /// </summary>
        public float[] PlayToEnd(bool upgrade = true)
        {
            if (upgrade)
                Run("click upgrade");
            int second = (int)global::System.Math.Round(1f / Commands.frame);
            for (int i = 0; i < 900 * second && !Scene.endGame; i++)
            {
                if (i % second == 0)
                    Run("click buyUnit0");
                else
                    Frame();
            }
            float[] exp = new[] { PlayerBase.totalExperienceBase }.Concat(PlayerBase.totalExperienceUnits).ToArray();
            Frame();
            return exp;
        }

        public JObject Db(string path) => JObject.Parse(http.GetStringAsync(server.Url + path + ".json").Result);

        public void Put(string path, JToken value) => http.PutAsync(server.Url + path + ".json", new StringContent(value.ToString(), Encoding.UTF8, "application/json")).Wait();

        public void Dispose()
        {
            global::System.Console.SetOut(stdout);
            server.Stop();
            File.Delete(data);
            File.Delete(Path.ChangeExtension(data, ".nicknames.json"));
        }
    }
}
