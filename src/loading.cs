/*
 * Shows a loading page and hides it automatically ten seconds later, unless Hide is called sooner.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0067
#pragma warning disable 0618

public class loading : MonoBehaviour
{
    public GameObject loadingPage;

    public void Show(){
        loadingPage.SetActive(true);
        Invoke("Hide",10);
    }
     public void Hide(){
        loadingPage.SetActive(false);
    }
}
