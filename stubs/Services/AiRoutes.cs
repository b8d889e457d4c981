// Stand-in for the game's AI services (image model, recolour, background removal, description) and its collider
// database; the real services are not available here. Answers are made from the requests; colliders persist in
// colliders.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class AiRoutes
{
    public class ColliderRecord
    {
        public string id { get; set; }
        public float offsetX { get; set; }
        public float offsetY { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public static void Map(WebApplication app, string dataFolder)
    {
        // Image model (ConstantVars.MODEL_URL; COLOUR_SHIFT_URL's model takes the same body): a PNG of the asked size
        // in a colour made from the body. Recolour (COLOUR_SHIFT_URL with an "adjective"): the input's colour as the
        // background with a centre in the colour of the object and adjective.
        app.MapPost("/ai_prod.game-services.example/predictions", (JsonElement body) => Image(body.GetProperty("input")));
        app.MapPost("/recolor.game-services.example/predictions", (JsonElement body) =>
        {
            JsonElement input = body.GetProperty("input");
            if (!input.TryGetProperty("adjective", out JsonElement adjective)) return Image(input);
            byte[] back = Colour(input.GetProperty("image").GetString()), front = Colour(input.GetProperty("object").GetString() + " " + adjective);
            byte[] png = PlaceholderPng.Encode(32, 32, (x, y) => x >= 8 && x < 24 && y >= 8 && y < 24 ? front : back);
            return Results.Json(new { status = "succeeded", output = new { remapped = "data:image/png;base64," + Convert.ToBase64String(png) } });
        });
        // Background removal: the image it gets, with the pixels of its corner pixel's colour made transparent.
        app.MapPost("/remove.game-services.example/predictions", (JsonElement body) =>
        {
            byte[] png = Convert.FromBase64String(body.GetProperty("input").GetProperty("image").GetString().Substring(22));
            (int width, int height, byte[] rgba) = Decode(png);
            byte[] Pixel(int x, int y) => rgba.AsSpan((y * width + x) * 4, 4).ToArray();
            byte[] corner = Pixel(0, 0);
            byte[] result = PlaceholderPng.Encode(width, height, (x, y) => Pixel(x, y).SequenceEqual(corner) ? new byte[4] : Pixel(x, y));
            return Results.Json(new { status = "succeeded", output = new { remapped = "data:image/png;base64," + Convert.ToBase64String(result) } });
        });
        app.MapPost("/description-model.game-services.example/predictions", (JsonElement body) =>
        {
            JsonElement input = body.GetProperty("input");
            string description = (input.GetProperty("adjective").GetString() + " " + input.GetProperty("filename").GetString().Replace('_', ' ')).Trim();
            return Results.Json(new { status = "succeeded", output = new { description = "pixel art " + description } });
        });

        // Collider store (ConstantVars.COLLIDER_DB_URL); a missing collider is an empty answer.
        const string Db = "/colliders.game-services.example/";
        string file = Path.Combine(dataFolder, "colliders.json");
        var colliders = File.Exists(file) ? JsonSerializer.Deserialize<List<ColliderRecord>>(File.ReadAllText(file)) : new List<ColliderRecord>();
        void Save() => File.WriteAllText(file, JsonSerializer.Serialize(colliders));
        app.MapGet(Db + "collider_ids", () => { lock (colliders) return Results.Json(colliders.Select(c => new { c.id }).ToList()); });
        app.MapGet(Db + "collider", (string id) =>
        {
            lock (colliders) { var c = colliders.FirstOrDefault(c => c.id == id); return c == null ? Results.Text("") : Results.Json(c); }
        });
        app.MapPost(Db + "collider", async (HttpRequest req) =>
        {
            var f = await req.ReadFormAsync();
            var c = new ColliderRecord { id = f["id"], offsetX = float.Parse(f["offsetX"]), offsetY = float.Parse(f["offsetY"]), width = float.Parse(f["width"]), height = float.Parse(f["height"]) };
            lock (colliders)
            {
                colliders.RemoveAll(x => x.id == c.id);
                colliders.Add(c);
                Save();
            }
            return Results.Json(c);
        });
        app.MapDelete(Db + "collider", (string id) =>
        {
            lock (colliders)
            {
                bool found = colliders.RemoveAll(c => c.id == id) > 0;
                if (found) Save();
                return found ? Results.Ok() : Results.NotFound();
            }
        });
    }

    // The model's answer: a PNG of the asked width and height, coloured from the whole request.
    static IResult Image(JsonElement input)
    {
        string url = PlaceholderPng.DataUrl(input.GetProperty("width").GetInt32(), input.GetProperty("height").GetInt32(), input.GetRawText());
        return Results.Json(new { status = "succeeded", output = new { ip = "127.0.0.1", file = new[] { new[] { url } } } });
    }

    static byte[] Colour(string text)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(text ?? ""));
        return new[] { hash[0], hash[1], hash[2], (byte)255 };
    }

    // Pixels of an 8-bit RGBA PNG without filters, as PlaceholderPng writes them.
    static (int, int, byte[]) Decode(byte[] png)
    {
        int Int(int at) => (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
        int width = Int(16), height = Int(20);
        var idat = new MemoryStream();
        for (int at = 8; at < png.Length; at += Int(at) + 12)
            if (Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT") idat.Write(png, at + 8, Int(at));
        idat.Position = 0;
        var raw = new MemoryStream();
        using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
        byte[] rows = raw.ToArray(), rgba = new byte[width * height * 4];
        for (int y = 0; y < height; y++) Array.Copy(rows, y * (width * 4 + 1) + 1, rgba, y * width * 4, width * 4);
        return (width, height, rgba);
    }
}
