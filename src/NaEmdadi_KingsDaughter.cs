/*
 * Reacts to obstacles ahead by casting a 1.4-unit ray to the right on hitLayer every frame. On a
 * hit it triggers crouch for an instance of prefab O1 and jump for O2 or O3, matching the
 * "(Clone)" suffix Unity gives instantiated objects. It then keeps casting until the ray is clear,
 * so each obstacle triggers one reaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NaEmdadi_KingsDaughter : MonoBehaviour
{

    public LayerMask hitLayer;
    private int idleAnimHash;
    private NaEmdadiController controller;
    private Animator Animator;
    private bool lockDamage;
    private bool move = true;
    private bool obsDetected;
    private RaycastHit2D hit;

    // Start is called before the first frame update
    void Start()
    {
        Animator = transform.GetChild(0).GetComponent<Animator>();
        idleAnimHash = Animator.StringToHash("idle");
        
        StartCoroutine(CheckForObs());
    }

    // Update is called once per frame
    void Update()
    {
          
    }

  

    IEnumerator CheckForObs()
    {
        while (true)
        {
            while (hit.collider == null)
            {
                hit = Physics2D.Raycast(transform.position, Vector2.right, 1.4f, hitLayer);
                yield return null;
            }

            if (hit.collider != null)
            {
                Debug.Log(hit.collider.name);
                if (hit.collider.name.Equals("O1(Clone)"))
                {
                    Animator.SetTrigger("crouch");
                }
                else if (hit.collider.name.Equals("O2(Clone)") || hit.collider.name.Equals("O3(Clone)"))
                {
                    Animator.SetTrigger("jump");
                }
            }       
            // Waiting until the ray is clear keeps the same obstacle from firing the trigger again
            // on later frames.
            while (hit.collider != null)
            {
                hit = Physics2D.Raycast(transform.position, Vector2.right, 1.4f, hitLayer);
                yield return null;
            }
            yield return null;
        }
    }
}
