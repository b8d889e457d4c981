// Stand-in for the PlayFab SDK (sign-in, user data, title data kept in a local JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.ServerModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabAuthenticationContext
    {
        public string PlayFabId;
    }

    public static class PlayFabSettings
    {
        public static PlayFabAuthenticationContext staticPlayer;
    }

    public class PlayFabError
    {
        public string ErrorMessage;
        public string GenerateErrorReport() => "PlayFab error: " + ErrorMessage;
        public override string ToString() => GenerateErrorReport();
    }

    class PlayFabStore
    {
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
        public Dictionary<string, Dictionary<string, string>> UserData = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Data lives in a local JSON file, read and rewritten on each call, where the real SDK
        /// keeps title and player data on PlayFab's servers and reaches them over HTTP.
        /// </summary>
        static string FilePath => Environment.GetEnvironmentVariable("PLAYFAB_DATA") ?? "playfab-data.json";
        static readonly object gate = new object();

        public static PlayFabStore Read()
        {
            lock (gate)
                return File.Exists(FilePath) ? JsonConvert.DeserializeObject<PlayFabStore>(File.ReadAllText(FilePath)) : new PlayFabStore();
        }

        public static void Update(Action<PlayFabStore> change)
        {
            lock (gate)
            {
                PlayFabStore store = Read();
                change(store);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented));
            }
        }

        // Callbacks run on the frame loop, as the SDK's do.
        public static void Reply<T>(T result, Action<T> resultCallback, PlayFabError error, Action<PlayFabError> errorCallback)
        {
            if (error != null) EngineLoop.Post(() => errorCallback?.Invoke(error));
            else EngineLoop.Post(() => resultCallback?.Invoke(result));
        }

        public static PlayFabError NotLoggedIn() =>
            PlayFabSettings.staticPlayer == null ? new PlayFabError { ErrorMessage = "Must be logged in to call this method" } : null;
    }

    public static class PlayFabClientAPI
    {
        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes((request.Username ?? "").ToLowerInvariant()));
            // The password is ignored and sign-in never fails here: any username gets an ID
            // derived from its lowercased form, while the real SDK checks the credentials with the
            // service and reports an error when they are wrong.
            PlayFabSettings.staticPlayer = new PlayFabAuthenticationContext { PlayFabId = Convert.ToHexString(hash, 0, 8) };
            PlayFabStore.Reply(new LoginResult(), resultCallback, null, errorCallback);
        }

        public static void GetTitleData(ClientModels.GetTitleDataRequest request, Action<ClientModels.GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStore.Reply(new ClientModels.GetTitleDataResult { Data = PlayFabStore.Read().TitleData }, resultCallback, PlayFabStore.NotLoggedIn(), errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabError error = PlayFabStore.NotLoggedIn();
            var data = new Dictionary<string, UserDataRecord>();
            if (error == null && PlayFabStore.Read().UserData.TryGetValue(request.PlayFabId ?? PlayFabSettings.staticPlayer.PlayFabId, out var stored))
                foreach (var pair in stored) data[pair.Key] = new UserDataRecord { Value = pair.Value };
            PlayFabStore.Reply(new GetUserDataResult { Data = data }, resultCallback, error, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabError error = PlayFabStore.NotLoggedIn();
            if (error == null)
                PlayFabStore.Update(store =>
                {
                    string id = PlayFabSettings.staticPlayer.PlayFabId;
                    if (!store.UserData.TryGetValue(id, out var user)) store.UserData[id] = user = new Dictionary<string, string>();
                    foreach (var pair in request.Data) user[pair.Key] = pair.Value;
                });
            PlayFabStore.Reply(new UpdateUserDataResult(), resultCallback, error, errorCallback);
        }
    }

    public static class PlayFabServerAPI
    {
        public static void SetTitleData(SetTitleDataRequest request, Action<SetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStore.Update(store =>
            {
                if (request.Value == null) store.TitleData.Remove(request.Key);
                else store.TitleData[request.Key] = request.Value;
            });
            PlayFabStore.Reply(new SetTitleDataResult(), resultCallback, null, errorCallback);
        }

        public static void GetTitleData(ServerModels.GetTitleDataRequest request, Action<ServerModels.GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabStore.Reply(new ServerModels.GetTitleDataResult { Data = PlayFabStore.Read().TitleData }, resultCallback, null, errorCallback);
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithPlayFabRequest { public string Username; public string Password; }
    public class LoginResult { }
    public class GetTitleDataRequest { }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }
    public class GetUserDataRequest { public string PlayFabId; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }
}

namespace PlayFab.ServerModels
{
    public class SetTitleDataRequest { public string Key; public string Value; }
    public class SetTitleDataResult { }
    public class GetTitleDataRequest { }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }
}
