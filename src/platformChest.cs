/*
 * When a Player-tagged collider enters, sends GetCoin with 30 to "manager" and disables the sphere
 * collider so the chest pays once. It then plays "open", shakes "Main Camera" after 0.5 s and
 * destroys itself after 3 s.
 */
using System;
using UnityEngine;

public class platformChest : MonoBehaviour
{
	private void OnTriggerEnter(Collider obj)
	{
		if (obj.tag == "Player")
		{
			GameObject.Find("manager").SendMessage("GetCoin", 30);
			base.GetComponent<SphereCollider>().enabled = false;
			base.GetComponent<Animator>().CrossFade("open", 0f);
			base.Invoke("Destroy", 3f);
			base.Invoke("Shake", 0.5f);
		}
	}

	private void Destroy()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Shake()
	{
		GameObject.Find("Main Camera").SendMessage("DoShake");
	}
}
