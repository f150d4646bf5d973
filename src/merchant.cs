/*
 * Merchant that plays a speech animation and the next of four clips on a timer, and turns to
 * follow the character's side.
 */
using UnityEngine;

public class merchant : MonoBehaviour {

	public Transform charTransform;

	public AudioClip[] audioClips;

	int nextClip;

	void Start () 
	{
		// Integer Random.Range excludes its maximum, so the first talk comes after 4 or 5 seconds
		// and later ones every 5 to 7.
		Invoke("Talk", Random.Range(4,6));
	}

	void Talk()
	{
		GetComponent<Animator>().CrossFade("harfzadan3",0);
		GetComponent<AudioSource>().clip = audioClips[nextClip];
		GetComponent<AudioSource>().Play();
		nextClip++;

		// Cycles through indexes 0 to 3, so audioClips needs at least four entries.
		if(nextClip > 3)
			nextClip = 0;
		
		Invoke("Talk", Random.Range(5,8));
	}

	void Update () 
	{
		// Turns 180 degrees around Y when the character is level with or to the right of the
		// merchant.
		if(charTransform.position.x < transform.position.x)
		{
			transform.eulerAngles = new Vector3(0,0,0);
		}
		else
		{
			transform.eulerAngles = new Vector3(0,180,0);
		}
	}
}
