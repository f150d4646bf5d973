/*
 * Moves a side-scrolling CharacterController from the A, D and Space keys or from UI button
 * methods, and both paths set the same isL and isR flags and the same jump velocity. Each frame,
 * Update first records whether x changed, then reads the keys and applies vertical velocity with
 * scaled gravity in one Move call. Once grounded, it picks the idle or run animation, clears the
 * jump flags and zeroes the fall. It then makes a separate horizontal Move, using speed on the
 * ground and inAirSpeed in the air, and it sets facing by rotating charTransform to 0 or 180
 * degrees around y.
 */
using UnityEngine;

public class SideController : MonoBehaviour
{
	public float jumpSpeed = 23;
	public float speed = 15;
	public float inAirSpeed = 20;
    public Transform followPoint;
    CharacterController character;
    /// <summary>
    /// This class changes only velocity.y, so velocity carries the jump and the fall, and x and z
    /// keep whatever value they are given.
    /// </summary>
    public Vector3 velocity = Vector3.zero;

    public Animator animator;
    public Transform charTransform;

    /// <summary>
    /// isL and isR are level flags, set on press and cleared on release; holding both runs both
    /// horizontal Moves in one frame, and they cancel out.
    /// </summary>
    public bool isR, isL, isJumping1, isJumping2;

    /// <summary>
    /// lastX holds last frame's x, so idle means no horizontal change since the previous frame.
    /// </summary>
    float currentX, lastX;
    public bool idle;

    // Use this for initialization
    void Start()
    {
        isJumping1 = false;
        idle = false;
        // A CharacterController must be on the same GameObject, because every other method
        // dereferences character.
        character = GetComponent<CharacterController>();
        animator.CrossFade("idle", 0f);

    }

    public void jumpButton()
    {
        // Only grounded jumps are taken; with jumpSpeed 23 and about -98 units per second squared
        // of gravity, velocity.y reaches zero after roughly 0.23 seconds.
        if (character.isGrounded)
        {
            velocity.y = jumpSpeed;
            isJumping1 = true;
            // If jump1 is still the current state on layer 0 when a new grounded jump starts,
            // jump2 plays instead, so the two clips alternate.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("jump1"))
            {
                animator.CrossFade("jump2", 0f);
            }
            else
            {
                animator.CrossFade("jump1", 0f);
            }
        }
    }

    public void ButtonL()
    {
        isL = true;
        if (character.isGrounded)
        {
            animator.CrossFade("run", 0.1f);
        }
        // Facing left uses zero rotation and facing right uses 180 degrees around y, matching the
        // keyboard path in Update.
        charTransform.eulerAngles = new Vector3(0, 0, 0);
    }
    public void ButtonLUp()
    {
        isL = false;
        if (character.isGrounded)
        {
            animator.CrossFade("idle", 0.5f);
        }
    }
    public void ButtonR()
    {
        isR = true;
        if (character.isGrounded)
        {
            animator.CrossFade("run", 0.1f);
        }
        charTransform.eulerAngles = new Vector3(0, 180, 0);
    }
    public void ButtonRUp()
    {
        isR = false;
        if (character.isGrounded)
        {
            animator.CrossFade("idle", 0.5f);
        }
    }

    void Update()
    {
        // Only x is compared, and it is compared exactly, so a jump straight up counts as idle and
        // any sideways drift does not.
        currentX = transform.localPosition.x;
        if (currentX == lastX)
        {
            idle = true;
        }
        else
        {
            idle = false;
        }
        lastX = transform.localPosition.x;
        
        // Here move receives only velocity; key-driven horizontal motion comes from the separate
        // Move calls at the end.
        Vector3 move = Vector3.zero;

        if (Input.GetKeyDown(KeyCode.A))
        {
            isL = true;
            if (character.isGrounded)
            {
                animator.CrossFade("run", 0.1f);
            }
            charTransform.eulerAngles = new Vector3(0, 0, 0);
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            isL = false;
            if (character.isGrounded)
            {
                animator.CrossFade("idle", 0.5f);
            }
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            isR = true;
            if (character.isGrounded)
            {
                animator.CrossFade("run", 0.1f);
            }
            charTransform.eulerAngles = new Vector3(0, 180, 0);
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            isR = false;
            if (character.isGrounded)
            {
                animator.CrossFade("idle", 0.5f);
            }
        }

        // Space shares jumpButton with the UI, so both obey the same grounded check.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            jumpButton();
        }

        if (!character.isGrounded)
        {
            // Gravity is scaled by 10; with Unity's default -9.81 that is about -98 per second per
            // second.
            velocity.y += Physics.gravity.y * Time.deltaTime * 10f;
        }
            move += velocity;

        // velocity is in units per second, so scaling by deltaTime turns it into this frame's
        // displacement.
        move *= Time.deltaTime;
        character.Move(move);





        // isGrounded now reflects the Move just made, so this block runs on the landing frame as
        // well as while standing.
        if (character.isGrounded)
        {
            if (idle)
            {
                animator.CrossFade("idle", 0f);
            }
            else
            {
                animator.CrossFade("run", 0f);
            }
            isJumping1 = false;
            isJumping2 = false;
            // Landing stops the fall, so walking off a ledge later falls from rest.
            velocity.y = 0;
        }
        

        // The horizontal Moves come after the landing reset, so the isGrounded value read next
        // frame reflects them too.
        if (character.isGrounded)
        {
            if (isL)
            {
                // At speed 15 and 60 frames per second this is 0.25 units per frame; in the air,
                // inAirSpeed 20 gives about 0.33.
                character.Move(Vector3.left * Time.deltaTime * speed);
            }
            if (isR)
            {
                character.Move(Vector3.right * Time.deltaTime * speed);
            }
        }
        else
        {
            if (isL)
            {
                character.Move(Vector3.left * Time.deltaTime * inAirSpeed);
            }
            if (isR)
            {
                character.Move(Vector3.right * Time.deltaTime * inAirSpeed);
            }
        }
    }
}
