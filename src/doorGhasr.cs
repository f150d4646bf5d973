/*
 * Plays the door's open animation and shows the enter button when the player enters the trigger.
 * On exit it plays the close animation and hides the button.
 */
using UnityEngine;

public class doorGhasr : MonoBehaviour
{
    public GameObject enterButton;
    // Start is called before the first frame update
    bool exited;
    void Start()
    {
        
    }
    void OnTriggerEnter(Collider obj)
    {

        if (obj.tag == "Player" && exited)
        {

            GetComponent<Animator>().CrossFade("doorGhasrOpen", 0);
            enterButton.SetActive(true);

        }

    }

    void OnTriggerExit(Collider obj)
    {

        if (obj.tag == "Player")
        {
            if (exited)
            {

                GetComponent<Animator>().CrossFade("doorGhasrClose", 0);

            }
            
            enterButton.SetActive(false);
            exited = true;

        }

    }


}
