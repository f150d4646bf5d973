using UnityEngine;

/// <summary>
/// The frame of the pose match. An event of its "move" clip calls ItsNear when it reaches the
/// character; when Break is set the frame breaks (its Animator) and Break is cleared.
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
}
