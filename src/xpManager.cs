/*
 * Turns the stored xp into a level and draws the xp text and a 300-pixel bar for progress within
 * that level. It also hides the locks for levels 2 to 5. Each lock opened for the first time shows
 * unlockUI with that game's name and level. It then saves an unlockN key, so the popup appears
 * only once per lock.
 */
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class xpManager : MonoBehaviour
{

    public Text levelText;

    public Text xpText;

    public RectTransform xpBar;

    public GameObject lock2, lock3, lock4, lock5;

    public BoxCollider doorCollider2, doorCollider3, doorCollider4, doorCollider5;

    public GameObject unlockUI;
    public Text gameName;
    public Text levelTextUnlock;

    public string[] gameNames;

    /// <summary>
    /// Entry i is the total xp needed for level i + 2, so 35 xp gives level 2 and 5735 gives level
    /// 12, the top.
    /// </summary>
    int[] levelReqXp2 = new int[11] {35, 135, 385, 635, 885, 1135, 1435, 1785, 2235,2735,5735 }; 
	// Use this for initialization
	void Start ()
    {
        float xpNow = PlayerPrefs.GetInt("xp");
        int level = 1;

        for (int i = 0; i < levelReqXp2.Length; i++)
        {
            // Thresholds rise, so the last one passed wins: 400 xp passes 35, 135 and 385, giving
            // level 4.
            if (xpNow >= levelReqXp2[i]) level = i + 2;
        }

        levelText.text = "" + level;

        if (level == 1)
        {
            xpText.text = "" + xpNow + " / " + levelReqXp2[0];
            float ratio = xpNow / levelReqXp2[0];
            xpBar.sizeDelta = new Vector2(ratio * 300, 40);
        }
        else
        {
            // At 400 xp and level 4 the frame is 400 − 385 = 15 out of 635 − 385 = 250, which
            // gives a bar 18 pixels wide.
            float XpFrame = xpNow - levelReqXp2[level-2];
            // The top level has no next threshold, so its bar is shown full.
            float XpNeededFrame = level - 1 < levelReqXp2.Length ? levelReqXp2[level-1]-levelReqXp2[level-2] : System.Math.Max(XpFrame, 1);
            xpText.text = "" +XpFrame + " / " + XpNeededFrame;

            float ratio = XpFrame /XpNeededFrame;
            xpBar.sizeDelta = new Vector2(ratio * 300, 40);
        }

        // The checks do not exclude each other, so a jump of several levels opens every lock and
        // the unlock text ends on the highest new game.
        if (level >= 2)
        {
            lock2.SetActive(false);
            if (!PlayerPrefs.HasKey("unlock2"))
            {
                PlayerPrefs.SetInt("unlock2", 1);

                unlockUI.SetActive(true);

                // gameNames needs at least four entries, one per game unlocked from level 2 to
                // level 5.
                gameName.text = gameNames[0];
                levelTextUnlock.text = "2";
            }
        }
        if (level >= 3)
        {
            lock3.SetActive(false);
            if (!PlayerPrefs.HasKey("unlock3")) 
            {
                PlayerPrefs.SetInt("unlock3", 1);

                unlockUI.SetActive(true);

                gameName.text = gameNames[1];
                levelTextUnlock.text = "3";
            }
        }
        if (level >= 4)
        {
            lock4.SetActive(false);
            if (!PlayerPrefs.HasKey("unlock4"))
            {
                PlayerPrefs.SetInt("unlock4", 1);

                unlockUI.SetActive(true);

                gameName.text = gameNames[2];
                levelTextUnlock.text = "4";
            }
        }
        if (level >= 5)
        {
            lock5.SetActive(false);
            if (!PlayerPrefs.HasKey("unlock5"))
            {
                PlayerPrefs.SetInt("unlock5", 1);

                unlockUI.SetActive(true);


                gameName.text = gameNames[3];
                levelTextUnlock.text = "5";
            }
        }
    }

}
