/*
 * Slides the object left every frame at ScrollingSpeed units per second until finished is set. For
 * Ground and Mountains pieces, the physics step asks the shared controller to spawn the next piece
 * once x drops below zero. It then destroys the piece past x = -22.
 */
using UnityEngine;

public class SpriteScroller : MonoBehaviour
{
    public NaEmdadiController controller;

    public float ScrollingSpeed = 1.0f;
    public ObjectType objectType;

    private bool StopMoving;

    private bool nextObjectSpawned;

    public bool finished = false;

    public enum ObjectType
    {
        Ground,
        Cloud,
        Mountains
    };

    private Vector3 currPos, nextPos;

    private void Start()
    {
        // The lookup replaces any inspector value, so the controller must be present in the scene
        // before FixedUpdate calls into it.
        controller = FindObjectOfType<NaEmdadiController>();
        currPos = transform.position;
        nextPos = new Vector3(transform.position.x + 10f, transform.position.y, transform.position.z);
    }

    void Update()
    {
        if (!finished)
        {
            // At speed 1 and a 0.02 s frame, x falls by 0.02 while y and z stay unchanged.
            currPos.Set(transform.position.x - Time.deltaTime * ScrollingSpeed, transform.position.y, transform.position.z);
            transform.position = currPos;
        }
    }

    private void FixedUpdate()
    {
        if (objectType == ObjectType.Ground)
        {
            // Spawn the next ground once this one passes the centre
            if (transform.position.x < 0f && !nextObjectSpawned)
            {
                // The flag is set before spawning so that later steps with x still below zero
                // spawn nothing more.
                nextObjectSpawned = true;
                controller.SpawnGround();
            }

            if (!StopMoving)
            {
                // If the ground goes off screen
                if (transform.position.x < -22f)
                {
                    // Destroy is deferred, so the flag stops a further fixed step in the same
                    // frame from calling it again.
                    StopMoving = true;
                    Destroy(gameObject);
                }
            }
        }

        if (objectType == ObjectType.Mountains)
        {
            // Spawn the next mountain once this one passes the centre
            if (transform.position.x < 0f && !nextObjectSpawned)
            {
                nextObjectSpawned = true;
                controller.SpawnMountain();

            }

            if (!StopMoving)
            {
                // If the mountain goes off screen
                if (transform.position.x < -22f)
                {
                    StopMoving = true;
                    Destroy(gameObject);
                }
            }
        }
    }
}
