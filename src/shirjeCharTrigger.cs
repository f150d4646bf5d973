/*
 * When anything enters this 3D trigger, it plays the death state at once and clears the manager's
 * falling, camera-descent and character-movement flags, which ends the fall and the steering.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ArabicSupport;

public class shirjeCharTrigger : MonoBehaviour
{
    public shirjeh manager;


    void Start()
    {
        
    }

    private void OnTriggerEnter(Collider obj)
    {
        Debug.Log(obj.name);
        GetComponent<Animator>().CrossFade("death",0);
        manager.isFalling = false;
        manager.canMoveCamDown = false;
        manager.canMoveChar = false;
    }
}
