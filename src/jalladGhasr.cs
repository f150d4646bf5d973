/*
 * Runs an enemy that always turns toward the player and plays a timed hit sequence when the player
 * enters its trigger. It freezes the controller and places the player seven units to the side the
 * enemy faces. After one second either the coin animation or the camera shake starts, and at two
 * seconds EndZarbe nudges the player away and lets it move again. With coinAnim set, the shake
 * also sends GetCoin -10 to the manager object. With isChah set, the enemy plays a death
 * animation, disables its collider and, two seconds later, sends RedoOne to its parent.
 */
using UnityEngine;

public class jalladGhasr : MonoBehaviour
{
    public SidescrollControl2 controller;
    public Animator coinAnim;
    public bool isChah, isGhasr;
    public AudioClip[] akhClips;
    // Use this for initialization
    void Start()
    {
        if (isGhasr)
        {
            GetComponent<Animator>().CrossFade("idel4", 0);
        }
    }
    void OnTriggerEnter(Collider obj)
    {
        if (obj.tag == "Player")
        {
            GetComponent<Animator>().CrossFade("zarbe_zadan2", 0);

            controller.isL = false;
            controller.isR = false;
            controller.canMove = false;
            controller.isChatr = false;
            controller.gameObject.transform.GetChild(myBacktory.myChar).GetComponent<Animator>().CrossFade("zarbe_khordan3", 0);
            // Update keeps y at 0 while the player is to the left and at 180 otherwise, so 0 means
            // the player goes 7 units to the left.
            if (transform.eulerAngles.y == 0)
            {
                controller.transform.position = new Vector3(transform.position.x - 7, transform.position.y, controller.transform.position.z);
            }
            else
            {
                controller.transform.position = new Vector3(transform.position.x + 7, transform.position.y, controller.transform.position.z);

            }

            if (coinAnim)
            {
                Invoke("coins", 1);
            }
            else
            {
                Invoke("CameraShake", 1.7f);
            }
            Invoke("EndZarbe", 2f);
        }
    }
    void coins()
    {
        coinAnim.transform.position = controller.transform.position;
        coinAnim.gameObject.SetActive(true);
        coinAnim.CrossFade("zarbe", 0);
        Invoke("endCoins", 1.7f);
        Invoke("CameraShake", 0.7f);
    }
    void endCoins()
    {
        coinAnim.gameObject.SetActive(false);
    }
    void CameraShake()
    {
        GameObject.Find("Main Camera").SendMessage("DoShake");

        if (coinAnim)
        {
            GameObject.Find("manager").SendMessage("GetCoin", -10);
        }

        // Without login the AudioSource keeps its own clip; otherwise the clip is picked by
        // myBacktory.myChar, which must lie within akhClips.
        if (myBacktory.isLogin)
        {
            GetComponent<AudioSource>().clip = akhClips[myBacktory.myChar];
        }

        GetComponent<AudioSource>().Play();
    }
    public void EndZarbe()
    {
        // Moves the player one more unit away from the enemy, on the same side chosen in
        // OnTriggerEnter.
        if (transform.eulerAngles.y == 0)
        {
            controller.transform.localPosition -= new Vector3(1, 0, 0);
        }
        else
        {
            controller.transform.localPosition -= new Vector3(-1, 0, 0);
        }
        controller.canMove = true;
        if (isChah)
        {
            GetComponent<Animator>().CrossFade("dood_shodan", 0);
            GetComponent<BoxCollider>().enabled = false;
            Invoke("reset", 2);
        }
    }
    void reset()
    {
        transform.parent.SendMessage("RedoOne");
    }
    // Update is called once per frame
    void Update()
    {
        if (controller.transform.position.x < transform.position.x)
        {
            transform.eulerAngles = new Vector3(0, 0, 0);
        }
        else
        {
            transform.eulerAngles = new Vector3(0, 180, 0);

        }
    }
}
