/*
 * Moves this object toward target each frame in x and y only, faster the farther away it is, then
 * eases it there with a Lerp plus offset; nothing moves while target is unset.
 */
using UnityEngine;

public class SmoothFollow2D : MonoBehaviour
{

    public float interpVelocity;
    public float minDistance;

    public float followDistance;


    public GameObject target;
    public Vector3 offset;
    Vector3 targetPos;

    // Use this for initialization
    void Start()
    {
        targetPos = transform.position;
    }

    void Update()
    {
        if (target)
        {
            Vector3 posNoZ = transform.position;
            posNoZ.z = target.transform.position.z;

            Vector3 targetDirection = (target.transform.position - posNoZ);

            // Speed is five times the planar distance, so a target 2 units away gives 10 units per
            // second before the Lerp.
            interpVelocity = targetDirection.magnitude * 5;

            targetPos = transform.position + (targetDirection.normalized * interpVelocity * Time.deltaTime);


            // Covers 55% of the remaining gap to targetPos plus offset on every frame, whatever
            // deltaTime is.
            transform.position = Vector3.Lerp(transform.position, targetPos + offset, 0.55f);
        }
    }
}
