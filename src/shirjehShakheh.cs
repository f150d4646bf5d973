/*
 * At Start it shifts the object's local position by the difference of two random draws, so it
 * stays near its placed spot. Objects marked isDerakht move vertically by between -2 and 2, for
 * example 2 × 0.7 − 2 × 0.2 = +1.0. Objects marked isKooh move horizontally by between -1 and 1,
 * and isDerakht wins when both are set.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ArabicSupport;

public class shirjehShakheh : MonoBehaviour
{
    public bool isDerakht;
    public bool isKooh;

    void Start()
    {
        if(isDerakht)
        {
            transform.localPosition += new Vector3(0,Random.value*2,0);
            transform.localPosition -= new Vector3(0,Random.value*2,0);
        }
        else if(isKooh)
        {
            transform.localPosition += new Vector3(Random.value*1,0,0);
            transform.localPosition -= new Vector3(Random.value*1,0,0);
        }
    }
}
