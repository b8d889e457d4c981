/*
 * Holds a player's health on the server and mirrors it to a health bar on clients through the
 * SyncVar hook; at 0 it calls the controller's death handler and refills health.
 */
using UnityEngine;
using Mirror;

public class PlayerVitals : NetworkBehaviour
{
    [SerializeField] private float maxHealth = 100;
    [SyncVar(hook = "SetHealth")] private float health = 0;

    [SerializeField] private Player player;
    [SerializeField] private PlayerController controller;

    [SerializeField] private HealthBar hbar;

    public bool isAlive => health > 0;

    private void Start()
    {
        if (isServer) health = maxHealth;
    }

    [Server]
    public void TakeDamage(float value)
    {
        health -= value;
        // With 100 health, three 40-point test hits give 60, 20, then 0, which triggers death and
        // a reset to 100.
        health = Mathf.Clamp(health, 0, maxHealth);

        if (health <= 0) DoDie();
    }

    [Server]
    private void DoDie()
    {
        controller.DoDie();
        health = maxHealth;
        RpcDoDie();
    }

    public void TestTakeDmg() // TESTING
    {
        CmdTakeDmg(40);
    }

    [Command]
    private void CmdTakeDmg(float value)
    {
        TakeDamage(value);
    }

    [ClientRpc]
    private void RpcDoDie()
    {

    }

    private void SetHealth(float oldHealth, float newHealth)
    {
        if (isClient) hbar.UpdateHealth(newHealth, maxHealth);
    }
}
