using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class AutoLogin : MonoBehaviour
{
    void Awake()
    {
        LoginWithPlayFabRequest request = new()
        {
            Username = "demo_user",
            Password = "YOUR_PASSWORD"
        };

        PlayFabClientAPI.LoginWithPlayFab(request, result =>
        {
            Debug.Log("Logged in");
        },
        error =>
        {
            Debug.Log("Error on login");
        });
    }

}
