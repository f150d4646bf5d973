/*
 * When this animator state is entered, sets P1_ready or P2_ready on the Controller object's
 * Duel_Ctrl, depending on Player1.
 */
using UnityEngine;


public class Anim : StateMachineBehaviour 
{
	Duel_Ctrl Ctrl;

	public bool Player1;
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Ctrl = GameObject.Find("Controller").GetComponent<Duel_Ctrl>();

		if(Player1)
		{Ctrl.P1_ready = true;}
		else
		{Ctrl.P2_ready = true;}
	}

}
