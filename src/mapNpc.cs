/*
 * Spawns a wandering map NPC, moves it at random, and has it greet the player once with a voice
 * clip. Start picks one of four child models and a random spawn X. RandomMode then keeps
 * rescheduling itself to change direction, while Update moves the NPC and flips it to face its
 * motion. The first Player trigger contact stops the walk, plays a greeting animation and clip,
 * and resumes wandering two seconds later.
 */
using UnityEngine;

public class mapNpc : MonoBehaviour 
{
	Transform thisTransform;

	private Animator anim;

	public int npcId;

	Vector2 dir;

	public int[] rndIds;

	public AudioClip[] audioClips0;
	public AudioClip[] audioClips1;
	public AudioClip[] audioClips2;
	public AudioClip[] audioClips3;

	int saidHi;

	void Start () 
	{

		thisTransform = GetComponent<Transform>();
		if(myBacktory.myChar == 0)
		{
			// Integer Random.Range excludes its upper bound. So character 0 gets model 1 or 2,
			// character 1 gets 0 or 2, character 2 gets 0 or 1, and character 3 gets 0 to 2. For
			// characters 0 to 3, the NPC never uses the player's own index.
			npcId =  Random.Range(1,3);
		}
		if(myBacktory.myChar == 1)
		{
			int rnd = Random.Range(0,2);
			if(rnd == 0)
			{
				npcId = 0;
			}
			else if(rnd == 1)
			{
				npcId = 2;
			}
		}

		if(myBacktory.myChar == 2)
		{
			npcId =  Random.Range(0,2);
		}

		if(myBacktory.myChar == 3)
		{
			npcId = Random.Range(0,3);
		}

		// Only the chosen child among the first four stays active, and its Animator drives all
		// later animation.
		for(int i = 0; i < 4;i++)
		{
			if(i != npcId)
			{ 
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		anim = transform.GetChild(npcId).GetComponent<Animator>();

		// Spawns on one of two bands, with X from -61 to 20 or from 45 to 105, keeping Y and Z.
		int spawnSide = Random.Range(1,3);
		if(spawnSide == 1)
		{
			transform.position = new Vector3(Random.Range(-61,21),transform.position.y,transform.position.z);
		}
		else
		{
			transform.position = new Vector3(Random.Range(45,106),transform.position.y,transform.position.z);
		}

		Invoke("RandomMode",Random.value*6);
	}

	void RandomMode()
	{
		int rnd = Random.Range(1,4);
		if(rnd == 1)
		{
			WalkR();
		}
		else if(rnd == 2)
		{
			WalkL();
		}
		else if(rnd == 3)
		{
			Idle();
		}

		// Reschedules itself after up to 10 seconds, so the NPC keeps switching between walking
		// right, walking left and idling.
		Invoke("RandomMode", Random.value*10);
	}

	void WalkR()
	{
		dir = new Vector2(2,0);
		anim.CrossFade("walk",0);
	}

	void WalkL()
	{
		dir = new Vector2(-2,0);
		anim.CrossFade("walk",0);
	}

	void Idle()
	{
		dir = new Vector2(0,0);
		anim.CrossFade("idle",0);
	}

	void OnTriggerEnter(Collider obj)
	{
		// saidHi and the disabled collider make the greeting happen once per NPC. CancelInvoke
		// stops the wander loop until the greeting ends.
		if(obj.tag == "Player" && saidHi < 1)
		{
			saidHi++;
			GetComponent<BoxCollider>().enabled = false;
			CancelInvoke();
			dir = new Vector2(0,0);
			int rnd = Random.Range(1,3);
			if(rnd == 1)
			{
				anim.CrossFade("salam2",0);
			}
			if(rnd == 2)
			{
				anim.CrossFade("salam",0);
			}


			// Each model has its own clip array, and a random clip from it is played.
			if(npcId == 0)
			{
				GetComponent<AudioSource>().clip = audioClips0[Random.Range(0,audioClips0.Length)];
				GetComponent<AudioSource>().Play();
			}
			else if(npcId == 1)
			{
				GetComponent<AudioSource>().clip = audioClips1[Random.Range(0,audioClips1.Length)];
				GetComponent<AudioSource>().Play();
			}
			else if(npcId == 2)
			{
				GetComponent<AudioSource>().clip = audioClips2[Random.Range(0,audioClips2.Length)];
				GetComponent<AudioSource>().Play();
			}
			else if(npcId == 3)
			{
				GetComponent<AudioSource>().clip = audioClips3[Random.Range(0,audioClips3.Length)];
				GetComponent<AudioSource>().Play();
			}

			Invoke("RandomMode",2);
		}
	}

	void Update()
	{
		// Moves 2 units per second along dir. Negative dir.x sets scale 0.8 and positive sets
		// -0.8, mirroring the model; idling keeps the last facing.
		transform.Translate(dir *Time.deltaTime);
		if(dir.x < 0)
		{
			thisTransform.localScale = new Vector3(0.8f,0.8f,0.8f);
		}
		else if(dir.x > 0)
		{
			thisTransform.localScale = new Vector3(-0.8f,0.8f,0.8f);
		}
	}
}
