// Stand-in for the text-to-image model at ConstantVars.TEMP_AI_URL (http://203.0.113.20/predictions), which the world-building
// editor's AI panel calls: answers an SDRoot whose file is a placeholder PNG of the requested size, coloured from the prompt.
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class WorldBuildingRoutes
{
    public static void Map(WebApplication app, string dataFolder)
    {
        app.MapPost("/203.0.113.20/predictions", async (HttpRequest req) =>
        {
            JsonElement input = (await JsonDocument.ParseAsync(req.Body)).RootElement.GetProperty("input");
            string file = PlaceholderPng.DataUrl(input.GetProperty("width").GetInt32(), input.GetProperty("height").GetInt32(), input.GetProperty("prompts").GetString());
            return Results.Json(new { status = "succeeded", output = new { ip = req.HttpContext.Connection.LocalIpAddress?.ToString(), file = new[] { new[] { file } } } });
        });
    }
}
