/*
 * Slides left at speed units per second and destroys itself after destroyDelay seconds. On hitting
 * the player it shakes the main camera and is destroyed at once.
 */
using UnityEngine;

public class bulletPlatform : MonoBehaviour
{
    public float speed;
    public int destroyDelay;
    void Start ()
    {
        Destroy(gameObject,destroyDelay);
    }
    
    void Update ()
    {
        transform.Translate(Vector2.left*speed*Time.deltaTime);
    }
    void OnTriggerEnter (Collider obj)
    {
        if(obj.tag == "Player")
        {
            GameObject.Find("Main Camera").SendMessage("DoShake");
            Destroy(gameObject);
        }
    }
}
