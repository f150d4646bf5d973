/*
 * Shows its first child while a Player-tagged collider is inside the trigger and hides it again on
 * exit; the child starts hidden.
 */
using UnityEngine;

public class enableTrigger : MonoBehaviour
{
    GameObject child ;
    void Start ()
    {
        child = transform.GetChild(0).gameObject;
        child.SetActive(false);
    }

    void OnTriggerEnter (Collider obj)
    {
        if(obj.tag == "Player")
        {
            child.SetActive(true);
        }
    }
    void OnTriggerExit (Collider obj)
    {
        if(obj.tag == "Player")
        {
            child.SetActive(false);
        }
    }
}
