/*
 * Provides two parameterless methods that set and clear motakka.isAngry, which ButtonL checks
 * before counting a tap.
 */
using UnityEngine;

public class motakkhaGirl : MonoBehaviour {
    public motakka motakka;
    // Use this for initialization
    void Start () {
		
	}
	
    void StartAngry()
    {
        motakka.isAngry = true;
    }
    void EndAngry()
    {
        motakka.isAngry = false;
    }
}
