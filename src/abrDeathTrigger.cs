/*
 * On player contact, it stops the camera follow and adds the run's collected coins to the saved
 * total. It also reports those coins as a resource event and, three seconds later, hands off to
 * the map scene.
 */
using UnityEngine;

public class abrDeathTrigger : MonoBehaviour
{
    public SmoothFollow2D camFollow;

    void Start ()
    {
    }

    void OnTriggerEnter (Collider obj)
    {
        if(obj.tag == "Player")
        {
            camFollow.enabled = false;
            Invoke("GotoMap",3);
            // This adds to the stored coin count rather than overwriting it.
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + FindObjectOfType<mapManager>().collectedCoins);
            GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", FindObjectOfType<mapManager>().collectedCoins, "collect", "cave");
        }
    }
    void GotoMap()
    {
        mapManager.cameFromAbr = true;
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName","M_Map");
    }
}
