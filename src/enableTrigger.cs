using UnityEngine;

public class enableTrigger : MonoBehaviour
{
    GameObject thisGameObject ;
    void Start ()
    {
        // Needs at least one child; that child shows only while the player is inside.
        thisGameObject = transform.GetChild(0).gameObject;
        thisGameObject.SetActive(false);
    }

    void OnTriggerEnter (Collider obj)
    {
        if(obj.tag == "Player")
        {
            thisGameObject.SetActive(true);
        }
    }
    void OnTriggerExit (Collider obj)
    {
        if(obj.tag == "Player")
        {
            thisGameObject.SetActive(false);
        }
    }
}
