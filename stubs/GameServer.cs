// Stand-in for the game's server: an HTTP server on 127.0.0.1 that serves the players and levels of a levels file
// and keeps what is posted to it while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class GameServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly JsonArray players;
    public readonly JsonArray levels;
    public readonly List<JsonNode> skips = new List<JsonNode>();
    public readonly List<JsonNode> history = new List<JsonNode>();
    public readonly List<string> requests = new List<string>();

    public string address { get; private set; }

    public GameServer(string levelsFile)
    {
        JsonNode data = JsonNode.Parse(File.ReadAllText(levelsFile));
        players = data["players"].AsArray();
        levels = data["levels"].AsArray();

        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();

        listener.Prefixes.Add(address);
        listener.Start();
        Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return; // closed
            }
            lock (this)
            {
                Answer(context);
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body = new StreamReader(request.InputStream).ReadToEnd();
        string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
        JsonNode answer = null;
        requests.Add(request.HttpMethod + " " + request.Url.PathAndQuery);

        switch (request.HttpMethod + " " + path[0])
        {
            case "GET levels": // at most 10, best rated first, none that this player skipped or rated
                string player = request.QueryString["player_id"];
                List<string> done = skips.Concat(history).Where(r => (string)r["player_id"] == player).Select(r => (string)r["level_id"]).ToList();
                answer = new JsonArray(levels.Where(l => !done.Contains(l["id"].ToString())).OrderByDescending(l => (float)l["rating"])
                                             .Take(10).Select(l => l.DeepClone()).ToArray());
                break;
            case "GET players":
                answer = players.FirstOrDefault(p => p["id"].ToString() == path[path.Length - 1]);
                break;
            case "POST players":
                answer = new JsonObject { ["id"] = players.Max(p => (int)p["id"]) + 1 };
                players.Add(answer.DeepClone());
                break;
            case "POST skips":
                skips.Add(JsonNode.Parse(body));
                answer = new JsonObject();
                break;
            case "POST history":
                history.Add(JsonNode.Parse(body));
                answer = new JsonObject();
                break;
        }

        byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "not found" : answer.ToJsonString());
        context.Response.StatusCode = answer == null ? 404 : 200;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    public void Dispose()
    {
        listener.Close();
    }
}
