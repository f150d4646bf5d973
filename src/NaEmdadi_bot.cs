/*
 * Drives the computer runner. It steps right at random intervals while its animator is idle, and
 * dodges obstacles seen by a ray of random length by setting the same trigger on itself and its
 * flower. A trigger hit with an obstacle knocks it back toward SpawnPoint. The controller turns
 * movement on and off through StartMoving and Stop and shows or hides the flower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NaEmdadi_bot : MonoBehaviour
{

    public SpriteRenderer flower;
    public Transform SpawnPoint;
    public LayerMask hitLayer;
    private int idleAnimHash;
    private NaEmdadiController controller;
    private Animator botAnimator;
    private bool lockDamage;
    private bool move;
    private bool obsDetected;
    private RaycastHit2D hit;

    private WaitForSeconds wfs1 = new WaitForSeconds(0.1f);
    private WaitForSeconds wfs2 = new WaitForSeconds(0.2f);
    private WaitForSeconds wfs3 = new WaitForSeconds(0.3f);
    private WaitForSeconds[] wfss;
    // Start is called before the first frame update
    void Start()
    {
        botAnimator = transform.GetChild(0).GetComponent<Animator>();
        idleAnimHash = Animator.StringToHash("idle");
        wfss = new[] {wfs1, wfs2, wfs3};
        StartCoroutine(moveRight());
        StartCoroutine(CheckForObs());
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame the bot is pulled a little toward SpawnPoint, by a fraction of 0.1 ×
        // deltaTime of the gap, so it drifts back unless it keeps stepping. z is pinned to -4.
        transform.position = Vector3.Lerp(transform.position, SpawnPoint.position, Time.deltaTime * 0.1f);
        transform.position = new Vector3(transform.position.x, transform.position.y, -4);
    }

    public void Stop()
    {
        move = false;
    }

    public void StartMoving()
    {
        move = true;
    }

    IEnumerator CheckForObs()
    {
        while (true)
        {
            while (hit.collider == null)
            {
                // A new look-ahead between 1.3 and 2 units is drawn each frame, so how early the
                // bot reacts varies from obstacle to obstacle.
                var randDist = Random.Range(1.3f,2f);
                hit = Physics2D.Raycast(transform.position, Vector2.right, randDist, hitLayer);
                yield return null;
            }

            if (hit.collider != null)
            {
                Debug.Log(hit.collider.name);
                if (hit.collider.name.Equals("O1(Clone)"))
                {
                    botAnimator.SetTrigger("crouch");
                    flower.GetComponent<Animator>().SetTrigger("crouch");
                }
                else if (hit.collider.name.Equals("O2(Clone)") || hit.collider.name.Equals("O3(Clone)"))
                {
                    botAnimator.SetTrigger("jump");
                    flower.GetComponent<Animator>().SetTrigger("jump");
                }
            }       
            // The ray is cast again at the longest look-ahead until the obstacle has passed.
            while (hit.collider != null)
            {
                hit = Physics2D.Raycast(transform.position, Vector2.right, 2f, hitLayer);
                yield return null;
            }
            yield return null;
        }
    }

    IEnumerator moveRight () 
    {
        while (true)
        {
            if (move)
            {
                if (botAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == idleAnimHash)
                {
                    // A step is taken only when the animator's current state is the idle one, so
                    // no step is taken while another state is playing. With a fixed step of 0.02 s
                    // a step is 7 × 0.02 = 0.14 units.
                    transform.position += Vector3.right * Time.fixedDeltaTime * 7f;
                }
                // After each attempt the bot waits 0.1, 0.2 or 0.3 s at random. When move is false
                // it only waits one frame and checks again.
                yield return wfss[Random.Range(0, 3)];
            }
            yield return null;
        }
    }

    public void hasFlower()
    {
        flower.enabled = true;
    }

    public void clearFlower()
    {
        flower.enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("naEmdadi_obs") && !lockDamage)
        {
            lockDamage = true;
            botAnimator.SetTrigger("damage");
            StartCoroutine(moveBack());
        }
    }

    IEnumerator moveBack()
    {
        float t = 0;
        while (t < 2f)
        {
            t += Time.deltaTime;
            // For two seconds the bot is pulled toward SpawnPoint at a rate of deltaTime per
            // frame, much faster than the 0.1 drift in Update.
            transform.position =
                Vector3.Lerp(transform.position, SpawnPoint.position,
                    Time.deltaTime * 1f);
            transform.position = new Vector3(transform.position.x, transform.position.y, -5 );
            yield return null;
        }

        // The extra two-second wait keeps the bot protected after the knockback ends.
        yield return new WaitForSeconds(2f);
        lockDamage = false;
        yield return null;
    }
}
