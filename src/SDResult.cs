using System.Collections.Generic;

using Newtonsoft.Json;

/// <summary>
/// The JSON reply shape: a status, and an output holding an ip and a list of string lists.
/// </summary>
[System.Serializable]
public class SDOutput
{
    public string ip;
    public List<List<string>> file;
}

[System.Serializable]
public class SDRoot
{
    public string status;
    public SDOutput output;
}
