// Stand-in for the tavern's services: the avatar store (ConstantVars.AVATAR_DB_URL), the character sheet generator
// (sprites.example) and the chat model (api.openai.com); the real services are not available here.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class TavernRoutes
{
    const string AvatarDb = "/spritesheet-holder.game-services.example/";
    const string OpenAi = "/api.openai.com/v1/";

    // Names as written (the game reads "Id" with JsonUtility, which is case-sensitive).
    static readonly JsonSerializerOptions asWritten = new JsonSerializerOptions();

    public class Avatar
    {
        public string Id { get; set; }
        public string Owner { get; set; }
        public string Data { get; set; }
    }

    public static void Map(WebApplication app, string dataFolder)
    {
        string file = Path.Combine(dataFolder, "avatars.json");
        var avatars = File.Exists(file) ? JsonSerializer.Deserialize<List<Avatar>>(File.ReadAllText(file)) : new List<Avatar>();

        app.MapPost(AvatarDb + "avatar", async (HttpRequest req) =>
        {
            var f = await req.ReadFormAsync();
            lock (avatars)
            {
                var a = new Avatar { Id = (avatars.Count + 1).ToString(), Owner = f["owner"], Data = f["data"] };
                avatars.Add(a);
                File.WriteAllText(file, JsonSerializer.Serialize(avatars));
                return Results.Json(new { a.Id }, asWritten);
            }
        });
        app.MapGet(AvatarDb + "avatar", (string id) =>
        {
            lock (avatars)
            {
                var a = avatars.FirstOrDefault(x => x.Id == id);
                return a == null ? Results.NotFound() : Results.Json(new { a.Id, a.Data }, asWritten);
            }
        });
        app.MapGet(AvatarDb + "avatar_ids_of", (string owner) =>
        {
            lock (avatars) return Results.Json(avatars.Where(a => a.Owner == owner).Select(a => new { a.Id }).ToList(), asWritten);
        });

        // A sheet of 3 x 4 frames of 32 x 32 pixels, in one colour derived from the prompt.
        app.MapGet("/sprites.example/", (string s) => Results.Bytes(PlaceholderPng.Make(96, 128, s), "image/png"));

        app.MapPost(OpenAi + "chat/completions", async (HttpRequest req) =>
        {
            JsonArray messages = (await JsonNode.ParseAsync(req.Body))["messages"].AsArray();
            string system = (string)messages.FirstOrDefault(m => (string)m["role"] == "system")?["content"] ?? "";
            string line = (string)messages.LastOrDefault(m => (string)m["role"] == "user")?["content"] ?? "";
            return Results.Json(new { choices = new[] { new { message = new { role = "assistant", content = Reply(system, line) } } } });
        });
        app.MapPost(OpenAi + "completions", async (HttpRequest req) =>
        {
            string prompt = (string)(await JsonNode.ParseAsync(req.Body))["prompt"];
            return Results.Json(new { choices = new[] { new { text = "An answer to \"" + prompt + "\"." } } });
        });
    }

    // A validator prompt (one that names [FOLLOW]) gets the action the words of the exchange ask for; a character
    // prompt ("You are <name>, ...") gets the line echoed in that character's voice.
    static string Reply(string system, string line)
    {
        string words = line.ToLowerInvariant();
        if (system.Contains("[FOLLOW]"))
            return words.Contains("stop") ? "[STOP] TRUE" : words.Contains("follow") ? "[FOLLOW] TRUE" : "NONE";
        string name = Regex.Match(system, @"You are (\w+)").Groups[1].Value;
        return (name == "" ? "" : name + ": ") + "\"" + line + "\", you say? Aye, traveller.";
    }
}
