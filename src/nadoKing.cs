/*
 * StartPull enables pulling on the assigned norunMain and then calls its PullAnim.
 */
using UnityEngine;

public class nadoKing : MonoBehaviour {

    public norunMain nadoManager;

    // Use this for initialization
    void Start () {
		
	}
	
    public void StartPull()
    {
        nadoManager.canPull = true;
        nadoManager.PullAnim();
    }
}
