using UnityEngine;


public class gameManager : MonoBehaviour {



	/// <summary>
	/// Only holds the uiLeader reference; Start and Update are empty.
	/// </summary>
	public GameObject uiLeader;


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	

	}


}
