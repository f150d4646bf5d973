/*
 * Registers a gamertag with a remote service, submits the stored trophy score and fills an
 * eight-row leaderboard UI. The public Try methods only start the matching coroutines, for UI
 * buttons to call. Register keeps the returned token in PlayerPrefs, and SubmitScore and ShowLB
 * send it as a Bearer header; a successful Register chains the submit and then the board. Each
 * JSON reply carries a code where 1 means success; other codes put a message in errorUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System;

public class api : MonoBehaviour
{


    /// <summary>
    /// These two tokens are sent only by Register; the later calls use the saved player token
    /// instead.
    /// </summary>
    public string DeveloperToken;
    public string GameToken;
    public string leaderBoardID;

    public GameObject loadingUI;
    public GameObject RegisterUI;
    public GameObject errorUI;
    public Text errorText;

    public InputField usernameInput;
    public InputField passwordInput;


    public GameObject lbUI;
    /// <summary>
    /// Each parent needs at least eight children with a Text component, one per row, because
    /// ClearLB writes rows 0 to 7.
    /// </summary>
    public Transform ranksUI, namesUI, scoresUI;
    public Text myRank;
    bool gotLB;

    public void TryRegister()
    {
        StartCoroutine(Register());
    }

    IEnumerator Register()
    {
        loadingUI.SetActive(true);

        var headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/x-www-form-urlencoded";
        headers["DeveloperToken"] = DeveloperToken;
        headers["GameToken"] = GameToken;

        var url = "https://api.bazibaaz.ir/api/v1/account/register/gamertag";

        WWWForm body = new WWWForm();
        body.AddField("Gamertag", usernameInput.text);
        body.AddField("Password", passwordInput.text);

        // POST of the form bytes with the custom headers; the coroutine resumes once the request
        // finishes.
        var www = new WWW(url, body.data, headers);

        yield return www;

        // The loading screen is hidden before any branch, so it also goes away on a failed
        // request.
        loadingUI.SetActive(false);

        if (www.error == null)
        {
            JSONNode data = JSON.Parse(www.text);
            // The code picks the outcome: 1 success, 2 a taken username, -16 a password under six
            // characters, anything else a generic try-again message.
            if (int.Parse(data["code"]) == 1)
            {
                Debug.Log("reg Done");
                // lbManager checks this token to choose between the register popup and the board.
                PlayerPrefs.SetString("token", data["data"]["token"]);
                PlayerPrefs.SetString("userName", usernameInput.text);
                PlayerPrefs.SetInt("registered", 1);

                RegisterUI.SetActive(false);

                // On success the current score is sent and then the board is loaded, without
                // waiting for the player; a board asked for before the score is in would miss it.
                yield return StartCoroutine(SubmitScore());
                StartCoroutine(ShowLB());
            }
            else if (int.Parse(data["code"]) == 2)
            {
                errorUI.SetActive(true);
                errorText.text = "نام کاربری تکراری است";
            }
            else if (int.Parse(data["code"]) == -16)
            {
                errorUI.SetActive(true);
                errorText.text = "پسورد باید حداقل 6 حرف باشد";
            }
            else
            {
                errorUI.SetActive(true);
                errorText.text = "خطا دوباره تلاش کنید";
            }
        }
        else
        {
            Debug.Log(www.error);
            errorUI.SetActive(true);
            errorText.text = "خطا دوباره تلاش کنید";
        }

    }

    public void TrySubmitScore()
    {
        StartCoroutine(SubmitScore());
    }

    IEnumerator SubmitScore()
    {
        Debug.Log("SubmitScore");

        var headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/x-www-form-urlencoded";
        // With no saved token the header is just "Bearer " followed by nothing.
        headers["Authorization"] = "Bearer " + PlayerPrefs.GetString("token");

        var url = "https://lb.bazibaaz.ir/api/v1/leaderboard/score/submit";

        WWWForm body = new WWWForm();
        body.AddField("LeaderboardId", leaderBoardID);
        // The score is the trophy count from PlayerPrefs, 0 if it was never set.
        body.AddField("Score", PlayerPrefs.GetInt("trophy"));

        var www = new WWW(url, body.data, headers);

        yield return www;

        // A reply of four characters or fewer counts as failure and is not parsed.
        if (www.text.Length > 4 && www.error == null)
        {
            JSONNode data = JSON.Parse(www.text);
            if (int.Parse(data["code"]) == 1)
            {
                Debug.Log("success SubmitScore");
            }
            else
            {
                Debug.Log("fail SubmitScore" + data["message"]);
            }
        }
        else
        {
            Debug.Log("fail SubmitScore");
        }
    }

    public void TryShowLB()
    {
        StartCoroutine(ShowLB());
    }

    IEnumerator ShowLB()
    {
        loadingUI.SetActive(true);

        var headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/x-www-form-urlencoded";
        headers["Authorization"] = "Bearer " + PlayerPrefs.GetString("token");

        var url = "https://lb.bazibaaz.ir/api/v1/leaderboard/score/list";

        WWWForm body = new WWWForm();
        body.AddField("LeaderboardId", leaderBoardID);
        // Ranks 0 to 7 are requested, matching the eight rows that ClearLB resets.
        body.AddField("StartRank", 0);
        body.AddField("StopRank", 7);

        var www = new WWW(url, body.data, headers);


        yield return www;

        loadingUI.SetActive(false);

        Debug.Log(www.text);

        if (www.text.Length > 4 && www.error == null)
        {
            string reply = www.text;
            Debug.Log(reply);
            reply.Replace("null", string.Empty);

            JSONNode data = JSON.Parse(reply);
            if (int.Parse(data["code"]) == 1)
            {
                Debug.Log("getBoard Done:" + data["message"].ToString());

                int size = data["data"]["leaderboard"].Count;
                // Rows are reset to "-" first, so rows past the returned count keep showing "-".
                ClearLB();

                for (int i = 0; i < size; i++)
                {
                    string username = data["data"]["leaderboard"][i]["username"];
                    // Rank comes from the list position, so the first entry is shown as 1.
                    int rank = i + 1;
                    // Drops the last two characters of the score's text, so a six-character text
                    // keeps its first four.
                    string scoreText = ("" + data["data"]["leaderboard"][i]["score"]).Remove(("" + data["data"]["leaderboard"][i]["score"]).Length - 2);

                    ranksUI.GetChild(i).GetComponent<Text>().text = "" + rank;
                    namesUI.GetChild(i).GetComponent<Text>().text = username;
                    scoresUI.GetChild(i).GetComponent<Text>().text = scoreText;
                }

                // The player's own rank is shown exactly as the reply's me field gives it.
                myRank.text = data["data"]["me"];
            }
        }
    }

    void ClearLB()
    {
        // Resets all eight rows and the player's rank to "-".
        for (int i = 0; i < 8; i++)
        {
            ranksUI.GetChild(i).GetComponent<Text>().text = "-";
            namesUI.GetChild(i).GetComponent<Text>().text = "-";
            scoresUI.GetChild(i).GetComponent<Text>().text = "-";
        }
        myRank.text = "-";
    }

}
