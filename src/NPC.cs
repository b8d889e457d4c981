/*
 * Holds one computer character's generated traits and chat history, opens the dialogue window
 * through DialogueManager.getInstance, hands model replies back to it, and walks toward the
 * Player-tagged object while following is true. InitNPC must run first, since InitActor reads
 * these traits and the role title needs a '.'. Following is switched by SetFollow, reached from
 * DialogueManager's actions and its follow and stop methods.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using ChatGPTWrapper;
using UnityEngine.Serialization;

[System.Serializable]
public class NPC : MonoBehaviour
{
    private float moveSpeed = 1f;
    /// <summary>
    /// Within this distance of the player the NPC stands still.
    /// </summary>
    [SerializeField]
    private float maxDistance = 0.4f;
    [SerializeField]
    private Rigidbody2D rb;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private SpriteChanger spriteChanger;
    [SerializeField]
    private TMP_Text usernameText;
    public ChatGPTConversation chatGPTConversation;
    /// <summary>
    /// Message objects that DialogueManager creates for this NPC, kept so they can be shown again
    /// on later visits.
    /// </summary>
    public List<GameObject> chatMessages = new List<GameObject>();
    public string[] knownLocations;
    public Sprite profilePicture;
    public Sprite[] sprites;
    public SpriteRenderer spriteRenderer;
    public string name;
    public string role;
    public string personality;
    public string personality2;
    public string personalView;
    public string proactiveBehaviour;
    public string lastCommand;
    private Transform target = null;
    private bool moving = false;
    public string location = "Tavern";
    public bool following = false;
    public bool hasStartedConversation = false;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    public void SetFollow(bool shouldFollow)
    {
        following = shouldFollow;
        Debug.Log("following: " + following);
    }

    public void StopAllActions()
    {
        SetFollow(false);
    }

    public void InteractWithNPC()
    {
        DialogueManager dialogueManager = DialogueManager.getInstance;
        dialogueManager.panelParent.SetActive(true);

        // The prompt is built only on the first interaction; later ones just switch the window to
        // this NPC.
        if (!hasStartedConversation)
        {
            dialogueManager.InitConversation(this);
            hasStartedConversation = true;
        }
        else
        {
            dialogueManager.SetActiveNPC(this);
        }
    }

    public void OnChatGPTResponse(string response)
    {
        DialogueManager dialogueManager = DialogueManager.getInstance;
        dialogueManager.OnChatGPTResponse(response);
    }

    public void InitNPC(string name, string role, string personality, string personality2, string proactiveBehaviour, string personalView, Texture2D texture)
    {
        this.name = name;
        this.role = role;
        this.personality = personality;
        this.personality2 = personality2;
        this.proactiveBehaviour = proactiveBehaviour;
        this.personalView = personalView;

        spriteChanger.SetAvatarNPC(texture);

        string nameColor = "#f5b031";
        string colorTag = "<color=" + nameColor + ">";
        string endColorTag = "</color>";
        // The same colour tag that DialogueManager puts around the name in replies.
        usernameText.text = colorTag + this.name + endColorTag;

        // Read after SetAvatarNPC so the picture matches the new texture.
        profilePicture = spriteChanger.GetAvatarProfilePicture();
    }

    void Update()
    {
        if (!following) return;

        // Looks up the Player-tagged object every frame; if several exist, the NPC follows
        // whichever one the lookup returns.
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Calculate the direction of movement
        Vector2 movementDirection = player.transform.position - transform.position;
        // After normalizing, the direction has length 1: a player 3 right and 4 up gives a
        // distance of 5 and a direction of (0.6, 0.8).
        movementDirection.Normalize();


        // Calculate the distance to the player
        float distance = Vector2.Distance(player.transform.position, transform.position);

        // If the distance is greater than the max distance, set the moving flag to true
        if (distance > maxDistance)
        {
            moving = true;
        }
        else
        {
            moving = false;
        }


        // Set animation parameters
        animator.SetBool("Moving", moving);
        if (moving)
        {
            // Speed gets the normalized length, so it is 1 while moving.
            animator.SetFloat("Speed", movementDirection.magnitude);

            // When |x| equals |y| neither branch runs, and the direction parameters keep their
            // last values.
            if (Mathf.Abs(movementDirection.y) > Mathf.Abs(movementDirection.x))
            {
                animator.SetFloat("Horizontal", 0);
                animator.SetFloat("Vertical", movementDirection.y);
            }
            else if (Mathf.Abs(movementDirection.x) > Mathf.Abs(movementDirection.y))
            {
                animator.SetFloat("Horizontal", movementDirection.x);
                animator.SetFloat("Vertical", 0);
            }

            // Update the position of the Rigidbody2D
            rb.MovePosition(rb.position + movementDirection * moveSpeed * Time.deltaTime);
        }
    }
}
