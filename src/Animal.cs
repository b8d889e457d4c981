/*
 * Moves a sprite toward a target Transform each frame and drives its walk animation, then re-sorts
 * its draw order against the current biome. SetTarget must be called first, because Update does
 * nothing while target is null or destroyed. Update steers the Rigidbody2D and sets the Animator
 * parameters. LateUpdate reads the biome height from PipelineRequester so that objects lower on
 * screen draw in front.
 */
using UnityEngine;

public class Animal : MonoBehaviour
{
    [SerializeField]
    Rigidbody2D rb;
    [SerializeField]
    Animator animator;
    [SerializeField]
    SpriteRenderer rend;

    [SerializeField]
    float moveSpeed = 0.3f, maxDistance = 0.4f;

    Transform target;

    bool moving, sitting, sleeping;

    IBiome CurrentBiome => PipelineRequester.Instance?.CurrentBiome;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    // Update is called once per frame
    void Update()
    {
        if (!target)
            return;

        // The direction is normalized, so the "Speed" value below is 1 whenever it is set. It
        // cannot be 0 there, since a zero vector only happens at distance 0, which never exceeds
        // maxDistance.
        Vector2 dir = target.position - transform.position;
        dir.Normalize();
        var dist = Vector2.Distance(target.position, transform.position);
        moving = (dist > maxDistance);
        if (moving)
        {
            animator.SetFloat("Horizontal", dir.x);
            animator.SetFloat("Vertical", dir.y);
            animator.SetFloat("Speed", dir.sqrMagnitude);
            // With moveSpeed 0.3 and a 0.02 s frame, each step is 0.3 × 0.02 = 0.006 units. The
            // animal stops once it is within maxDistance (0.4) of the target.
            rb.MovePosition(rb.position + dir * moveSpeed * Time.deltaTime);
        }
        animator.SetBool("Moving", moving);


    }

    void LateUpdate()
    {
        // The sorting order comes from the biome's maximum Y and this object's current Y. Nothing
        // is updated until a biome exists.
        if (CurrentBiome != null)
            if (rend)
                rend.sortingOrder = Utils.GetObjectOrderDynamically(
                    CurrentBiome.getMaxY(), transform.position.y);
    }
}
