/*
 * Trigger zone that tells mapManager which room the player stands in and shows the enter button,
 * plus an optional popup with a description. Leaving the zone or pressing Close hides them again.
 * currentRoom is not cleared, so it keeps the last zone entered.
 */
using UnityEngine;
using UnityEngine.UI;

public class mapRoom : MonoBehaviour {

	public string currentRoom;
	public mapManager manager;
	public GameObject popUp;
	public Text descText;
	public string desc;

	void Start () 
	{
		
	}

	void OnTriggerEnter(Collider obj)
	{
		if(obj.tag == "Player")
		{
			manager.currentRoom = currentRoom;
			manager.ShowButtonEnter();

			if(popUp)
			{
				popUp.SetActive(true);
				descText.text = desc;
			}
		}
	}

	void OnTriggerExit(Collider obj)
	{
		if(obj.tag == "Player")
		{
			Debug.Log("exit");
			manager.HideButtonEnter();
			if(popUp)
			{
				popUp.SetActive(false);
			}
		}
	}

	public void Close()
	{
		Debug.Log("exit");
		manager.HideButtonEnter();
		if(popUp)
		{
			popUp.SetActive(false);
		}
	}
}
