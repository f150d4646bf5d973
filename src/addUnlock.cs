/*
 * Shows the assigned button while a collider tagged Player is inside this trigger, and hides it
 * again when that collider leaves.
 */
using UnityEngine;


public class addUnlock : MonoBehaviour
{
    public GameObject button;
    // Use this for initialization
    void Start()
    {

    }

    private void OnTriggerEnter(Collider obj)
    {
        if (obj.tag == "Player")
        {
            button.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider obj)
    {
        if (obj.tag == "Player")
        {
            button.SetActive(false);
        }
    }
}
