/*
 * Places the object at a random x in one of two ranges at start. When any collider enters its
 * trigger, it sets its scale sign and points dir.x away from the player. A Player contact then
 * makes it fly along dir for 1 to 3 seconds, after which DeActive lets it be triggered again.
 */
using UnityEngine;

public class morghMap : MonoBehaviour
{
    public bool canFly;
    public Vector2 dir;
    public Transform player;
    void Start()
    {
        // Integer Random.Range excludes the upper bound, so rand is 1 or 2, and the x ranges below
        // are -31 to 20 and 45 to 105.
        int rand = Random.Range(1, 3);

        if (rand == 1)
        {
            transform.position = new Vector3(Random.Range(-31, 21), transform.position.y, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(Random.Range(45, 106), transform.position.y, transform.position.z);
        }
        
    }

    void OnTriggerEnter(Collider obj)
    {
            // This runs for every entering collider, not only the player; when the two x values
            // are equal, scale and dir stay as they were.
            if (player.position.x > transform.position.x)
            {
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                dir.x = Mathf.Abs(dir.x) * -1;
            }
            else if (player.position.x < transform.position.x)
            {
                transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * -1,transform.localScale.y,transform.localScale.z);
                dir.x = Mathf.Abs(dir.x);
            }
                

        if (obj.tag == "Player")
        {
            // Disabling the BoxCollider stops further triggers while flying, and DeActive
            // re-enables it.
            GetComponent<BoxCollider>().enabled = false;
            canFly = true;
            GetComponent<Animator>().CrossFade("fly", 0f);

            // The integer overload gives a delay of 1, 2 or 3 seconds.
            Invoke("DeActive", Random.Range(1, 4));
            
        }

        if(GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().Play();
        }

    }

    // Update is called once per frame
    void Update()
    {
        // dir is in units per second, and Translate moves in local space by default.
        if (canFly) transform.Translate(dir*Time.deltaTime);
    }

    private void DeActive()
    {
        GetComponent<BoxCollider>().enabled = true;
        canFly = false;
        GetComponent<Animator>().CrossFade("idel", 0.5f);
    }

}
