/*
 * Scene data component that holds a damage point transform and a damage amount, 20 by default.
 */
using Mirror;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public Transform damageLocation;
    public float damage = 20f;
}
