/*
 * The game's network manager, kept across scene loads. DestroyClient stops the running client or
 * host and removes the manager, so the next scene can start its own.
 */
using Mirror;

public class GameManager : NetworkManager
{
    public static GameManager Instance;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this);
    }

    public void DestroyClient()
    {
        if (NetworkServer.active)
            StopHost();
        else
            StopClient();
        Destroy(gameObject);
        Instance = null;
    }
}
