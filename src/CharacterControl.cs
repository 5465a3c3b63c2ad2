/*
 * Drives a 2D player character from keyboard input each frame. Update reads keys and the
 * horizontal axis first, then refreshes the ground, wall and item probes, holds vertical speed at
 * zero during an air dash, and clamps velocity last. Jump, double jump, wall jump and air dash are
 * gated by flags that CheckGrounded resets on landing. Several actions finish later through Invoke
 * by method name. The pickup, carry and attack flows span several calls: PickUp starts one, and
 * the public SetObjectPosition, DetectNormalAttack and EndNormalAttack, which are called from
 * outside this class, move it on.
 */
using UnityEngine;

public class CharacterControl : MonoBehaviour
{
    public float moveSpeed;
    public float jumpForce;
    public float wallJumpForce;
    public float airDashForce;
    public float maxVel;
    public float maxJumpVel;
    public float playerSpeed;
    public float throwForceX;
    public float throwForceY;
    /// <summary>
    /// Width of the attack box cast by DetectNormalAttack; its height is fixed at 0.4.
    /// </summary>
    public float normalAttackLength = 0.80f;

    public Transform feetPos;
    public Transform rightSidePos;
    public Transform leftSidePos;
    public Transform normalAttackPos;
    public Transform normalAttackPosL;
    /// <summary>
    /// pickupL and pickupR are side anchors for the first placement step of a pickup. pickupTop is
    /// both the carried object's parent and its final position.
    /// </summary>
    public Transform pickupL, pickupR, pickupTop;

    public LayerMask groundMask;
    public LayerMask wallMask;
    public LayerMask enemyMask;

    public bool isGrounded;
    public bool isWallDetected;
    public bool hasJumped;
    public bool hasDoubleJump;
    public bool hasAirDash;
    public bool apexReached;
    public bool isNormalAttacking;
    public bool isHoldingObject;
    public bool isItemDetected;
    private bool isMoving;
    private bool isAirDashing;
    private bool isMovementDisabled;
    private bool isNormalAttackOnce;
    /// <summary>
    /// Grace window after a jump press. Jump sets it to 0.3 s and applies force 0.2 s later.
    /// hasJumped only clears on ground once this reaches zero, so the ground box still overlapping
    /// at takeoff doesn't end the jump at once.
    /// </summary>
    private float groundCheckTimer = 0.2f;

    private float apex;
    private float lastApex;
    private Rigidbody2D myRigidbody2D;
    private Transform myTransform;
    private Transform pickupObject;
    private RaycastHit2D groundHit;
    private RaycastHit2D enemyHit;
    private RaycastHit2D itemHit;
    private Collider2D pickupCollider;
    private Rigidbody2D pickupRigidBody;
    private SpriteRenderer pickupRenderer;
    private Animator myAnim;
    private SpriteRenderer mySpriteRenderer;
    private CameraController camController;

    private void Awake()
    {
        myRigidbody2D = GetComponent<Rigidbody2D>();
        myTransform = GetComponent<Transform>();
        myAnim = GetComponent<Animator>();
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        // A CameraController must exist in the scene, or camController is null on the next line.
        camController = FindObjectOfType<CameraController>();

        camController.InitializeTarget(myTransform);
    }

    private void Update()
    {
        // Input runs before the probes, so jump and attack decisions use last frame's isGrounded
        // and isWallDetected.
        PlayerControls();
        CheckGrounded();
        WallDetect();
        ItemDetect();

        if (isAirDashing)
        {
            // Zeroing y every frame of the dash keeps it level against gravity until EndAirDash
            // runs.
            myRigidbody2D.velocity = new Vector2(myRigidbody2D.velocity.x, 0f);
        }

        // Clamping runs after every force and velocity write of the frame, so it limits their
        // combined result.
        ClampVelocities();
    }

    private void PlayerControls()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (isGrounded)
            {
                if (!hasJumped && !isMovementDisabled && !isNormalAttacking && !isHoldingObject)
                {
                    hasJumped = true;
                    myAnim.ResetTrigger("IsJump");

                    myAnim.SetTrigger("IsJump");
                    // The 0.3 s window outlasts the 0.2 s Invoke delay, so landing logic can't
                    // clear hasJumped before the jump force is applied.
                    groundCheckTimer = 0.3f;
                    Invoke("Jump", 0.2f);
                }
            }
            else if (!hasDoubleJump)
            {
                // Zeroing velocity first makes the double-jump impulse give the same lift whether
                // the body was rising or falling.
                myRigidbody2D.velocity = new Vector2(0f, 0f);
                hasDoubleJump = true;
                Jump();
            }

