/*
 * Downloads an image from a URL while a loading page is shown. On success it puts the image into
 * img as a sprite; on an error it only logs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class loadRewardimg : MonoBehaviour
{
    public Image img;
    public GameObject loadingPage;
    void Start()
    {

    }

    public void StartLoad(string url)
    {
        StartCoroutine(LoadImage(url));
    }

    IEnumerator LoadImage(string url)
    {
        Debug.Log("LoadImage..."+url);

        loadingPage.SetActive(true);
        // Appending the current ticks as a time query makes each URL unique, so a cached copy is
        // not reused; this expects the URL to have no query yet.
        WWW www = new WWW(""+url+"?time=" + System.DateTime.Now.Ticks);

        Debug.Log(www.progress);


        yield return www;


        loadingPage.SetActive(false);
        if (www.error == null)
        {
            Debug.Log("ok");
            Texture2D texture = www.texture;
            // The pivot is at the bottom-left, with one pixel per unit.
            img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0), 1);
         
        }
        else
        {
            Debug.Log("error");
        }
    }

}
