/*
 * Pages through a horizontal row of game cards. NextGame and PrevGame shift a target offset by
 * 1000 per step, and Update eases the page toward it. currentGameId stays between 1 and 6 in these
 * methods. A card's power panel and the enter button appear only when that card's lock object is
 * inactive. OpenGame charges 500 through mapManager, copies the current game's stored power flags
 * into myBacktory, clears them, and loads that game's level.
 */
using UnityEngine;
using UnityEngine.UI;


public class gamesUI : MonoBehaviour
{
    public RectTransform charsPageRect;
    /// <summary>
    /// Starts at X 0 for game 1; game n sits at X 1000 × (n − 1), so game 3 is at 2000.
    /// </summary>
    private Vector2 targetPos = new Vector2(0, -52);

    public int currentGameId;

    public GameObject[] powerPanels;
    public GameObject[] locks;

    public string[] levelNames;
    public GameObject enterButton;

    public GameObject descUI;
    // Use this for initialization
    void Start()
    {
        // These methods keep ids between 1 and 6, so the arrays need at least seven entries, and
        // index 0 is never picked by them.
        currentGameId = 1;

        powerPanels[currentGameId].SetActive(true);

        // Reset on entry, so powers switched on for an earlier game do not carry over.
        myBacktory.power1Active = false;
        myBacktory.power2Active = false;
        myBacktory.power3Active = false;

        // Shows the description only once, because the counter becomes 1 on the first visit.
        if (PlayerPrefs.GetInt("descShown1") < 1)
        {
            descUI.SetActive(true);
            PlayerPrefs.SetInt("descShown1", PlayerPrefs.GetInt("descShown1") + 1);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Closing 10 percent of the remaining gap each frame gives an ease-out whose speed depends
        // on the frame rate.
        charsPageRect.anchoredPosition = Vector2.Lerp(charsPageRect.anchoredPosition, targetPos, 0.1f);
    }


    public void NextGame()
    {
        if (currentGameId < 6)
        {
            targetPos += new Vector2(1000, 0);
            powerPanels[currentGameId].SetActive(false);
            currentGameId += 1;


            if (!locks[currentGameId].activeSelf)
            {
                powerPanels[currentGameId].SetActive(true);
                enterButton.SetActive(true);
            }
            else
            {
                enterButton.SetActive(false);
            }

        }
    }

    public void PrevGame()
    {
        if (currentGameId > 1)
        {
            targetPos -= new Vector2(1000, 0);
            powerPanels[currentGameId].SetActive(false);
            currentGameId -= 1;

            if (!locks[currentGameId].activeSelf)
            {
                powerPanels[currentGameId].SetActive(true);
                enterButton.SetActive(true);
            }
            else
            {
                enterButton.SetActive(false);
            }

        }
    }

    public void OpenGame()
    {
        
        if (FindObjectOfType<mapManager>().CanBuy(500))
        {
            // Each key joins the game id and the power slot, so game 3, power 2 reads hasPower32.
            if (PlayerPrefs.GetInt("hasPower" + currentGameId + "1") == 1)
                myBacktory.power1Active = true;
            if (PlayerPrefs.GetInt("hasPower" + currentGameId + "2") == 1)
                myBacktory.power2Active = true;
            if (PlayerPrefs.GetInt("hasPower" + currentGameId + "3") == 1)
                myBacktory.power3Active = true;

                // All three flags are cleared on entry whatever their state, so bought powers last
                // for one play.
                PlayerPrefs.SetInt("hasPower" + currentGameId + "1", 0);
                PlayerPrefs.SetInt("hasPower" + currentGameId + "2", 0);
                PlayerPrefs.SetInt("hasPower" + currentGameId + "3", 0);

                GameObject.Find("Canvas").SetActive(false);
                GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", levelNames[currentGameId]);
            
        }
    }
}
