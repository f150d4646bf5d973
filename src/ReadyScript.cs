using System;
using System.Collections.Generic;
using UnityEngine;

public class ReadyScript : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}


	public void StartGame()
	{
		FindObjectOfType<PiazKhoriController>().startGame();
		gameObject.SetActive(false);
	}

	public void Shake()
	{
		StartCoroutine(CameraShake());
	}

	// "DoShake" is what the map's and the well's scripts send to "Main Camera".
	public void DoShake()
	{
		Shake();
	}
	System.Collections.IEnumerator CameraShake()
	{
		float elapsed = 0.0f;
		float duration = 0.5f;

		Vector3 originalCamPos = Camera.main.transform.position;

		while (elapsed < duration)

		{

			elapsed += Time.deltaTime;

			float percentComplete = elapsed / duration;
			// damper stays 1 for the first 75% of the shake, then falls to 0. At 87.5%, 4*0.875-3
			// = 0.5, so offsets reach at most 0.1.
			float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

			// map value to [-1, 1]
			float x = UnityEngine.Random.value * 2.0f - 1.0f;
			float y = UnityEngine.Random.value * 2.0f - 1.0f;
			x *= 0.2f * damper;
			y *= 0.2f * damper;

			Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

			yield return null;

		}
		// Restores the captured position so no offset remains.
		Camera.main.transform.position = originalCamPos;
	}
}
