/*
 * Runs a fall sequence in stages. The first mouse release starts the camera rising at 8 units a
 * second until it reaches y 23.6. Button works only at the top while not falling: it plays the
 * shirjeh animation and makes the character fall and the camera sink at 4 units a second. While
 * falling, holding the mouse steers the character by screen half, until shirjeCharTrigger clears
 * the flags.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ArabicSupport;

public class shirjeh : MonoBehaviour
{
    public Transform camTransform;
    public Transform charTransform;
    public Vector3 topPos;

    public bool started;

    public bool canMoveCam;
    public bool canMoveCamDown;

    public bool canMoveChar;

    public bool isFalling;

    public Animator charAnimator;

    void Start()
    {
        
    }

    public void Button()
    {
        if(isFalling == false)
        {
            // Comparing against 23.6, the same height the camera stops rising at, means Button
            // works only after the climb is done.
            if(camTransform.position.y >= 23.6f)
            {
                charAnimator.CrossFade("shirjeh",0f);
                canMoveChar = true;
                canMoveCamDown = true;
                canMoveCam = false;
                isFalling = true;
            }
        }
    }

    public void StartGame()
    {
        canMoveCam = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(canMoveCam)
        {
            if(camTransform.position.y < 23.6f)
            camTransform.Translate(Vector3.up * Time.deltaTime * 8);
        }

        if(canMoveCamDown)
        {
            // The camera sinks until its y is no longer above 0, while the character keeps falling
            // with no lower bound.
            if(camTransform.position.y >0)
            camTransform.Translate(Vector3.down * Time.deltaTime * 4);
        }

        // started makes this fire on the first release only, so later taps don't restart the
        // climb.
        if(Input.GetMouseButtonUp(0) && !started)
        {
            StartGame();
            started = true;
        }

        if(canMoveChar)
        {
            charTransform.Translate(Vector3.down * Time.deltaTime * 4);
        }

        if(isFalling == true)
        {
            if(Input.GetMouseButton(0))
            {
                // Holding on the right half steers right at 2 units a second, and anywhere else
                // steers left.
                if(Input.mousePosition.x > Screen.width/2)
                {
                    charTransform.Translate(Vector3.right * Time.deltaTime * 2);
                }
                else
                {
                   charTransform.Translate(Vector3.left * Time.deltaTime * 2);
                }
                
            }
        }
    }
}
