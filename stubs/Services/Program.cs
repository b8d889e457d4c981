// Stand-in for the game's remote services (sprite store, semantic DB); the real services are not available here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class SpriteRecord
{
    public string id { get; set; }
    public string data { get; set; }
    public string mapId { get; set; }
    public int isInCollection { get; set; }
    public int width { get; set; }
    public int height { get; set; }
    public string name { get; set; }
    public string isProp { get; set; }
}

// Sprites plus names set for ids that are not stored sprites (prebuilt "pool,obj" ids); saved to sprites.json.
public class SpriteStore
{
    public List<SpriteRecord> sprites { get; set; } = new List<SpriteRecord>();
    public Dictionary<string, string> names { get; set; } = new Dictionary<string, string>();

    string file;

    public static SpriteStore Load(string folder)
    {
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "sprites.json");
        var store = File.Exists(file) ? JsonSerializer.Deserialize<SpriteStore>(File.ReadAllText(file)) : new SpriteStore();
        store.file = file;
        return store;
    }

    public void Save() => File.WriteAllText(file, JsonSerializer.Serialize(this));

    public SpriteRecord Find(string id) => sprites.FirstOrDefault(s => s.id == id);

    public string NextId() => (sprites.Select(s => int.TryParse(s.id, out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1).ToString();
}

public static class ServicesProgram
{
    // Host and path prefix of ConstantVars.AI_DB_URL, as rerouted by UnityWebRequest: $STUB_SERVICES/<host>/<path>.
    const string AiDb = "/spritesheet-database.game-services.example/";

    public static WebApplication Start(string[] urls, string dataFolder)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        foreach (string url in urls) app.Urls.Add(url);
        var store = SpriteStore.Load(dataFolder);

        app.MapPost(AiDb + "sprite", async (HttpRequest req) =>
        {
            var f = await req.ReadFormAsync();
            lock (store)
            {
                var s = new SpriteRecord
                {
                    id = store.NextId(), data = f["data"], mapId = f["mapId"], isInCollection = int.Parse(f["isInCollection"]),
                    width = int.Parse(f["width"]), height = int.Parse(f["height"]), name = f["name"], isProp = f["isProp"]
                };
                store.sprites.Add(s);
                store.Save();
                return Results.Json(new { s.id });
            }
        });
        app.MapGet(AiDb + "sprite", (string id) =>
        {
            lock (store) { var s = store.Find(id); return s == null ? Results.NotFound() : Results.Json(s); }
        });
        app.MapGet(AiDb + "sprite_ids", () =>
        {
            lock (store) return Results.Json(store.sprites.Select(s => new { s.id }).ToList());
        });
        app.MapGet(AiDb + "sprite_name", (string id) =>
        {
            lock (store)
            {
                string name = store.Find(id)?.name ?? store.names.GetValueOrDefault(id);
                return name == null ? Results.NotFound() : Results.Json(new { name });
            }
        });
        app.MapPost(AiDb + "sprite_name", async (HttpRequest req) =>
        {
            var f = await req.ReadFormAsync();
            string id = f["id"];
            lock (store)
            {
                var s = store.Find(id);
                if (s != null) s.name = f["name"]; else store.names[id] = f["name"];
                store.Save();
                return Results.Json(new { id });
            }
        });
        app.MapDelete(AiDb + "sprite", (string id) =>
        {
            lock (store)
            {
                bool found = store.sprites.RemoveAll(s => s.id == id) > 0 | store.names.Remove(id);
                if (found) store.Save();
                return found ? Results.Ok() : Results.NotFound();
            }
        });

        // Semantic DB (ConstantVars.SEMANTIC_DB_URL, at the root): newest stored sprite whose name, without digits and '-'
        // as SemanticDB builds `type`, equals the type; a miss is an empty image_data.
        app.MapGet("/query_data", (string query, string type) =>
        {
            lock (store)
            {
                var s = store.sprites.LastOrDefault(x => x.name != null && string.Equals(Clean(x.name), Clean(type), StringComparison.OrdinalIgnoreCase));
                return Results.Json(s == null ? new { name = "", prompt = "", image_data = "" } : new { s.name, prompt = query, image_data = s.data });
            }
        });

        MapRoutes(app, dataFolder);
        app.Start();
        return app;
    }

    // The routes of the other services, one file each.
    static void MapRoutes(WebApplication app, string dataFolder)
    {
        AiRoutes.Map(app, dataFolder);
        TavernRoutes.Map(app, dataFolder);
        WorldBuildingRoutes.Map(app, dataFolder);
    }

    static string Clean(string s) => Regex.Replace(s ?? "", @"[\d-]", string.Empty);

    public static void Main(string[] args)
    {
        string folder = Environment.GetEnvironmentVariable("SERVICES_DATA") ?? "services-data";
        // The URLs to listen on may be given as arguments.
        Start(args.Length > 0 ? args : new[] { "http://127.0.0.1:5080", "http://127.0.0.1:65532" }, folder).WaitForShutdown();
    }
}
