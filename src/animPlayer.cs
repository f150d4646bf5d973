using UnityEngine;

/// <summary>
/// Plays animName at Start with no blend; it must name an Animator state.
/// </summary>
public class animPlayer : MonoBehaviour
{
    public string animName;
    // Start is called before the first frame update
    void Start()
    {
        this.GetComponent<Animator>().CrossFade(animName, 0);
    }
}
