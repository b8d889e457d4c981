/*
 * Serializable enum of the four object kinds: tile, prop, mob and NPC.
 */
using UnityEngine;
using System;

[Serializable]
public enum ObjectType
{
    Tile, Prop, Mob, Npc
}
