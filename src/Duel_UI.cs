/*
 * Handles the duel's card buttons and scene changes. Each SelectKard call copies the chosen
 * button's sprite into the next of three panel slots and records the card in Ctrl.P1_Item. The
 * third pick hides the buttons and tells Ctrl to start the fight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Spine;

public class Duel_UI : MonoBehaviour
{

	public Duel_Ctrl Ctrl;
	public Transform Panel;
	public Transform Btns;
	public AudioClip Btn_S;

	public void SelectKard (int Ind)
	{
		Ctrl.SendMessage("Play_Sound",Btn_S);

		if (Ctrl.Item_ind < 3)
		{
			Panel.GetChild(Ctrl.Item_ind + 3).GetComponent<Image>().sprite = Btns.GetChild(Ind).GetChild(0).GetComponent<Image>().sprite;
			Panel.GetChild(Ctrl.Item_ind +3).gameObject.SetActive(true);
			Ctrl.P1_Item[Ctrl.Item_ind] = Ind;
			Ctrl.Item_ind++;
		}

		if (Ctrl.Item_ind == 3)
		{
			Btns.gameObject.SetActive(false);
			Ctrl.SendMessage("init_Fight");
		}

	}

	/// <summary>
	/// Room 0 reloads Duel and room 1 loads Menu; any other value does nothing.
	/// </summary>
	public void GotoRoom (int Room)
	{
		switch (Room)
		{
		case 0:
			SceneManager.LoadScene("Duel");
			break;
		case 1:
			SceneManager.LoadScene("Menu");
			break;
		}
	}
}
