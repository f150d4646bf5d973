/*
 * On the first click, cross-fades to idle and plays a random clip. After 1.1 seconds it starts
 * moving right at 3 units per second, and after 1.5 seconds it plays babooClip. Update moves the
 * object by dir each frame.
 */
using System;
using UnityEngine;


public class mapGari : MonoBehaviour
{
	private Transform thisTransform;
	private Animator anim;
	private Vector2 dir;
	private bool isWalking;
    public AudioClip[] audioClips;
    public AudioClip babooClip;


    void Start ()
	{
		thisTransform = GetComponent<Transform> ();
		anim = GetComponent<Animator> ();

		
	}
	
	void OnTriggerEnter (Collider obj)
	{
		if (obj.tag == "Player") {
        }
	}

    private void OnMouseUp()
    {
        if (!isWalking)
        {
            WalkR();

            // audioClips must not be empty, because the integer Range excludes its maximum and
            // needs at least one clip to pick.
            GetComponent<AudioSource>().clip = audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
            GetComponent<AudioSource>().Play();
            Invoke("PlayBaboo", 1.5f);
        }
        // Set outside the check, so the first click blocks all later clicks for the life of this
        // object.
        isWalking = true;
    }

    void PlayBaboo()
    {
        GetComponent<AudioSource>().clip = babooClip;
        GetComponent<AudioSource>().Play();
    }

    void WalkR()
	{
		anim.CrossFade ("idle", 0.5f);

        Invoke("StartWalk", 1.1f);
        
    }

    void StartWalk()
    {
        dir = new Vector2(3, 0);
    }

    void WalkL()
	{
		dir = new Vector2 (-2, 0);
		anim.CrossFade ("walk", 0);
	}

	void Idle ()
	{
		dir = new Vector2 (0, 0);
		anim.CrossFade ("idle", 0);
	}

	void Update ()
	{
		transform.Translate (dir * Time.deltaTime);
      
	}
}
