/*
 * Reads keyboard input for the local player, moves the Rigidbody2D, picks walking animation
 * frames, and sorts the sprite by its height in the current biome. Remote copies lose their
 * physics, scripts and camera, so only the owner's instance is driven.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerController : NetworkBehaviour
{
    [SerializeField] private Rigidbody2D rb;

    [SerializeField] private Camera playerCamera;

    [SerializeField] private PlayerVitals vitals;

    [SerializeField] private SpriteRenderer rend;

    [SerializeField] private SpriteChanger spriteChanger;

    public bool isEnabled = true;

    [SerializeField] private List<MonoBehaviour> localScripts = new List<MonoBehaviour>();

    [Header("Movement Settings")]
    [SerializeField] float moveSpeed = 4f;
    [SerializeField] float sprintSpeed = 10f;
    [SerializeField] float moveAnimationSpeed = 1f;
    [SerializeField] float sprintAnimationSpeed = 2.5f;

    /// <summary>
    /// Is null when there is no PipelineRequester instance, so LateUpdate skips sorting.
    /// </summary>
    private IBiome CurrentBiome => PipelineRequester.Instance?.CurrentBiome;

    private void Start()
    {
        // A host (isServer) keeps physics on remote players; only pure clients strip it.
        if (!isLocalPlayer && isClient && !isServer)
        {
            Destroy(rb);

            for (int i = 0; i < localScripts.Count; i++)
            {
                Destroy(localScripts[i]);
            }
        }

        if (!isLocalPlayer)
        {
            Destroy(playerCamera.gameObject);
        }
    }

    void Update()
    {
        if (isClient)
        {
            // Returns early for remote players, dead players, and when SetActiveControl has
            // disabled control.
            if (!isLocalPlayer || !vitals.isAlive || !isEnabled)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.K))
            {
                vitals.TestTakeDmg();
            }

            Vector2 movement = Vector2.zero;
            float horizontalInput = Input.GetAxisRaw("Horizontal");
            float verticalInput = Input.GetAxisRaw("Vertical");

            // Sprint animation
            bool isSprinting = Input.GetKey(KeyCode.LeftShift);
            float speed = isSprinting ? sprintSpeed : moveSpeed;
            float animationSpeed = isSprinting ? sprintAnimationSpeed : moveAnimationSpeed;

            movement.x = horizontalInput;
            movement.y = verticalInput;

            if (movement != Vector2.zero)
            {
                // The larger axis chooses the row; a tie such as (1,1) goes to the horizontal
                // branch and plays right frames 6–9.
                if (Mathf.Abs(movement.y) > Mathf.Abs(movement.x))
                {
                    if (movement.y > 0)
                    {
                        spriteChanger.PlayAnimation(9, 12, true, animationSpeed);
                    }
                    else
                    {
                        spriteChanger.PlayAnimation(0, 3, true, animationSpeed);
                    }
                }
                else
                {
                    if (movement.x > 0)
                    {
                        spriteChanger.PlayAnimation(6, 9, true, animationSpeed);
                    }
                    else
                    {
                        spriteChanger.PlayAnimation(3, 6, true, animationSpeed);
                    }
                }
            }
            else
            {
                // With no input, it stops on frame 0.
                spriteChanger.PlayAnimation(0, 0, false, animationSpeed);
            }

            // Input is not normalized, so a diagonal is √2 faster: at speed 4 it moves about 5.66
            // units per second.
            rb.MovePosition(rb.position + movement * speed * Time.deltaTime);
        }
    }

    private void LateUpdate()
    {
        if (isClient)
        {
            if (CurrentBiome != null)
            {
                if (rend)
                    rend.sortingOrder = Utils.GetObjectOrderDynamically(CurrentBiome.getMaxY(), transform.position.y);
            }
        }
    }

    [Server]
    public void DoDie()
    {
    }
}
