/*
 * Reads launch options from the process command line once, in Awake, into read-only properties on
 * a persistent singleton. A second instance destroys its own GameObject before parsing. Each
 * recognised flag takes the next argument as its value. Flags that are absent leave their
 * defaults: Port 0, MakeEmpty false, and null strings.
 */
using System;
using UnityEngine;

public class ArgumentReader: MonoBehaviour
{
    public ushort Port { get; private set; }
    public bool MakeEmpty { get; private set; }
    public string MapID { get; private set; }
    public string MapPrompt { get; private set; }
    public string MapType { get; private set; }
    public static ArgumentReader Instance;

    private void Awake()
    {
        string[] args = Environment.GetCommandLineArgs();
        if (Instance)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this);
        Instance = this;
        // The loop scans every argument, including args[0], the executable path. If a flag appears
        // twice, the later value wins.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port")
            {
                Port = ushort.Parse(args[i+1]);   
            } else if(args[i] == "--empty")
            {
                MakeEmpty = bool.Parse(args[i+1]);
            }else if(args[i] == "--mapId")
            {
                MapID = args[i + 1];
            }else if(args[i] == "--mapPrompt")
            {
                MapPrompt = args[i + 1];
            }else if(args[i] == "--mapType")
            {
                MapType = args[i + 1];
            }
        }
    }
}
