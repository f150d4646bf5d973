/*
 * When the player enters this trigger, the object sinks and then springs partly back over
 * successive frames, as a one-shot dip.
 */
using UnityEngine;
using System.Collections;

public class abrBounce : MonoBehaviour
{
    public GameObject effect;

    void Start ()
    {
    }

    void OnTriggerEnter (Collider obj)
    {
        // Only colliders tagged Player start the bounce. Each entry starts its own coroutine, so
        // overlapping entries add their offsets together.
        if(obj.tag == "Player")
        {
            StartCoroutine(Bounce());
        }
    }
    IEnumerator Bounce()
    {
        // Each step waits for the end of a frame, so one offset lands per frame. Ten steps of -0.1
        // are followed by four of +0.1, which leaves the object 0.6 units below where it started.
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,-0.1f,0);        
        yield return new WaitForEndOfFrame();
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,-0.1f,0);        
        yield return new WaitForEndOfFrame();
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,-0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,+0.1f,0);
        yield return new WaitForEndOfFrame();        
        transform.position += new Vector3(0,+0.1f,0);
        yield return new WaitForEndOfFrame();
        transform.position += new Vector3(0,+0.1f,0);
        yield return new WaitForEndOfFrame();
        transform.position += new Vector3(0,+0.1f,0);
    }
}
