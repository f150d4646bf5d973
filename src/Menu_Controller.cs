/*
 * Plays intro.mp4 full screen and then clears StaticVars.intro, so later menu loads skip it while
 * the flag stays false.
 */
using UnityEngine;

public class Menu_Controller : MonoBehaviour
{
	void Start ()
	{
		if( StaticVars.intro)
		{
			Handheld.PlayFullScreenMovie ("intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
			StaticVars.intro = false;
		}
	}
}
