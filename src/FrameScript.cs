using UnityEngine;

/// <summary>
/// The frame of the pose match. Events of its "move" clip call ItsNear when it reaches the
/// character and StartEvent when it touches it; both are handed on to the controller. When Break
/// is set the frame breaks (its Animator) and Break is cleared.
/// </summary>
public class FrameScript : MonoBehaviour
{
    public bool Break;

    void Update()
    {
        if (Break)
        {
            GetComponent<Animator>().SetTrigger("break");
            Break = false;
        }
    }

    public void ItsNear()
    {
        FindObjectOfType<YogaWorldController>().ItsNear();
    }

    public void StartEvent()
    {
        FindObjectOfType<YogaWorldController>().StartEvent();
    }
}
