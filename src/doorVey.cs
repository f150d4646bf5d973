/*
 * Shows enterButton while a collider tagged Player is inside this 3D trigger and hides it again
 * when that collider leaves.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ArabicSupport;

public class doorVey : MonoBehaviour
{
    public GameObject enterButton;
    void Start()
    {
        
    }

    private void OnTriggerEnter(Collider obj)
    {
        if(obj.tag == "Player")
        {
            enterButton.SetActive(true);
        }
    }

    private void OnTriggerExit(Collider obj)
    {
        if(obj.tag == "Player")
        {
            enterButton.SetActive(false);
        }
    }
}
