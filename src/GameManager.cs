/*
 * The game's network manager, kept across scene loads. At start it runs a server only when
 * headless, on --port or the test assistant's game port, else a host (or a client when the editor
 * is not the host). The server loads --mapId or generates the forest from --mapPrompt and
 * --mapType, spawns a player for each CreateCharacterMessage, and relays chat and talk messages; a
 * client that joins a running server gets the map as a MapMessage. DestroyClient stops the running
 * client or host and removes the manager, so the next scene can start its own.
 */
using Mirror;
using PlayFab;
using UnityEngine;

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

    private void Start()
    {
        if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
        {
            ushort port = ArgumentReader.Instance && ArgumentReader.Instance.Port != 0 ? ArgumentReader.Instance.Port : TestAssistant.Instance.gamePort;
            Debug.Log("Starting server on port " + port);
            StartServer();
        }
        else if (!TestAssistant.Instance || TestAssistant.Instance.editorIsHost)
            StartHost();
        else
            StartClient();
    }

    public override void OnStartServer()
    {
        NetworkServer.RegisterHandler<CreateCharacterMessage>(OnCreateCharacter);
        NetworkServer.RegisterHandler<ChatMessage>((conn, msg) =>
        {
            msg.userName = conn.identity.GetComponent<Player>().GetAvatarName();
            NetworkServer.SendToAll(msg);
        });
        NetworkServer.RegisterHandler<TalkMessage>((conn, msg) =>
        {
            msg.player = conn.identity.GetComponent<Player>();
            NetworkServer.SendToAll(msg);
        });

        if (!WorldBuilder.Instance)
            return;

        if (ArgumentReader.Instance && !string.IsNullOrEmpty(ArgumentReader.Instance.MapID))
        {
            string mapId = ArgumentReader.Instance.MapID;
            WorldBuilder.Instance.GenerateForest();
            SceneSLSystem.Instance.LoadBiome(mapId, () => { Debug.Log("Failed to load map " + mapId); });
        }
        else
        {
            string mapPrompt = ArgumentReader.Instance ? ArgumentReader.Instance.MapPrompt : "";
            string mapType = ArgumentReader.Instance ? ArgumentReader.Instance.MapType : null;
            WorldBuilder.Instance.GenerateForest(mapPrompt ?? "", mapType ?? "1");
        }
    }

    public override void OnStartClient()
    {
        NetworkClient.RegisterHandler<MapMessage>(msg => { WorldBuilder.Instance.LoadBiomeData(Utils.Unzip(msg.mapArr)); });
        NetworkClient.RegisterHandler<ChatMessage>(msg => { ChatManager.Instance.SetChatMessage(msg); });
        NetworkClient.RegisterHandler<TalkMessage>(msg => { VoiceManager.Instance.SetTalkMessage(msg); });
    }

    public override void OnClientConnect()
    {
        string playfabId = PlayFabSettings.staticPlayer?.PlayFabId;
        NetworkClient.Send(new CreateCharacterMessage { playfabId = playfabId, username = AutoLogin.Username });
    }

    private void OnCreateCharacter(NetworkConnectionToClient conn, CreateCharacterMessage msg)
    {
        Vector3 position = WorldBuilder.Instance && WorldBuilder.Instance.CurrentBiome != null ? WorldBuilder.Instance.CurrentBiome.getRandomPosition() : Vector3.zero;
        GameObject player = Instantiate(playerPrefab, position, Quaternion.identity);
        NetworkServer.AddPlayerForConnection(conn, player);
        player.GetComponent<Player>().Init(msg.playfabId, msg.username);

        if (conn != NetworkServer.localConnection && WorldBuilder.Instance && WorldBuilder.Instance.CurrentBiome != null)
            conn.Send(new MapMessage { mapArr = Utils.Zip(WorldBuilder.Instance.CurrentBiome.GetMapJSON()) });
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
