/*
 * Shares content through an Android send intent wrapped in an app chooser. ShareVideoLink arms a
 * one-shot flag and an index, and the next ShareIt call then shares the aparatUrls entry at that
 * index as text instead of a screenshot. ShareIt clears the flag after either path. The screenshot
 * path runs as a coroutine that saves the frame as a PNG under persistentDataPath and attaches it
 * with the given link. In the editor the Java calls are skipped, though the screenshot file is
 * still written.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.SceneManagement;

public class Share : MonoBehaviour
{
    private bool isProcessing = false;
    string url;
    public string[] aparatUrls;
    bool isSharingVideo;
    int currentId;

    public void ShareIt(string link)
    {
        // Kept in a field because the coroutine reads it later, after the frame has finished.
        url = link;
        if (!isSharingVideo)
        {
            StartCoroutine(this.ShareScreenshot());
        }
        else
        {
            this.ShareVideo(aparatUrls[currentId], link);
        }

        // StartCoroutine returns at the coroutine's first yield, so the flag is cleared at once on
        // both paths.
        isSharingVideo = false;
    }

    /// <summary>
    /// Only arms the next ShareIt call, and id must be a valid index into aparatUrls when that call
    /// comes.
    /// </summary>
    public void ShareVideoLink(int id)
    {
        isSharingVideo = true;
        currentId = id;
    }

    public IEnumerator ShareScreenshot()
    {
        //wait for graphics to render
        isProcessing = true;
        // ReadPixels needs the finished frame, so the capture waits for the end of the frame.
        yield return new WaitForEndOfFrame();

        //create a texture to pass to encoding
       Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);

        //put buffer into texture
        screenTexture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        //convert texture to PNG
        byte[] dataToSave = screenTexture.EncodeToPNG();
        // The texture is destroyed right after encoding, because only the PNG bytes are used from
        // here on.
        Destroy(screenTexture);

        //pass PNG to share
        string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        // The name is a timestamp to the second, so two shares within the same second write to the
        // same path.
        File.WriteAllBytes(destination, dataToSave);

        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), url);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "بازی دیرین دخت");

            intentObject.Call<AndroidJavaObject>("setType", "image/png");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // createChooser lets the user pick the receiving app; its title is a fixed string.
            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "با کدوم برنامه؟");
            currentActivity.Call("startActivity", chooser);
        }

        isProcessing = false;
    }

    public void ShareVideo(string videoLink, string shareText)
    {
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            // The link and the text travel together in EXTRA_TEXT, separated by a newline, and the
            // type is plain text.
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), videoLink + "\n" + shareText);

            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "با کدوم برنامه؟");
            currentActivity.Call("startActivity", chooser);

        }
    }
}
