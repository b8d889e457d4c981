/*
 * Defines the JSON reply shapes for the description, recolour and background-removal services.
 * Each root holds a status string and an output object: a description text, or a remapped string.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab;
using System.ComponentModel.Design;



#region JsonClasses
[Serializable]
public class DescOutput
{
    public string description;
}
[Serializable]
public class DescRoot
{
    public string status;
    public DescOutput output;
}

[Serializable]
public class ColourOutput
{
    public string remapped;
}
[Serializable]
public class ColourRoot
{
    public string status;
    public ColourOutput output;
}

[Serializable]
public class BGRemOutput
{
    public string remapped;
}
[Serializable]
public class BGRemRoot
{
    public string status;
    public BGRemOutput output;
}

#endregion
