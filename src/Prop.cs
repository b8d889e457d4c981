/*
 * Lets a prop carry a reference to its ObjectPool.
 */
using UnityEngine;

public class Prop : MonoBehaviour
{
    public ObjectPool pool { get; set; }
}
