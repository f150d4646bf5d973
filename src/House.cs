using UnityEngine;

public class House : MonoBehaviour
{

    private Vector3 currPos;
    public float ScrollingSpeed = 0.9f;
    // Start is called before the first frame update
    void Start()
    {
        currPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // The same drift as Cloud, using a speed that can be set per prefab.
        currPos.Set(transform.position.x - Time.deltaTime * ScrollingSpeed, transform.position.y, transform.position.z);
        transform.position = currPos;
        if (transform.position.x < -10)
        {
            Destroy(gameObject);
        }
    }
}
