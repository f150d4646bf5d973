/*
 * On click, clears every reward flag on myTapsell and sets exactly one, chosen by isGhasr and
 * isGhar. It then asks myTapsell to show a video for the matching zone, so the reward callback
 * knows which unlock to grant.
 */
using UnityEngine;


public class addUnlockButton : MonoBehaviour
{
    public bool isGhar, isGhasr;

    private void OnMouseUp()
    {
       
        myTapsell.isVideoUnlockChah = false;
        myTapsell.isVideoUnlockGhar = false;
        myTapsell.isVideoForCoin = false;
        myTapsell.isVideoForSpin = false;
        myTapsell.isVideoForUnlockGame = false;
        myTapsell.isVideoForDouble = false;

        string zone = string.Empty;

        // isGhasr wins when both flags are set; with neither set, the Chah unlock is chosen.
        if (isGhasr)
        {   
            myTapsell.isVideoForUnlockGame = true;
            zone = "YOUR_TAPSELL_UNLOCK_GAME_ZONE_ID";
        }
        else if (isGhar)
        {
            myTapsell.isVideoUnlockGhar = true;
            zone = "YOUR_TAPSELL_UNLOCK_GHAR_ZONE_ID";
        }
        else
        {
            myTapsell.isVideoUnlockChah = true;
            zone = "YOUR_TAPSELL_UNLOCK_CHAH_ZONE_ID";
        }

        FindObjectOfType<myTapsell>().ShowVideo(zone);
    }
}
