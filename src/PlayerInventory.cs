/*
 * Keeps a five-slot networked inventory for a player and shows the item in the selected slot as a
 * held object. The owning client reads scroll, key and mouse input and sends commands. The server
 * changes the slot SyncVars and currentSlot, and the hook and RPCs make each client destroy and
 * respawn the held prefab under spawnLocaiton. A weapon swing runs as a coroutine on the server
 * and, through an RPC, on the other clients, each guarded by its own attacking flag.
 */
using UnityEngine;
using Mirror;
using UnityEngine.UI;
using System.Collections;

public class PlayerInventory : NetworkBehaviour
{
    [System.Serializable]
    public class InventoryItem
    {
        public int itemId;
        public GameObject prefab;
    }

    [SerializeField] private int slotSize = 5;
    [SerializeField] private InventoryItem[] items;

    [SerializeField] private Transform spawnLocaiton;

    /// <summary>
    /// Mirror runs SetCurrentSlot on clients when the server changes this value, so scrolling
    /// respawns the held object there.
    /// </summary>
    [SyncVar(hook = "SetCurrentSlot")]
    private int currentSlot = 0;

    [SyncVar]
    private int slot1;

    [SyncVar]
    private int slot2;

    [SyncVar]
    private int slot3;

    [SyncVar]
    private int slot4;

    [SyncVar]
    private int slot5;

    private GameObject[] objects;
    private GameObject currentObject = null;
    private bool attacking = false;

    private void Start()
    {
        if (isClient) objects = new GameObject[slotSize];

        if (isServer)
        {
            // -1 marks an empty slot, for which SetCurrentSlot spawns nothing.
            slot5 = slot4 = slot3 = slot2 = slot1 = -1;
        }
    }

    private void Update()
    {
        if (isClient)
        {
            // Input is read only on the owning client and is sent to the server as commands.
            if (!isLocalPlayer) return;

            float scroll = Input.GetAxis("Mouse ScrollWheel");
            // Blocked mid-swing so the held object is not swapped while spawnLocaiton is rotating.
            if (scroll != 0 && !attacking) CmdUpdateSlot(scroll > 0);

            // item control keys
            if (Input.GetKeyDown(KeyCode.J)) CmdSetItemInSlot(0, 1);

            // action keys
            if (Input.GetMouseButtonDown(0) && currentSlotIsWeapon && !attacking) CmdAnimateWeapon();
        }
    }

    private bool currentSlotIsWeapon => currentObject && currentObject.GetComponent<Weapon>();

    [Command]
    private void CmdSetItemInSlot(int slot, int itemId)
    {
        SetItemInSlot(slot, itemId);
    }

    private GameObject getItemPrefab(int itemId)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].itemId == itemId) return items[i].prefab;
        }

        return null;
    }

    [Command]
    private void CmdUpdateSlot(bool up)
    {
        if (up) currentSlot++;
        else currentSlot--;

        // Wraps around slots 0 to 4: scrolling down from 0 gives -1, which becomes 4.
        if (currentSlot < 0) currentSlot = 4;
        else if (currentSlot > 4) currentSlot = 0;
    }

    [Server]
    private void SetItemInSlot(int slot, int itemId)
    {
        // Skipping an unchanged item avoids respawning the same held object.
        if (GetItemFromSlot(slot) == itemId) return;

        if (slot == 0) slot1 = itemId;
        else if (slot == 1) slot2 = itemId;
        else if (slot == 2) slot3 = itemId;
        else if (slot == 3) slot4 = itemId;
        else slot5 = itemId;

        // The hook fires only when currentSlot itself changes, so a new item in the selected slot
        // is refreshed explicitly, on the server here and on clients by RPC.
        if (currentSlot == slot)
        {
            SetCurrentSlot(-1, slot);
            RpcUpdateItemInCurrentSlot(currentSlot);
        }
    }

    private int GetItemFromSlot(int slot)
    {
        if (slot == 0) return slot1;
        else if (slot == 1) return slot2;
        else if (slot == 2) return slot3;
        else if (slot == 3) return slot4;
        else return slot5;
    }

    [ClientRpc]
    private void RpcUpdateItemInCurrentSlot(int slot)
    {
        SetCurrentSlot(-1, slot);
    }

    private void SetCurrentSlot(int oldSlot, int newSlot)
    {
        // The old object goes first, so an empty slot or unknown id leaves nothing held.
        if (currentObject) Destroy(currentObject);
        int itemId = GetItemFromSlot(newSlot);

        if (itemId == -1) return;

        GameObject prefab = getItemPrefab(itemId);

        if (!prefab)
        {
            Debug.LogError("Item id not found! " + newSlot);
            return;
        }

        currentObject = Instantiate(prefab, spawnLocaiton);
        currentObject.transform.localPosition = Vector3.zero;
        currentObject.transform.localRotation = Quaternion.identity;
    }

    [Command]
    private void CmdAnimateWeapon()
    {
        // The RPC drives the clients and the coroutine drives the server.
        RpcAnimateWeapon();
        StartCoroutine(animateWeapon());
    }

    [ClientRpc]
    private void RpcAnimateWeapon()
    {
        // On a host the server has already started the coroutine, so it is not run twice.
        if (!isServer) StartCoroutine(animateWeapon());
    }

    private IEnumerator animateWeapon()
    {
        if (attacking) yield break;
        attacking = true;

        // Steps 0.5 degrees per frame, so from 0 the swing takes 70 frames to reach 35.
        while (spawnLocaiton.transform.localEulerAngles.z < 35)
        {
            spawnLocaiton.localEulerAngles = new Vector3(spawnLocaiton.localEulerAngles.x, spawnLocaiton.localEulerAngles.y, spawnLocaiton.localEulerAngles.z + 0.5f);
            yield return null;
        }

        if (isServer && currentObject)
        {
            Weapon w = currentObject.GetComponent<Weapon>();

            if (w)
            {
                Transform tw = w.damageLocation;
                float dmg = w.damage;
            }
        }

        // Unity reports localEulerAngles in 0 to 360, so stepping below 0 reads near 360 and the
        // bound of 36 ends the loop; the next line then snaps the angle to 0.
        while (spawnLocaiton.transform.localEulerAngles.z > 0 && spawnLocaiton.transform.localEulerAngles.z < 36)
        {
            spawnLocaiton.localEulerAngles = new Vector3(spawnLocaiton.localEulerAngles.x, spawnLocaiton.localEulerAngles.y, spawnLocaiton.localEulerAngles.z - 0.5f);
            yield return null;
        }

        spawnLocaiton.localEulerAngles = new Vector3(spawnLocaiton.localEulerAngles.x, spawnLocaiton.localEulerAngles.y, 0);
        attacking = false;
    }
}
