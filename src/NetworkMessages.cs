/*
 * Mirror network message structs for chat, character creation, a player's talking state and raw
 * map bytes.
 */
using Mirror;
using UnityEngine;

public struct ChatMessage : NetworkMessage
{
    public string userName;
    public string message;
}

public struct CreateCharacterMessage : NetworkMessage
{
    public string playfabId;
    public string username;
    public int[] inventory;
}

public struct TalkMessage : NetworkMessage
{
    public Player player;
    public bool IsTalking;
}

public struct MapMessage : NetworkMessage
{
    public byte[] mapArr;
}
