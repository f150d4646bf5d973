using UnityEngine;

public class Obstacle : MonoBehaviour
{

    private Vector3 currPos;
    public float ScrollingSpeed = 0.9f;
    private bool stopMoving;
    // Start is called before the first frame update
    void Start()
    {
        currPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (!stopMoving)
        {
            // The same drift as the other scrollers; Stop freezes the movement but the x < -10
            // cleanup still runs.
            currPos.Set(transform.position.x - Time.deltaTime * ScrollingSpeed, transform.position.y, transform.position.z);
            transform.position = currPos;
        }
        if (transform.position.x < -10)
        {
            Destroy(gameObject);
        }
    }

    public void Stop()
    {
        stopMoving = true;
    }
}
