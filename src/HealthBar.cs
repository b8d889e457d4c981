/*
 * Shows the share of health left by scaling the fill transform along x, from 0 (none) to 1
 * (full).
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    [SerializeField] private Transform fill;

    public void UpdateHealth(float current, float max)
    {
        fill.localScale = new Vector3(Mathf.Clamp01(current / max), 1, 1);
    }
}
