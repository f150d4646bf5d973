/*
 * On start, plays the animator state named animName straight away, with a zero-length cross-fade.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0067
#pragma warning disable 0618

public class mainAnimPlayer : MonoBehaviour
{
    public string animName;

    void Start()
    {
        GetComponent<Animator>().CrossFade(animName,0);
    }

}
