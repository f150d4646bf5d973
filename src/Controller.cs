/*
 * Steps two character animators through integer State values and tells the Circle object which
 * round to show. Win and Lose set fixed end states 4 and 3.
 */
using UnityEngine;

public class Controller : MonoBehaviour {

	public Animator Char1_Anim;
	public Animator Char2_Anim;
	public GameObject Circle;
	int ind; 
	

	void StartEvent()
	{
		Char1_Anim.SetInteger("State", 1);
		Char2_Anim.SetInteger("State", 1);
	}

	void Event()
	{
		Circle.SendMessage("Action", ind);
		// State is set from ind before ind increments, so the first Event sends Action 0 and sets
		// State 1.
		Char1_Anim.SetInteger("State", ind+1);
		Char2_Anim.SetInteger("State", ind+1);
		ind ++;
	}

	void Win()
	{
		Char1_Anim.SetInteger("State", 4);
		Char2_Anim.SetInteger("State", 3);
	}

	void Lose()
	{
		Char1_Anim.SetInteger("State", 3);
		Char2_Anim.SetInteger("State", 4);
	}

}
