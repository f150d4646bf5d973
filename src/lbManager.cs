/*
 * Shows leaderboards either through api or directly from Backtory. On enable it opens the register
 * popup when no token is saved, and otherwise asks api to show its board. ShowLb and LoadLB clear
 * the rows, show loadingPage, fetch a board's top eight, and fill the rank, name and score rows.
 * If the current user is not among them, GetCurrentRank fetches that rank separately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Backtory.Core.Public;
using UnityEngine.UI;

public class lbManager : MonoBehaviour
{

    public string lbID;
    public string lbIdDaily;
    public string lbIdWeekly;
    public string lbIdMonthly;

    public Text myRankText;
    public Transform ranksUI, namesUI, scoresUI;

    bool loaded;
    public bool isGhasr;

    public GameObject registerPopup;
    public GameObject loadingPage;

    // Use this for initialization
    void Start()
    {

    }



    void OnEnable()
    {
        // An empty or missing token sends the player to register before any board is shown.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("token")))
        {
            registerPopup.SetActive(true);
        }
        else
        {
            // Uses whichever api component FindObjectOfType returns from the scene.
            FindObjectOfType<api>().TryShowLB();
        }
    }

    public void ShowLb()
    {
        loadingPage.SetActive(true);

        Clear();

        // ShowLb always reads the monthly board.
        string id = lbIdMonthly;

        BacktoryLeaderBoard lb = new BacktoryLeaderBoard(id);
        // The callback fills rows from index 0, so each of the three Transforms needs one child
        // per returned entry, up to eight.
        lb.GetTopPlayersInBackground(8, leaderboardResponse =>
        {
        loadingPage.SetActive(false);

        if (leaderboardResponse.Successful)
            {
                int size = leaderboardResponse.Body.UsersProfile.Count;

                for (int i = 0; i < size; i++)
                {
                    BacktoryLeaderBoard.UserProfile player = leaderboardResponse.Body.UsersProfile[i];

                    string profileUsername = player.UserBriefProfile.UserName;
                    IList<int> scores = player.Scores;

                    ranksUI.GetChild(i).GetComponent<Text>().text = "" + (i + 1);
                    namesUI.GetChild(i).GetComponent<Text>().text = profileUsername;
                    // Only the first score in each player's list is shown.
                    scoresUI.GetChild(i).GetComponent<Text>().text = "" + scores[0];

                    // The rank is the row position, so it is found here only when the current user
                    // is in the top eight.
                    if(profileUsername== Backtory.Core.Public.BacktoryUser.CurrentUser.Username)
                    {
                        myRankText.text = "" + (i + 1);
                    }
                }


                // Clear emptied this text, so it is still empty only when the user was not listed,
                // and only then is the rank fetched.
                if (myRankText.text == string.Empty)
                {
                    GetCurrentRank(id);
                }


            }
            else
            {
                Debug.Log("ShowLb Error " + leaderboardResponse.Code);
            }
        });
    }

    void Clear()
    {
        for (int i = 0; i < 8; i++)
        {
            ranksUI.GetChild(i).GetComponent<Text>().text = string.Empty;
            namesUI.GetChild(i).GetComponent<Text>().text = string.Empty;
            scoresUI.GetChild(i).GetComponent<Text>().text = string.Empty;
        }

        myRankText.text = string.Empty;
    }

    /// <summary>
    /// Any value outside 0 to 3 leaves the id empty, and the request is still made.
    /// </summary>
    public void LoadLB(int type)//0=all 1=daily 2=weekly 3=monthly
    {
        loadingPage.SetActive(true);
        Clear();

        string id = string.Empty;

        if (type == 0)
            id = lbID;
        else if (type == 1)
            id = lbIdDaily;
        else if (type == 2)
            id = lbIdWeekly;
        else if (type == 3)
            id = lbIdMonthly;


        BacktoryLeaderBoard lb = new BacktoryLeaderBoard(id);
        lb.GetTopPlayersInBackground(8, leaderboardResponse =>
        {
        loadingPage.SetActive(false);

        if (leaderboardResponse.Successful)
            {
                int size = leaderboardResponse.Body.UsersProfile.Count;

                for (int i = 0; i < size; i++)
                {
                    BacktoryLeaderBoard.UserProfile player = leaderboardResponse.Body.UsersProfile[i];

                    string profileUsername = player.UserBriefProfile.UserName;
                    IList<int> scores = player.Scores;

                    ranksUI.GetChild(i).GetComponent<Text>().text = "" + (i + 1);
                    namesUI.GetChild(i).GetComponent<Text>().text = profileUsername;
                    scoresUI.GetChild(i).GetComponent<Text>().text = "" + scores[0];

                    if (profileUsername == Backtory.Core.Public.BacktoryUser.CurrentUser.Username)
                    {
                        myRankText.text = "" + (i + 1);
                    }
                }

                // Same fallback as ShowLb, but here a failed fetch logs nothing.
                if (myRankText.text == string.Empty)
                {
                    GetCurrentRank(id);
                }
            }
        });
    }

    void GetCurrentRank(string LbId)
    {
        BacktoryLeaderBoard leaderBoard = new BacktoryLeaderBoard(LbId);
        leaderBoard.GetPlayerRankInBackground(rankResponse =>
        {
        if (rankResponse.Successful)
            {
                string res = "my rank: " + rankResponse.Body.Rank +
             "\n my scores: " + rankResponse.Body.Scores;

                myRankText.text = "" + rankResponse.Body.Rank;

            }
            else
            {
                Debug.Log("GetCurrentScore Error: " + rankResponse.Code);

                // On failure the rank shows 0 instead of staying empty.
                myRankText.text = "0";
            }
        });
    }

}
