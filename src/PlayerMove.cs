/*
 * Drives a 2D character each frame: horizontal running, grounded jumps, ladder climbing, door
 * highlighting and the E interaction. Update probes the ground and writes the Rigidbody2D
 * velocity, then calls TryInteract on E, FindNearestDoor and UpdateAnimation in that order. The
 * ladder trigger callbacks set isOnLadder, which switches Update between gravity-free climbing and
 * normal movement. Both door methods share currentDoor.
 */
using UnityEngine;

public class PlayerMove : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 5f;
    public float jumpForce = 5f;
    public float climbSpeed = 3f;
    public float groundCheckRadius = 0.2f;

    [Header("Ground Check")]
    public Transform groundCheck;
    public LayerMask groundLayer;

    [Header("Interaction")]
    public float interactionRange = 2f;
    public LayerMask interactableLayer;

    [Header("Animation")]
    public Animator animator;

    private Rigidbody2D rb;
    private bool isGrounded;
    private bool isOnLadder;
    private float originalGravity;
    private Door currentDoor;

    void Start()
    {
        // Needs a Rigidbody2D on this object. Its starting gravityScale is kept so that leaving a
        // ladder can restore it.
        rb = GetComponent<Rigidbody2D>();
        originalGravity = rb.gravityScale;

        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (groundCheck == null)
        {
            // When no probe point is assigned, one is created half a unit below the pivot.
            GameObject groundCheckObj = new GameObject("GroundCheck");
            groundCheckObj.transform.parent = transform;
            groundCheckObj.transform.localPosition = new Vector3(0, -0.5f, 0);
            groundCheck = groundCheckObj.transform;
        }
    }

    void Update()
    {
        isGrounded = Physics2D.OverlapCircle(groundCheck.position, groundCheckRadius, groundLayer);

        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");

        if (isOnLadder)
        {
            rb.gravityScale = 0;
            if (Mathf.Abs(vertical) > 0.1f)
            {
                // GetAxis returns smoothed values in -1..1, so full input with moveSpeed 5 gives 5
                // units per second sideways.
                rb.velocity = new Vector2(horizontal * moveSpeed, vertical * climbSpeed);
            }
            else
            {
                // With no vertical input the player holds still on the ladder, because gravity is
                // off.
                rb.velocity = new Vector2(horizontal * moveSpeed, 0);
            }
        }
        else
        {
            rb.gravityScale = originalGravity;
            rb.velocity = new Vector2(horizontal * moveSpeed, rb.velocity.y);
        }

        if (Input.GetKeyDown(KeyCode.Space) && isGrounded && !isOnLadder)
        {
            // Zeroing vertical speed first makes every jump the same height, whether the body was
            // rising or falling.
            rb.velocity = new Vector2(rb.velocity.x, 0);
            rb.AddForce(Vector2.up * jumpForce, ForceMode2D.Impulse);
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            TryInteract();
        }

        // Runs after TryInteract, which may have written currentDoor, so the highlight is
        // reconciled in the same frame.
        FindNearestDoor();

        UpdateAnimation();
    }

    void UpdateAnimation()
    {
        if (animator == null) return;

        float speed = Mathf.Abs(rb.velocity.x);
        // The Animator controller must define Speed, IsGrounded and IsOnLadder with exactly these
        // names.
        animator.SetFloat("Speed", speed);
        animator.SetBool("IsGrounded", isGrounded);
        animator.SetBool("IsOnLadder", isOnLadder);

        if (speed > 0.1f)
        {
            Vector3 scale = transform.localScale;
            // Flips by the sign of X velocity while keeping the magnitude, so velocity -3 with
            // scale 2 gives -2. Below a speed of 0.1 the last facing stays.
            scale.x = Mathf.Sign(rb.velocity.x) * Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
    }

    void TryInteract()
    {
        // The first collider with a Door wins, in the order the overlap query returns them. An NPC
        // match only logs, since NPC reads E itself.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, interactionRange, interactableLayer);

        foreach (Collider2D col in colliders)
        {
            Door door = col.GetComponent<Door>();
            if (door != null)
            {
                door.Interact();
                currentDoor = door;
                Debug.Log("Door interacted!");
                return;
            }

            NPC npc = col.GetComponent<NPC>();
            if (npc != null)
            {
                Debug.Log("NPC found!");
                return;
            }
        }
    }

    void FindNearestDoor()
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, interactionRange, interactableLayer);
        Door nearestDoor = null;
        float nearestDistance = float.MaxValue;

        foreach (Collider2D col in colliders)
        {
            Door door = col.GetComponent<Door>();
            if (door != null)
            {
                float distance = Vector2.Distance(transform.position, door.transform.position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearestDoor = door;
                }
            }
        }

        // The highlight changes only when the nearest door differs, turning the old one off before
        // the new one on. Leaving range sets currentDoor to null.
        if (currentDoor != nearestDoor)
        {
            if (currentDoor != null)
            {
                currentDoor.SetHighlight(false);
            }
            currentDoor = nearestDoor;
            if (currentDoor != null)
            {
                currentDoor.SetHighlight(true);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Ladder"))
        {
            isOnLadder = true;
            // Stops any fall on entering the ladder, so climbing starts from rest.
            rb.velocity = new Vector2(rb.velocity.x, 0);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Ladder"))
        {
            isOnLadder = false;
            rb.gravityScale = originalGravity;
        }
    }

    void OnDrawGizmosSelected()
    {
        if (groundCheck != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(groundCheck.position, groundCheckRadius);
        }
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, interactionRange);
    }
}
