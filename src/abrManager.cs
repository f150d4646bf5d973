/*
 * Takes the Animator of the child that matches the chosen character index and plays its entry
 * animation. After 1.5 seconds it plays that character's wake clip, and from 3 seconds on it
 * widens the camera's field of view.
 */
using UnityEngine;

public class abrManager : MonoBehaviour
{
    public Animator charAnim;
    public Transform chars;
    public Camera camera;
    bool camStart;

    public AudioClip[] wakeClips;

    void Start ()
    {
        charAnim = chars.GetChild(myBacktory.myChar).GetComponent<Animator>();
        charAnim.CrossFade("die_rooh_in",0);
        Invoke("camZoomOut",3);
        Invoke("PlayWakeSound",1.5f);
    }
    void PlayWakeSound()
    {
        GetComponent<AudioSource>().clip = wakeClips[myBacktory.myChar];
        GetComponent<AudioSource>().Play();
    }
    void camZoomOut()
    {
        camStart = true;
    }
    public void Exit()
    {
        mapManager.cameFromAbr = true;
        GameObject.Find("manager").SendMessage("SaveCoins");
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName","M_Map");
    }
    
    void Update ()
    {
	    // The field of view grows by 50 degrees per second until it reaches 80; the last frame can
	    // overshoot slightly.
	    if(camStart && camera.fieldOfView < 80)
        {
            camera.fieldOfView += 50*Time.deltaTime;
        }
    }
}
