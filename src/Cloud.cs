using UnityEngine;

public class Cloud : MonoBehaviour
{

    private Vector3 currPos;
    int ScrollingSpeed;
    // Start is called before the first frame update
    void Start()
    {
        currPos = transform.position;
        // The speed is an integer from 1 to 3, because the upper bound of the int Range overload
        // is excluded.
        ScrollingSpeed = Random.Range(1,4);
    }

    // Update is called once per frame
    void Update()
    {
        currPos.Set(transform.position.x - Time.deltaTime * ScrollingSpeed, transform.position.y, transform.position.z);
        transform.position = currPos;
        // Scrolled objects are destroyed once they pass x = -10.
        if (transform.position.x < -10)
        {
            Destroy(gameObject);
        }
    }
}
