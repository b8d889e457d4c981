/*
 * Keeps one instance across scene loads and destroys later copies. It exposes test settings set in
 * the Inspector: whether to launch in test mode, whether the editor hosts, a test port and a
 * random game port.
 */
using UnityEngine;
using Mirror;

/// <summary>
/// A component to assist with testing the game with non unity clients
/// </summary>
public class TestAssistant : MonoBehaviour
{
    public static TestAssistant Instance;

    void Awake()
    {
        if (Instance)
            Destroy(gameObject);
        else
        {
            DontDestroyOnLoad(this);
            Instance = this;
        }
    }

    public bool isTest
    {
        get
        {
            return _launchOnTest;
        }
    }

    public bool editorIsHost
    {
        get
        {
            return _editorIsHost;
        }
    }

    [SerializeField] bool _launchOnTest = false;
    [SerializeField] bool _editorIsHost = true;
    [SerializeField] ushort _testPort = 8080;
    [SerializeField] ushort _gamePortMin = 8081;
    [SerializeField] ushort _gamePortMax = 8090;


    public ushort port
    {
        get
        {
            return _testPort;
        }
    }

    public ushort gamePort
    {
        get
        {
            // Random.Range on ints excludes the maximum, so the +1 makes _gamePortMax reachable.
            // With the defaults, each read returns a new value from 8081 to 8090.
            return (ushort)Random.Range(_gamePortMin, _gamePortMax + 1);
        }
    }

    public ClientType getClientType
    {
        get
        {
            // A Null graphics device, as in a headless build, reports a server; anything else is
            // standalone.
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
                return ClientType.Server;
            return ClientType.Standalone;
        }
    }
}
