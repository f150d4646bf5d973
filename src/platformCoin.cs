/*
 * Looks up the "sfxCoin" audio source at start; on Player contact it plays it, sends GetCoin with
 * 1 to "manager", disables its collider so the coin counts once, plays "Get2" and destroys itself
 * 0.9 s later.
 */
using System;
using UnityEngine;

public class platformCoin : MonoBehaviour
{
	private AudioSource coinSfx;

	private void Start()
	{
		this.coinSfx = GameObject.Find("sfxCoin").GetComponent<AudioSource>();
	}

	private void OnTriggerEnter(Collider obj)
	{
		if (obj.tag == "Player")
		{
			this.coinSfx.Play();
			GameObject.Find("manager").SendMessage("GetCoin", 1);
			base.GetComponent<SphereCollider>().enabled = false;
			 base.GetComponent<Animator>().CrossFade("Get2", 0f);
			UnityEngine.Object.Destroy(base.gameObject, 0.9f);
		}
	}
}
