/*
 * Drives the human runner by mouse or touch gestures, reading press and release positions. A short
 * vertical gap counts as a tap and steps right, a long upward swipe jumps and a long downward
 * swipe crouches; jump and crouch also play on the flower's animator. The runner drifts back
 * toward SpawnPoint every frame, obstacle hits knock it back unless it is shielded, and the
 * controller enables input through StartMoving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NaEmdadi_player : MonoBehaviour
{
 
    public Transform SpawnPoint;
    public SpriteRenderer flower;
    public float ItemTime;

    private NaEmdadiController controller;
    private Animator playerAnimator;
    private bool lockDamage;
    private bool canMove;
    private bool hasShield;
    private int idleAnimHash;
    public float SpeedRate = 7;
    private Vector3 firstClick = Vector3.one;
    private Vector3 secondClick = Vector3.one;
   // Start is called before the first frame update
    void Start()
    {
        controller = FindObjectOfType<NaEmdadiController>();
        playerAnimator = GetComponentInChildren<Animator>();
        idleAnimHash = Animator.StringToHash("idle");
    }

    // Update is called once per frame
    private void Update()
    {
        if (canMove)
        {
            if (Input.GetMouseButtonDown(0))
            {
                firstClick = Input.mousePosition;
            }

            if (Input.GetMouseButtonUp(0))
            {
                secondClick = Input.mousePosition;
                // The thresholds use integer division. On a 1080-pixel-high screen, a vertical gap
                // under 180 counts as a tap, an upward or downward gap over 270 counts as a swipe,
                // and a gap in between does nothing.
                if (Mathf.Abs(secondClick.y - firstClick.y) < Screen.height / 6)
                {
                    if (playerAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == idleAnimHash)
                    {
                        // Like the bot, the player only steps while the animator is idle. At the
                        // default SpeedRate of 7 with a fixed step of 0.02 s, a tap moves 0.14
                        // units.
                        transform.position += Vector3.right * Time.fixedDeltaTime * SpeedRate;
                    }
                }
                else if (secondClick.y - firstClick.y > Screen.height / 4)
                {
                    playerAnimator.SetTrigger("jump");
                    flower.GetComponent<Animator>().SetTrigger("jump");
                }
                else if (firstClick.y - secondClick.y > Screen.height / 4)
                {
                    playerAnimator.SetTrigger("crouch");
                    flower.GetComponent<Animator>().SetTrigger("crouch");
                }
            }
        }
        
        // Every frame the player is pulled toward SpawnPoint by 0.1 × deltaTime of the gap, so
        // tapping must outpace the drift. z is pinned to -5.
        transform.position = Vector3.Lerp(transform.position, SpawnPoint.position, Time.deltaTime * 0.1f);
        transform.position = new Vector3(transform.position.x, transform.position.y, -5);
    }

    private void FixedUpdate()
    {
      
    }

    public void hasFlower()
    {
        flower.enabled = true;
    }

    public void clearFlower()
    {
        flower.enabled = false;
    }

    public void Stop()
    {
        canMove = false;
    }

    public void StartMoving()
    {
        canMove = true;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // A shielded player ignores obstacles entirely, and lockDamage blocks repeated hits for
        // the four seconds moveBack takes.
        if (col.gameObject.CompareTag("naEmdadi_obs") && !lockDamage && !hasShield)
        {
            lockDamage = true;
            playerAnimator.SetTrigger("damage");
            StartCoroutine(moveBack());
        }
    }

    IEnumerator moveBack()
    {
        float t = 0;
        while (t < 2f)
        {

            t += Time.deltaTime;
            transform.position =
                Vector3.Lerp(transform.position, SpawnPoint.position,
                    Time.deltaTime * 1f);
            transform.position = new Vector3(transform.position.x, transform.position.y, -5 );
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        lockDamage = false;
        yield return null;
    }

    public void Shield()
    {
        
        hasShield = true;
    }

    public void SpeedUp()
    {
        // SpeedUp doubles the default SpeedRate of 7, so each tap step is twice as long.
        SpeedRate = 14;
    }

    public void DropStone()
    {
        
    }
}
