/*
 * Answers text through the OpenAI completions API with the key and model given to the
 * constructor: Ask posts the text as the prompt and passes the first completion's text to
 * onResponse; on failure it only logs. isRunning is true while a request is out.
 */
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class GPT3Talker : ITalker
{
    private const string URL = "https://api.openai.com/v1/completions";
    private const int MaxTokens = 256;

    private string apiKey;
    private string model;
    private bool running = false;

    public GPT3Talker(string apiKey, string model)
    {
        this.apiKey = apiKey;
        this.model = model;
    }

    // The request is polled with Task.Delay, whose continuations come back on the main thread.
    public async void Ask(string text, UnityAction<string> onResponse)
    {
        running = true;

        JObject body = new JObject
        {
            ["model"] = model,
            ["prompt"] = text,
            ["max_tokens"] = MaxTokens
        };

        UnityWebRequest request = new UnityWebRequest(URL, "POST");
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body.ToString()));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("Authorization", "Bearer " + apiKey);

        UnityWebRequestAsyncOperation operation = request.SendWebRequest();
        while (!operation.isDone)
        {
            await Task.Delay(20);
        }

        running = false;

        if (request.result == UnityWebRequest.Result.Success)
        {
            JObject response = JObject.Parse(request.downloadHandler.text);
            onResponse((string)response["choices"][0]["text"]);
        }
        else
        {
            Debug.Log("Error: " + request.error);
        }

        request.Dispose();
    }

    public bool isRunning()
    {
        return running;
    }
}
