/*
 * Signs in to PlayFab as soon as the object wakes. The static Username is filled only when the
 * asynchronous login succeeds. A failure only writes a log line and leaves it null.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class AutoLogin : MonoBehaviour
{
    public static string Username;

    void Awake()
    {
        LoginWithPlayFabRequest request = new()
        {
            Username = "demo_user",
            Password = "YOUR_PASSWORD"
        };

        PlayFabClientAPI.LoginWithPlayFab(request, result =>
        {
            Username = request.Username;
            Debug.Log("Logged in");
        },
        error =>
        {
            Debug.Log("Error on login");
        });
    }

}
