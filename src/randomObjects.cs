/*
 * Keeps a random subset of this object's children active and holds the hidden ones in a list.
 * RedoOne reactivates that list, drops one more entry at random and hides the rest again, so one
 * more child stays visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class randomObjects : MonoBehaviour
{
	public int  required;

	private List<GameObject> objects = new List<GameObject>();

	/// <summary>
	/// Draws `required` random children out of the list and hides the ones left; e.g. with 5
	/// children and required 2, three end up hidden.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			this.objects.Add(base.transform.GetChild(i).gameObject);
		}
		for (int j = 0; j < this.required; j++)
		{
			int index = UnityEngine.Random.Range(0, this.objects.Count);
			this.objects.Remove(this.objects[index]);
		}
		for (int k = 0; k < this.objects.Count; k++)
		{
			this.objects[k].SetActive(false);
		}
	}

	private void RedoOne()
	{
		for (int i = 0; i < this.objects.Count; i++)
		{
			this.objects[i].SetActive(true);
		}
		int index = UnityEngine.Random.Range(0, this.objects.Count);
		this.objects.Remove(this.objects[index]);
		for (int j = 0; j < this.objects.Count; j++)
		{
			this.objects[j].SetActive(false);
		}
	}
}