            // This check is separate from the jump branch above, so one press in the air can fire
            // both the double jump and the wall jump.
            if (isWallDetected && !isGrounded)
            {
                myRigidbody2D.velocity = new Vector2(0f, 0f);
                WallJump();
            }
        }

        if (Input.GetKeyDown(KeyCode.J))
        {
            if (!isNormalAttacking && isGrounded)
            {
                NormalAttack();
            }
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            // A throw needs the character standing still; the pickup branch needs ground, no
            // attack, a detected item and empty hands.
            if (isHoldingObject && !isMoving)
            {
                ThrowObject();
            }
            else
            {
                if (isGrounded  && !isNormalAttacking && isItemDetected && !isHoldingObject)
                {
                    PickUp();
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            if (!isGrounded && !hasAirDash)
            {
                hasAirDash = true;
                AirDash();
            }
        }

        if (Input.GetAxisRaw("Horizontal") > 0 && !isAirDashing && !isMovementDisabled && !isNormalAttacking)
        {
            // Facing is stored only in localScale.x as exactly 1 or -1, and every facing test in
            // this class compares against those values.
            myTransform.localScale = new Vector3(1, 1, 1);

            isMoving = true;
            Move();
        }
        else if (Input.GetAxisRaw("Horizontal") < 0 && !isAirDashing && !isMovementDisabled && !isNormalAttacking)
        {
            myTransform.localScale = new Vector3(-1, 1, 1);

            isMoving = true;
            Move();
        }
        else
        {
            isMoving = false;

            // Only the walking flag that matches the carry state is cleared, because the walk and
            // carry-walk animations use separate bools.
            if (!isHoldingObject)
            {
                myAnim.SetBool("IsWalking", false);
            }
            else
            {
                myAnim.SetBool("IsWalkingPickUp", false);
            }
        }
    }

    private void OnDrawGizmos()
    {
        // Draws the same 0.5 by 0.2 box that CheckGrounded casts at feetPos.
        Gizmos.DrawWireCube(feetPos.position, new Vector3(0.5f, 0.2f, 1f));
    }

    private void ClampVelocities()
    {
        if (isGrounded)
        {
            // On ground only x is limited to ±maxVel. During a dash only y is limited, so the dash
            // force isn't cut. After a jump x is limited to 80 percent: maxVel 10 gives ±8, and y
            // is kept in -20..maxJumpVel. Falling without a jump or dash is left unclamped.
            myRigidbody2D.velocity = new Vector2(Mathf.Clamp(myRigidbody2D.velocity.x, -maxVel, maxVel), myRigidbody2D.velocity.y);
        }
        else if (isAirDashing)
        {
            myRigidbody2D.velocity = new Vector2(myRigidbody2D.velocity.x, Mathf.Clamp(myRigidbody2D.velocity.y, -20f, maxJumpVel));
        }
        else if (hasJumped || hasDoubleJump)
        {
            myRigidbody2D.velocity = new Vector2(Mathf.Clamp(myRigidbody2D.velocity.x, -maxVel * 0.8f, maxVel * 0.8f), Mathf.Clamp(myRigidbody2D.velocity.y, -20f, maxJumpVel));
        }
    }

    private void CheckGrounded()
    {
        // With a zero direction, the 0.2 distance doesn't move the box, so the cast acts as an
        // overlap test at the feet.
        groundHit = Physics2D.BoxCast(new Vector2(feetPos.position.x, feetPos.position.y), new Vector2(0.5f, 0.2f), 0f, Vector2.zero, 0.2f, groundMask.value);
        // RaycastHit2D converts to true only when a collider was hit.
        isGrounded = groundHit;

        myAnim.SetBool("IsGrounded", isGrounded);

        if (!isGrounded)
        {
            if (groundCheckTimer > 0f)
            {
                groundCheckTimer -= Time.deltaTime;
            }
        }
        else if (isGrounded)
        {
            // Any grounded frame restores the double jump and air dash and resets the apex
            // tracking.
            hasDoubleJump = false;
            hasAirDash = false;
            apex = 0f;
            lastApex = 0f;
            apexReached = false;
            

            if (hasJumped)
            {
                // Once the grace window has run out on ground, the jump ends and movement locks
                // for 0.3 s as a landing pause.
                if(groundCheckTimer > 0f)
                {
                    groundCheckTimer -= Time.deltaTime;
                }
                else
                {
                    hasJumped = false;
                    isMovementDisabled = true;
                    Invoke("EnableMovement", 0.3f);
                }
            }
        }
    }

    private void WallDetect()
    {
        // With scale x -1 the box is cast at leftSidePos; facing 1 uses rightSidePos.
        if (myTransform.localScale.x == -1)
        {
            isWallDetected = Physics2D.BoxCast(new Vector2(leftSidePos.position.x, leftSidePos.position.y), new Vector2(0.2f, 0.8f), 0f, Vector2.zero, 0.2f, wallMask.value);
        }
        else
        {
            isWallDetected = Physics2D.BoxCast(new Vector2(rightSidePos.position.x, rightSidePos.position.y), new Vector2(0.2f, 0.8f), 0f, Vector2.zero, 0.2f, wallMask.value);
        }
    }

    private void ItemDetect()
    {
        if (myTransform.localScale.x == -1)
        {
            // Items are searched with groundMask, not a dedicated mask, so a pickup must be on a
            // ground layer and tagged PickupItem to be detected.
            itemHit = Physics2D.BoxCast(new Vector2(leftSidePos.position.x, leftSidePos.position.y), new Vector2(0.2f, 0.8f), 0f, Vector2.zero, 0.2f, groundMask.value);
        }
        else
        {
            itemHit = Physics2D.BoxCast(new Vector2(rightSidePos.position.x, rightSidePos.position.y), new Vector2(0.2f, 0.8f), 0f, Vector2.zero, 0.2f, groundMask.value);
        }

        if (itemHit)
        {
            if (itemHit.collider.tag == "PickupItem")
            {
                isItemDetected = true;
            }
            else
            {
                isItemDetected = false;
            }
        }
        else
        {
            isItemDetected = false;
        }
    }

    private void CheckApex()
    {
        if (!isGrounded)
        {
            apex = myTransform.position.y;

            if (!apexReached)
            {
                if (hasDoubleJump)
                {
                    if (lastApex == 0)
                    {
                        lastApex = apex;
                    }
                    else if (lastApex < apex)
                    {
                        lastApex = apex;
                    }
                    else
                    {
                        apexReached = true;
                    }
                }
                else if (hasJumped)
                {

                }
            }
        }
    }

    private void HardFall()
    {
        myRigidbody2D.gravityScale = 6f;
    }

    private void Move()
    {
        // Update also calls CheckGrounded, so in frames with horizontal input groundCheckTimer
        // counts down twice.
        CheckGrounded();
        var direction = Input.GetAxisRaw("Horizontal");        
        // GetAxisRaw gives -1 or 1 here, so the force is ±moveSpeed each frame; top speed comes
        // from ClampVelocities.
        myRigidbody2D.AddForce(Vector2.right * direction * moveSpeed);

        if (!isHoldingObject)
        {
            myAnim.SetBool("IsWalking", true);
        }
        else
        {
            myAnim.SetBool("IsWalkingPickUp", true);
        }
    }

    private void EnableMovement()
    {
        isMovementDisabled = false;
    }

    private void Jump()
    {
        myRigidbody2D.AddForce(Vector2.up * jumpForce);
    }

    private void WallJump()
    {
        // Scale 1 means the wall is on the right, so the push is up and to the left. With force
        // 300 that is (-300, 300); facing left gives (300, 300).
        if (myTransform.localScale.x == 1)
        {
            myRigidbody2D.AddForce(new Vector2(1 * -wallJumpForce, 1 * wallJumpForce));
        }
        else
        {
            myRigidbody2D.AddForce(Vector2.one * wallJumpForce);
        }
    }

    private void AirDash()
    {
        // The dash starts from rest, pushes in the facing direction, and ends after 0.15 s via
        // Invoke.
        myRigidbody2D.velocity = Vector2.zero;
        isAirDashing = true;

        if (myTransform.localScale.x == -1)
        {
            myRigidbody2D.AddForce(Vector2.right * -airDashForce);
        }
        else
        {
            myRigidbody2D.AddForce(Vector2.right * airDashForce);
        }

        Invoke("EndAirDash", 0.15f);
    }

    private void EndAirDash()
    {
        isAirDashing = false;
    }

    private void PickUp()
    {
        if (!isHoldingObject)
        {
            // Uses the collider from the latest ItemDetect. Making the body kinematic and its
            // collider a trigger keeps it from pushing the player while carried. The +10 sort
            // order is undone by ThrowObject, and movement stays locked until
            // SetObjectPosition(2).
            pickupObject = itemHit.collider.gameObject.transform;
            pickupCollider = pickupObject.GetComponent<Collider2D>();
            pickupRigidBody = pickupObject.GetComponent<Rigidbody2D>();
            pickupRenderer = pickupObject.GetComponent<SpriteRenderer>();
            pickupRigidBody.isKinematic = true;
            pickupCollider.isTrigger = true;

            pickupRenderer.sortingOrder += 10;
            isMovementDisabled = true;

            myAnim.SetTrigger("IsPickup");
        }
    }

    public void SetObjectPosition(int pIndex)
    {
        if (pickupObject)
        {
            // Parenting to pickupTop in both steps makes the object follow the character from the
            // first placement on.
            pickupObject.transform.parent = pickupTop;

            if (pIndex == 1)
            {
                if (myTransform.localScale.x != -1)
                {
                    pickupObject.transform.position = pickupR.position;
                }
                else
                {
                    pickupObject.transform.position = pickupL.position;
                }
            }
            else if (pIndex == 2)
            {
                // Step 2 completes the pickup: the object sits on top, movement unlocks, and K now
                // throws instead of picking up.
                pickupObject.transform.position = pickupTop.position;

                isMovementDisabled = false;
                isHoldingObject = true;
            }
        }
    }

    private void ThrowObject()
    {
        myAnim.SetTrigger("IsThrowItem");
        // Reverses PickUp: the object is unparented, made dynamic and drawn at its old order, then
        // pushed forward and up by the throw forces in the facing direction.
        pickupObject.parent = null;
        pickupRigidBody.isKinematic = false;
        pickupRenderer.sortingOrder -= 10;

        if (myTransform.localScale.x != -1)
        {
            pickupRigidBody.AddForce(new Vector2(throwForceX, throwForceY));
        }
        else
        {
            pickupRigidBody.AddForce(new Vector2(-throwForceX, throwForceY));
        }

        // The collider becomes solid again only after the force is queued, and the references are
        // dropped so the next PickUp starts fresh.
        pickupCollider.isTrigger = false;
        pickupObject = null;
        pickupCollider = null;
        pickupRenderer = null;

        isHoldingObject = false;
    }

    private void NormalAttack()
    {
        if (!isNormalAttacking)
        {
            // isNormalAttacking stays true until EndNormalAttack. Until then it blocks movement,
            // jumping, pickup and new attacks.
            isNormalAttacking = true;
            myAnim.SetTrigger("IsNormalAttack");
        }
    }

    public void DetectNormalAttack()
    {
        // May be called many times during one swing; after the first enemy hit, later calls return
        // here, so each swing pushes at most one enemy once.
        if (isNormalAttackOnce)
        {
            return;
        }

        if (myTransform.localScale.x != -1)
        {
            enemyHit = Physics2D.BoxCast(new Vector2(normalAttackPos.position.x, normalAttackPos.position.y), new Vector2(normalAttackLength, 0.4f), 0f, Vector2.zero, 0.2f, enemyMask.value);
        }
        else
        {
            enemyHit = Physics2D.BoxCast(new Vector2(normalAttackPosL.position.x, normalAttackPosL.position.y), new Vector2(normalAttackLength, 0.4f), 0f, Vector2.zero, 0.2f, enemyMask.value);
        }

        if (enemyHit)
        {
            isNormalAttackOnce = true;
            var enemyRigidBody = enemyHit.collider.gameObject.GetComponent<Rigidbody2D>();

            if(enemyRigidBody != null)
            {
                if (myTransform.localScale.x == -1)
                {
                    // Knockback is a fixed 400-unit horizontal force in the facing direction,
                    // applied only when the hit object has a Rigidbody2D.
                    enemyRigidBody.AddForce(new Vector2(-400f, 0f));
                }
                else
                {
                    enemyRigidBody.AddForce(new Vector2(400f, 0f));
                }
            }
        }
    }

    public void EndNormalAttack()
    {
        // Clearing both flags lets the next swing attack and hit again.
        isNormalAttacking = false;
        isNormalAttackOnce = false;
    }
}
