/*
 * A component with empty Start and Update, so it adds no behaviour.
 */
using UnityEngine;
using TMPro;

public class CommandValidator : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
