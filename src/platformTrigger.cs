/*
 * Turns its own box collider off when a Player-tagged collider enters and back on when a
 * Player-tagged collider exits.
 */
using UnityEngine;

public class platformTrigger : MonoBehaviour
{
	private void Start()
	{
	}

	private void OnTriggerEnter(Collider obj)
	{
		if (obj.tag == "Player")
		{
			base.GetComponent<BoxCollider>().enabled = false;
		}
	}

	private void OnTriggerExit(Collider obj)
	{
		if (obj.tag == "Player")
		{
			base.GetComponent<BoxCollider>().enabled = true;
		}
	}
}
