/*
 * Fetches a remote text file at start, and when its flag field is 1, enables this object's sprite
 * and collider and stores a weekly game id and leaderboard id in statics. Start resets weekGameId
 * to 100 before the request, so it stays 100 unless the fetch succeeds with the flag set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Backtory.Core.Public;

public class weeklyGame : MonoBehaviour {
    public static string weekLbId;
    public static bool isWeekly;
    public static int weekGameId;
    public GameObject statue;
    private string currentLevel;
    public mapManager manager;

    public GameObject[] cupIcons;
    public SpriteRenderer[] ghabSprites;
    public Sprite goldenSprite;
    // Use this for initialization
    void Start () {
        weekGameId =  100;
        StartCoroutine(CheckWeek());
    }

 

    IEnumerator CheckWeek() {
        Debug.Log("CheckWeek");
        // The tick count changes on every call, so caches do not return an old copy.
        WWW www = new WWW("http://storage.backtory.com/dirindirin/week.txt?time=" + System.DateTime.Now.Ticks);

            yield return www;
        if (www.error == null)
        {
            Debug.Log(www.text);
            // Fields are split on '&'; index 1 is the flag, 2 the game id and 3 the leaderboard
            // id, so the text needs at least four fields when the flag is 1.
            string[] fields = www.text.Split(new string[] { "&" }, System.StringSplitOptions.None);

            if (int.Parse(fields[1]) == 1)
            {
                gameObject.GetComponent<SpriteRenderer>().enabled = true;
                gameObject.GetComponent<BoxCollider>().enabled = true;
                weekGameId = int.Parse(fields[2]);
                weekLbId = fields[3];
            }
        }else
        {
            Debug.Log(www.error);
        }
    }

    void OnTriggerEnter(Collider obj)
    {
           if (obj.tag == "Player")
           {
           
           }
    }

    void OnTriggerExit(Collider obj)
    {
           if (obj.tag == "Player")
           {
           
           }
    }
}
