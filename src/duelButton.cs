/*
 * Holds a duel button's sprite id and its position in its side's button array.
 */
using UnityEngine;

public class duelButton : MonoBehaviour
{
	public int id;

	public int index;

	private void Start()
	{
	}
}
