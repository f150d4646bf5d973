/*
 * Moves a side-scrolling character with a CharacterController and shows one of five child models,
 * chosen by the shared myBacktory.myChar index, which also picks the Animator and jump sound. The
 * A and D keys or the UI button methods set isL and isR. Update turns these into a horizontal
 * move, adds the stored velocity plus gravity, calls Move once per frame and zeroes velocity on
 * the ground. JumpButton seeds velocity from the controller's current velocity and jumpSpeed, and
 * a fast fall switches to the isChatr state, in which no gravity is added. With isAbr set, Start
 * disables the component, and when a Canvas is assigned, EnableCanvas re-enables it three seconds
 * later.
 */
using UnityEngine;

public class SidescrollControl2 : MonoBehaviour
{
    public bool hasMashal;

    public bool isAbr;
    public GameObject Canvas;


    //Stores the transform attached to this GameObject
    private Transform thisTransform;

    //Character Controller attached to this GameObject
    private CharacterController character;

    //Stores the velocity of this GameObject
    private Vector3 velocity;

    //Stores the animator attached to this GameObject
    private Animator anim;

    //Controlls movement speed
    public float speed = 15;

    //Control jump force
    public float jumpSpeed = 40;

    //used to control speed in the air
    public float inAirMultiplier = 1.2f;

    //used to apply gravity
    public float gravityFactor = 80f;

    //used to check input
    public bool isR, isL, isChatr, isJumping;

    //Controlls whether player can be moved or not(used in start or end scenes)
    public bool canMove;

    //used for jumping sound
    public AudioSource jumpSfx;
    public AudioClip[] jumpClips;

    //used for controller input
    bool jump;


    // Use this for initialization
    void Start()
    {
        thisTransform = GetComponent<Transform>();
        character = GetComponent<CharacterController>();
		
		// Children 0 to 4 are the models, and all but the selected one are hidden, so there must
		// be at least five children and myChar must lie in 0 to 4.
		for(int i=0; i<5; i++)
		{
			if(i != myBacktory.myChar)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}

        anim = transform.GetChild(myBacktory.myChar).GetComponent<Animator>();

        // jumpClips is indexed by the same character index, so it needs one entry per model.
        jumpSfx.clip = jumpClips[myBacktory.myChar];

        if(Canvas != null)
        {
            // Invoke still fires on a disabled component, which is how EnableCanvas turns this
            // script back on after the isAbr check below disables it.
            Invoke("EnableCanvas", 3);
        }

        if (isAbr)
        {
            enabled = false;
        }
    }

    public void ChangeChar(int id)
    {
        // The new index is written to the shared static, so later readers of myBacktory.myChar see
        // the same character.
        myBacktory.myChar = id;

        // This loop also reactivates the chosen child, which an earlier choice may have hidden.
        for (int i = 0; i < 5; i++)
        {
            if (i != myBacktory.myChar)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            else
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        anim = transform.GetChild(myBacktory.myChar).GetComponent<Animator>();

        jumpSfx.clip = jumpClips[myBacktory.myChar];
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Hitting a block-tagged object in the air zeroes velocity.y, so a rising jump stops under
        // it; in the isChatr state, the fixed fall speed is kept.
        if (hit.transform.tag == "block")
        {
            if (!character.isGrounded)
            {
                // Stop the player movement when he hit the block while in air
                if (!isChatr)
                {
                    velocity = new Vector3(velocity.x, 0, velocity.z);
                }
            }
        }
    }

     void EnableCanvas()
    {
        Canvas.SetActive(true);
        if (isAbr)
        {
            enabled = true;
        }

    }

    // buttons used for movment
    public void ButtonL()
    {
        isL = true;
    }
    public void ButtonLUp()
    {
        isL = false;
    }
    public void ButtonR()
    {
        isR = true;
    }
    public void ButtonRUp()
    {
        isR = false;
    }

    //used to move jump 
    public void JumpButton()
    {
        if (character.isGrounded && canMove)
        {
            if (jumpSfx != null)
            {
                jumpSfx.Play();
            }
            isJumping = true;
            // One eighth of the current controller velocity carries over, so running at 15 gives
            // velocity.x of about 1.9, added on top of the in-air horizontal input.
            velocity = character.velocity / 8;
            velocity.y = jumpSpeed;
            if (!hasMashal)
            {
                anim.CrossFade("jump1", 0f);
            }
            else
            {
                anim.CrossFade("jump_mashal", 0f);
            }

        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            isL = true;
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            isL = false;
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            isR = true;
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            isR = false;
        }


        Vector3 move = Vector3.zero;

        // When both directions are held, the left branch runs last and wins.
        if (isR && canMove)
        {
            move = Vector3.right * speed;
            thisTransform.eulerAngles = new Vector3(0, 180, 0);
        }

        if (isL && canMove)
        {
            move = Vector3.left * speed;
            thisTransform.eulerAngles = new Vector3(0, 0, 0);
        }




        if (character.isGrounded)
        {
            // Ground animations change only while canMove is set, so a locked player keeps its
            // current clip.
            if (canMove)
            {
                if (isL || isR)
                {
                    if (!hasMashal)
                    {
                        anim.CrossFade("run", 0f);
                    }
                    else
                    {
                        anim.CrossFade("run_mashal", 0f);
                    }
                }
                else
                {
                    if (!hasMashal)
                    {
                        anim.CrossFade("idle", 0f);
                    }
                    else
                    {
                        anim.CrossFade("idle_mashal", 0f);
                    }
                }
            }

            isChatr = false;
        }
        else
        {

            // A downward speed beyond 70 starts isChatr: velocity.y is set to -10 and neither
            // gravity term is added afterwards, so the fall holds at 10 units per second until
            // landing clears the flag.
            if (character.velocity.y < -70 && !isChatr)
            {
                anim.CrossFade("chatr_start", 0f);
                velocity = new Vector3(velocity.x, -10, velocity.z);
                isChatr = true;
            }

            // Outside isChatr, gravity acts twice: velocity.y loses gravityFactor (80) per second
            // cumulatively, and Physics.gravity is added to each frame's move as a constant extra
            // speed.
            if (!isChatr)
            {
                velocity.y += -gravityFactor * Time.deltaTime;
            }

            // Horizontal input is stronger in the air, so with the defaults 15 becomes 18.
            move.x *= inAirMultiplier;
        }

        move += velocity;
        if (!isChatr)
        {
            move += Physics.gravity;
        }
        move *= Time.deltaTime;

        character.Move(move);

        // Landing drops all jump momentum, so the next fall starts from rest; the constant
        // Physics.gravity term still presses the controller down each frame.
        if (character.isGrounded)
        {
            velocity = Vector3.zero;
        }
    }
}
