/*
 * When randomPos is set, places the object at a random X in one of two ranges. When a collider
 * tagged Player enters its trigger, it disables its box collider, plays the fly animation, moves
 * along dir each frame, and deactivates itself ten seconds later.
 */
using System;
using UnityEngine;

public class kabootarChah : MonoBehaviour
{
    public Vector2 dir;
    public bool canFly;
    public bool randomPos;
    void Start()
    {
        if (randomPos)
        {
            // The integer Range excludes its maximum, so id is 1 or 2 with equal chance, and X
            // then comes from −61 to 20 or from 45 to 105.
            int id = UnityEngine.Random.Range(1, 3);
            if (id == 1)
            {
                transform.position = new Vector3(UnityEngine.Random.Range(-61, 21), transform.position.y, transform.position.z);
            }
            else
            {
                transform.position = new Vector3(UnityEngine.Random.Range(45, 106), transform.position.y, transform.position.z);
            }

        }
    }

    private void OnTriggerEnter(Collider obj)
    {
        if (obj.tag == "Player")
        {
            GetComponent<BoxCollider>().enabled = false;
            canFly = true;
            GetComponent<Animator>().CrossFade("fly", 0.5f);
            Invoke("DeActive", 10);
        }
    }

    void Update()
    {
        if (canFly)
        {
            transform.Translate(dir * Time.deltaTime);

        }
    }

    void DeActive()
    {
        this.gameObject.SetActive(false);
    }
}
