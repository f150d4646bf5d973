/*
 * Toggles a Spine animation with taps and raises a bone while the object is held. A press
 * schedules hold after 0.3 seconds, and if the press is still down by then, it counts as holding.
 * Update moves ab_bone's Y toward 5 while holding, and back toward 1.2 otherwise, at 5 units per
 * second.
 */
using UnityEngine;

public class manFavare : MonoBehaviour
{

    public bool isStopped = false;
    Spine.Bone fBone;
    public bool isMouseDown = false, isHolding = false;

    void Start()
    {
        fBone = GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone("ab_bone");

    }

    void OnMouseDown()
    {
        // Cancelling first keeps a quick second press from leaving two timers running.
        CancelInvoke("hold");
        Invoke("hold", 0.3f);
        isMouseDown = true;

    }

    void OnMouseUp()
    {

        isMouseDown = false;
        // A release after a hold only ends the hold, while short taps alternate between the start
        // and end animations.
        if (isStopped && !isHolding)
        {
            fBone.Y = 1.2f;
            GetComponent<Animator>().CrossFade("start", 0);
            isStopped = false;
        }
        else if (!isStopped && !isHolding)
        {
            if (!isHolding)
            {
                GetComponent<Animator>().CrossFade("end", 0);
            }
            isStopped = true;
        }
        isHolding = false;
    }

    void hold()
    {

        if (isMouseDown)
        {
            isHolding = true;
        }
    }

    void Update()
    {
        if (isHolding && fBone.Y < 5)
        {
            fBone.Y += 5 * Time.deltaTime;
        }

        if (!isHolding && fBone.Y > 1.2f)
        {
            fBone.Y -= 5 * Time.deltaTime;
        }
    }
}
