/*
 * Tells mapManager, through a static flag set at Start, that the player came from here. When a
 * collider tagged Player enters, it plays a book-opening sit animation and disables its own box
 * collider so the trigger fires once. It plays audio after 3 seconds and shows the book and two
 * panels after 5. CloseBook plays the closing state and hides all three objects.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ArabicSupport;

public class veyVey : MonoBehaviour
{
    public GameObject book;

    public GameObject bookPanel;
    public GameObject bookPanel2;
    void Start()
    {
        mapManager.cameFromVey = true;
    }

    private void OnTriggerEnter(Collider obj)
    {
        if(obj.tag == "Player")
        {
            GetComponent<Animator>().CrossFade("neshaste_ketabbaz",0f);
            GetComponent<BoxCollider>().enabled = false;
            // Invoke finds methods by name, so these strings must match OpenBook and PlayAudio
            // exactly.
            Invoke("OpenBook",5);
            Invoke("PlayAudio",3);
        }
    }

    void PlayAudio()
    {
        GetComponent<AudioSource>().Play();
    }

    private void OnTriggerExit(Collider obj)
    {
        if(obj.tag == "Player")
        {
        }
    }

    void OpenBook() 
    {
        book.SetActive(true);
        bookPanel.SetActive(true);
        bookPanel2.SetActive(true);
    }

    public void CloseBook() 
    {
        GetComponent<Animator>().CrossFade("neshaste_ketabkhab",0f);
        book.SetActive(false);
        bookPanel.SetActive(false);
        bookPanel2.SetActive(false);
    }

    void DisableAnimation()
    {
        book.GetComponent<Animator>().enabled = false;
    }

}
