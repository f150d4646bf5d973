/*
 * Moves a CharacterController from on-screen button events. The four button handlers set the isL
 * and isR flags, mirror the model through the sign of its X scale, and cross-fade between run and
 * idle. Update reads those flags each frame. ButtonJump only sets an upward velocity, which Update
 * applies and decays, and a fixed downward pull acts whenever the controller is off the ground.
 */
using UnityEngine;

public class CharControllerMap : MonoBehaviour
{
    private CharacterController character;
    private Animator charAnim;
    private Transform charTransform;
    public float jumpSpeed = 23.0f;
    public bool isL = false, isR = false;
    public Vector3 velocity;

    void Start()
    {
        character = GetComponent<CharacterController>();
        charAnim = GetComponent<Animator>();
        charTransform = GetComponent<Transform>();
    }

    public void ButtonLDown()
    {
        isL = true;
        // The left and right handlers differ only in the sign of the X scale, and a negative sign
        // mirrors the model.
        charTransform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        charAnim.CrossFade("run", 0.1f);
    }

    public void ButtonLUp()
    {
        isL = false;
        charAnim.CrossFade("idle", 0.5f);

    }

    public void ButtonRDown()
    {
        isR = true;
        charTransform.localScale = new Vector3(-0.8f, 0.8f, 0.8f);
        charAnim.CrossFade("run", 0.1f);
    }

    public void ButtonRUp()
    {
        isR = false;
        charAnim.CrossFade("idle", 0.5f);

    }

    public void ButtonJump()
    {


        if (character.isGrounded)
        {
            // Applies only while grounded; with the default jumpSpeed of 23, the rise starts at
            // 18.4 units per second.
            velocity.y = jumpSpeed * 0.8f;
        }

    }




    void Update()
    {

        // A jump rises by velocity, which slows by 15 units per second each second.
        if (velocity.y > 0)
        {
            // Losing 15 per second, a start of 18.4 reaches zero after about 1.23 seconds, and the
            // rise stops there.
            character.Move(velocity * Time.deltaTime);
            velocity.y -= 15 * Time.deltaTime;
        }

        if (!character.isGrounded)
        {
            // This pull is a fixed 15 units per second, not an accelerating fall, and it runs
            // alongside the rise, so the net vertical rise is velocity.y minus 15.
            character.Move(Vector3.down * Time.deltaTime * 15);
        }


        // Sideways movement is applied only on the ground, so left and right do nothing in the
        // air, and holding both cancels out.
        if (character.isGrounded)
        {
            if (isL)
            {
                character.Move(Vector3.left * Time.deltaTime * 15);
            }

            if (isR)
            {
                character.Move(Vector3.right * Time.deltaTime * 15);
            }
        }




    }
}
