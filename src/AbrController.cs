/*
 * Drives the attached Animator's "speed" float in an endless coroutine, setting a new random value
 * between 0.1 and 0.8 every five seconds.
 */
using UnityEngine;
using System.Collections;
public class AbrController : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(Controller());
    }
    IEnumerator Controller()
    {
        WaitForSeconds wfs = new WaitForSeconds(5);
        Animator animator = GetComponent<Animator>();
        while (true)
        {
            animator.SetFloat("speed", Random.Range(0.1f, .8f));
            yield return wfs;
        }
    }
    void Update()
    {
        
    }
}
