/*
 * Offers to double a prize through a rewarded video. Accept clears the other reward flags, sets
 * isVideoForDouble and asks myTapsell for a video, whose reward callback calls Make2X. Make2X adds
 * coins and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;


public class popupDouble : MonoBehaviour
{
    public Text prizeText;

    public void Make2X()
    {
        // In m_chah and abr, twice mapManager's collectedCoins is added and M_Map loads; in any
        // other scene a flat 1000 is added and the prize text is set to +2000.
        if (Application.loadedLevelName == "m_chah" || Application.loadedLevelName == "abr")
        {
            //collect double coins
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + (FindObjectOfType<mapManager>().collectedCoins * 2));
            GameObject.Find("Canvas").SetActive(false);
            GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName","M_Map");
        }
        else
        {
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 1000);
            prizeText.text = "+2000";

            

        }
        this.gameObject.SetActive(false);


    }

    public void Accept()
    {
        myTapsell.isVideoUnlockChah = false;
        myTapsell.isVideoUnlockGhar = false;
        myTapsell.isVideoForSpin = false;
        myTapsell.isVideoForUnlockGame = false;
        myTapsell.isVideoForCoin = false;
        myTapsell.isVideoForDouble = true;
            

        FindObjectOfType<myTapsell>().ShowVideo("YOUR_TAPSELL_DOUBLE_ZONE_ID");
    }
}
