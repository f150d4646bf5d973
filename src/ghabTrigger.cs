/*
 * Handles a level entrance. When the player enters and lockObject is inactive, it stores the level
 * name, id and the player's x in static fields and shows the enter button and title. It also asks
 * the object named manager to set the power button and points lbManager at this level's
 * leaderboard ids. For a locked level it records the id in ghasrManager.currentLockedId and shows
 * the video button instead, and leaving hides whatever entering showed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ghabTrigger : MonoBehaviour
{
    public string levelName;
    public GameObject enterButton;
    public int id;
    public string levelTitle;
    public Text levelTitleText;

    public lbManager lbManager;
    public string lbId;
    public string lbIdDaily;
    public string lbIdWeekly;
    public string lbIdMonthly;

    public GameObject popUp;
    public Text descText;

    public GameObject lockObject;
    public GameObject videoButton;
    void OnTriggerEnter(Collider obj)
    {

        if (obj.tag == "Player")
        {

            if (!lockObject.activeSelf)
            {

                myBacktory.gameLevelName = levelName;
                ghasrManager.gameLevelName = levelName;
                ghasrManager.gameLevelId = id;
                enterButton.SetActive(true);
                levelTitleText.text = levelTitle;
                ghasrManager.lastCharX = obj.transform.position.x;
                // GameObject.Find needs an active object named manager in the scene, or this call
                // throws.
                GameObject.Find("manager").SendMessage("SetPowerButton", id);

                //ChangeLeaderBoardID

                this.lbManager.lbID = lbId;
                this.lbManager.lbIdDaily = lbIdDaily;
                this.lbManager.lbIdWeekly = lbIdWeekly;
                this.lbManager.lbIdMonthly = lbIdMonthly;


                // popUp is optional; when it is unassigned, Unity's null check skips the popup.
                if (popUp)
                {

                    popUp.SetActive(true);
                    descText.text = levelTitle;

                }

            }
            else
            {

                ghasrManager.currentLockedId = id;
                videoButton.SetActive(true);

            }

        }

    }

    void OnTriggerExit(Collider obj)
    {

        if (obj.tag == "Player")
        {

            if (!lockObject.activeSelf)
            {

                enterButton.SetActive(false);
                // Leaving an unlocked entrance also clears weeklyGame.isWeekly.
                weeklyGame.isWeekly = false;

                if (popUp)
                {

                    popUp.SetActive(false);

                }

            }
            else
            {

                videoButton.SetActive(false);

            }
            

        }

    }
}
