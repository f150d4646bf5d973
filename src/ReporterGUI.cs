/*
 * Forwards each OnGUI call to the Reporter component on the same object, which is found once in
 * Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour 
{
	private Reporter reporter;	
	// Initialization
	void Awake () 
	{
		reporter = this.gameObject.GetComponent<Reporter>();
	}
	void OnGUI()
	{
		reporter.OnGUIDraw();
	}
}
