/*
 * While the player is logged in, requests a web page every five seconds to detect a lost
 * connection. A failed request clears myBacktory.isLogin and shows noConnectionUI. Retry restarts
 * the checks with retryUI shown, and ReturnHome loads the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class connectionChecker : MonoBehaviour
{


    public GameObject noConnectionUI;
    public GameObject retryUI;

    public static bool isRetrying;
    void Start()
    {
        if(myBacktory.isLogin)
            StartCoroutine(ConnectionChek());
    }

    IEnumerator ConnectionChek()
    {
        WWW www = new WWW("http://www.google.com/");
        yield return www;

        if (www.error == null)
        {
            retryUI.SetActive(false);

            // Each success starts the next check, so the chain ends at the first failure until
            // Retry starts it again.
            yield return new WaitForSeconds(5);
            StartCoroutine(ConnectionChek());
        }
        else
        {
            myBacktory.isLogin = false;
            retryUI.SetActive(false);
            Debug.Log("connection error");
            noConnectionUI.SetActive(true);
        }
    }

    public void Retry()
    {
        noConnectionUI.SetActive(false);
        retryUI.SetActive(true);

        StartCoroutine(ConnectionChek());
    }

    public void ReturnHome()
    {
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "m_main"); ;
    }
}
