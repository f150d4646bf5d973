/*
 * Runs a Unity scene's account flow and online play through the Backtory client. Register, login,
 * silent re-login, guest login and password reset each switch the loading, login, register and
 * failure panels from asynchronous callbacks. Each successful login sets the static isLogin flag
 * and stores username and password in PlayerPrefs, which LoginSilent reads back later.
 * ConnectToServer saves the room name and starts the realtime service; only once that opens does
 * StartMatchMaking run, and a found match feeds SetupRealtimeGame, which creates the game object
 * that SendEvent, SendEventArray and LeaveGame need. Game-side reactions go to a scene object
 * named "manager" through SendMessage, while the leaderboard methods read ranks and scores.
 */
using Backtory.Core.Public;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Security.Cryptography;

public class myBacktory : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and later scenes share it; StartBotGame and LoadLevelWithName pass
    /// it to the loading object.
    /// </summary>
    public static string gameLevelName;
    /// <summary>
    /// Static index that LoadGameScene passes to the loading object's LoadNextLevel.
    /// </summary>
    public static int gameLevelIndex;
    public GameObject registerPage;
    public GameObject loginPage;
    public InputField firstNameInput;
    public InputField lastNameInput;
    public InputField emailInput;
    public InputField usernameInput;
    public InputField passwordInput;
    public InputField usernameLoginInput;
    public InputField passwordLoginInput;
    public Text LogText;
    /// <summary>
    /// Set to true only when the realtime game reports that it has started.
    /// </summary>
    public bool gameStarted;

    public GameObject loginFailUI;
    public GameObject dialogUI;
    public GameObject retryButtonUI;
    public Text failTextUI;
    public GameObject loadingPage;
    /// <summary>
    /// Every successful login path sets this to true, and no shown method sets it back to false,
    /// LogoutButton included.
    /// </summary>
    public static bool isLogin;
   /// <summary>
   /// Encrypt uses the UTF-8 bytes of this string as the TripleDES key, so it must encode to a key
   /// size TripleDES accepts (16 or 24 bytes), or setting the key throws.
   /// </summary>
   public string playerKey;
    /// <summary>
    /// DataString inserts this value into its JSON as the privateKey field.
    /// </summary>
    public string appKey;

    // Use this for initialization
    void Start()
    {
    }

    //===================================
    #region register & login

    public void RegisterButton()
    {
        // The loading panel is shown before the inputs are checked, so the empty-input branch at
        // the end has to hide it again.
        if (loadingPage)
            loadingPage.SetActive(true);

        // Only the username and password come from the inputs. First name, last name and email are
        // built from UnityEngine.Random.value, a float from 0 to 1, so they differ between calls,
        // for example "first0.37&0.81". The phone number is fixed.
        var user = new BacktoryUser
        {
            FirstName = "first"+UnityEngine.Random.value+"&"+ UnityEngine.Random.value,
            LastName = "last" + UnityEngine.Random.value + "&" + UnityEngine.Random.value,
            Username = usernameInput.text,
            Email = "" + UnityEngine.Random.value + "@yahoo.com",
            Password = passwordInput.text,
            PhoneNumber = "09121234567"
        };

        // The user object is always built, but it is sent only when both fields are non-empty.
        if (!String.IsNullOrEmpty(usernameInput.text) && !String.IsNullOrEmpty(passwordInput.text))
        {
            Debug.Log("Registering...");
            // The lambda runs when the server answers; RegisterButton itself returns at once.
            user.RegisterInBackground(response =>
            {
                if (response.Successful)
                {
                    Debug.Log("Register Success; new username is " + response.Body.Username);
                    // These keys must be written before LoginSilent runs below, because it reads
                    // myUsername and myPass back to log in.
                    PlayerPrefs.SetInt("registered", 1);
                    PlayerPrefs.SetString("myUsername", usernameInput.text);
                    PlayerPrefs.SetString("myPass", passwordInput.text);
                    registerPage.SetActive(false);
                    // Registering does not log the user in, so a second request with the stored
                    // credentials does that; LoginSilent also hides the loading panel.
                    LoginSilent();
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Register:Complete");
                }
                else if (response.Code == 409)
                {
                    Debug.Log("Bad username; a user with this username already exists.");
                    if (loadingPage)
                        loadingPage.SetActive(false);

                    loginFailUI.SetActive(true);
                    failTextUI.text = "!ﺖﺳﺍ ﻯﺭﺍﺮﻜﺗ ﺕﺎﻋﺎﻠﻃﺍ";
                    if (retryButtonUI)
                        retryButtonUI.SetActive(false);
                }
                else
                {
                    // Any other failure shows a different fixed message on the same failure panel,
                    // also without the retry button.
                    Debug.Log("Registration failed; for network or some other reasons.");
                    if (loadingPage)
                        loadingPage.SetActive(false);

                    loginFailUI.SetActive(true);
                    failTextUI.text = "ﻡﺎﻧ ﺖﺒﺛ ﺭﺩ ﺎﻄﺧ ";
                    if (retryButtonUI)
                        retryButtonUI.SetActive(false);
                }
            });
        }
        else
        {
            // Nothing is sent, and only the loading panel is undone.
            Debug.Log("Enter Infos!");
            if (loadingPage)
                loadingPage.SetActive(false);
        }
    }

    public void LoginButton()
    {
        // Unlike RegisterButton, the loading panel is shown only after both fields pass the check.
        if (!String.IsNullOrEmpty(usernameLoginInput.text) && !String.IsNullOrEmpty(passwordLoginInput.text))
        {
            if (loadingPage)
                loadingPage.SetActive(true);
            BacktoryUser.LoginInBackground(usernameLoginInput.text, passwordLoginInput.text, response =>
            {
                if (response.Successful)
                {
                    isLogin = true;
                    Debug.Log("SUCCESS LOGIN!!!");
                    // Marks the device as registered and keeps the typed credentials so that
                    // LoginSilent can log in later without any input.
                    PlayerPrefs.SetInt("registered", 1);
                    PlayerPrefs.SetString("myUsername", usernameLoginInput.text);
                    PlayerPrefs.SetString("myPass", passwordLoginInput.text);
                    if (loadingPage)
                        loadingPage.SetActive(false);
                    // registerPage and loginPage are used without a null check, so both must be
                    // assigned wherever this button is used.
                    registerPage.SetActive(false);
                    loginPage.SetActive(false);


                }
                else
                {
                    // On failure the failure panel is shown, and the retry button is left as it
                    // is, unlike on the register paths.
                    Debug.Log("LOGIN FAILED!");
                    if (loadingPage)
                        loadingPage.SetActive(false);

                    loginFailUI.SetActive(true);
                    failTextUI.text = "ﺩﻭﺭﻭ ﺭﺩ ﺎﻄﺧ ";
                }
            });
        }
        else
        {
            Debug.Log("Enter Infos!");
            if (loadingPage)
                loadingPage.SetActive(false);
        }
    }

    public void LoginSilent()
    {
        // Uses only the credentials stored by an earlier successful register, login or guest
        // login. Nothing here reads the input fields.
        BacktoryUser.LoginInBackground(PlayerPrefs.GetString("myUsername"), PlayerPrefs.GetString("myPass"), response =>
        {
            if (response.Successful)
            {
                isLogin = true;
                Debug.Log("SUCCESS LOGIN!!!" + BacktoryUser.CurrentUser.Username);
                // Every panel is null-checked, so this also works in scenes where some of them are
                // not assigned.
                if (loginPage)
                    loginPage.SetActive(false);
                if (registerPage)
                    registerPage.SetActive(false);
                if (loadingPage)
                    loadingPage.SetActive(false);

                // The level UI opens only when the loaded scene is named m_main;
                // Application.loadedLevelName is Unity's older API for the current scene's name.
                if (Application.loadedLevelName=="m_main")
                    OpenLevelUI();
            }
            else
            {
                Debug.Log("LOGIN FAILED!");
                if (loadingPage)
                    loadingPage.SetActive(false);

                // loginFailUI and failTextUI are not null-checked here, so they must be assigned
                // in any scene that calls this.
                loginFailUI.SetActive(true);
                failTextUI.text = "ﺩﻭﺭﻭ ﺭﺩ ﺎﻄﺧ ";
            }
        });
    }

    public void ForgotPassword()
    {
        if (loadingPage)
            loadingPage.SetActive(true);
        // An empty username never reaches the server, and the user gets the same message as on a
        // server-side failure.
        if (!String.IsNullOrEmpty(usernameLoginInput.text))
        {

            BacktoryUser.ForgotPasswordInBackground(usernameLoginInput.text, response =>
            {
                if (response.Successful)
                {
                    if (loadingPage)
                        loadingPage.SetActive(false);
                    Debug.Log("Go to your mail inbox and verify your request.");
                    // The reset is confirmed only by showing dialogUI; nothing is stored.
                    dialogUI.SetActive(true);
                }
                else
                {
                    if (loadingPage)
                        loadingPage.SetActive(false);
                    Debug.Log("failed; " + response.Message);
                    loginFailUI.SetActive(true);
                    failTextUI.text = "!ﺖﺳﺍ ﻩﺎﺒﺘﺷﺍ ﻯﺮﺑﺭﺎﻛ ﻡﺎﻧ";
                    // retryButtonUI is used without a null check, unlike in RegisterButton, so it
                    // must be assigned for this method.
                    retryButtonUI.SetActive(false);
                    if (loadingPage)
                        loadingPage.SetActive(false);
                }
            });
        }
        else
        {
            if (loadingPage)
                loadingPage.SetActive(false);
            loginFailUI.SetActive(true);
            failTextUI.text = "!ﺖﺳﺍ ﻩﺎﺒﺘﺷﺍ ﻯﺮﺑﺭﺎﻛ ﻡﺎﻧ";
            retryButtonUI.SetActive(false);
            if (loadingPage)
                loadingPage.SetActive(false);
        }
    }

    private void LoadGameScene()
    {
        // Hides the first active object named Canvas. GameObject.Find returns only active objects,
        // so a later Find("Canvas") will no longer return it.
        GameObject.Find("Canvas").SetActive(false);
        // LoadingObject must have a method named LoadNextLevel that takes the int index.
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevel", gameLevelIndex);
    }

    public void LogoutButton()
    {
        // No callback is given, and isLogin and the stored PlayerPrefs credentials are left
        // unchanged.
        BacktoryUser.LogoutInBackground();
    }

    #endregion
    //===================================
    #region Guest

    public void GuestLoginButton()
    {
        if (loadingPage)
            loadingPage.SetActive(true);

        // The server creates the guest account, so no input is read here.
        BacktoryUser.LoginAsGuestInBackground(loginResponse =>
        {
            if (loginResponse.Successful)
            {
                // The generated username and password are read from CurrentUser and stored under
                // the same keys as a normal login, so LoginSilent can reuse the guest account.
                string guestUsername = BacktoryUser.CurrentUser.Username;
                string guestPassword = BacktoryUser.CurrentUser.Password;

                Debug.Log("your guest username: " + guestUsername);
                isLogin = true;
                Debug.Log("SUCCESS GUEST LOGIN!!!");
                registerPage.SetActive(false);
                PlayerPrefs.SetInt("registered", 1);
                // The extra guest flag is the only stored difference between a guest and a
                // registered user.
                PlayerPrefs.SetInt("guest", 1);
                PlayerPrefs.SetString("myUsername", guestUsername);
                PlayerPrefs.SetString("myPass", guestPassword);

                if (loadingPage)
                    loadingPage.SetActive(false);
                // The starting balance of 450 is seeded only when no coins key exists, so logging
                // in again as a guest does not reset an existing balance.
                if (!PlayerPrefs.HasKey("coins"))
                    PlayerPrefs.SetInt("coins", 450);

                // Unlike LoginButton, a guest login goes straight to the level UI.
                OpenLevelUI();
            }
            else
            {
                if (loadingPage)
                    loadingPage.SetActive(false);
                Debug.Log("Login failed for other reasons like network issues.");
                loginFailUI.SetActive(true);
                failTextUI.text = "ﺩﻭﺭﻭ ﺭﺩ ﺎﻄﺧ ";
            }
        });
    }

    public void CompleteGuestRegistration()
    {
        if (loadingPage)
            loadingPage.SetActive(true);
        // Only the new username and password come from the inputs; the names and email are fixed
        // values.
        var guestCompletionParam = new BacktoryUser.GuestCompletionParam
        {
            FirstName = "Sample",
            LastName = "Player",
            Email = "sample.player@mail.example",
            NewPassword = passwordInput.text,
            NewUsername = usernameInput.text,
        };

        // CurrentUser must already be the logged-in guest. The callback hides the loading panel
        // first and then only logs the outcome, with 409 again meaning the username is taken.
        BacktoryUser.CurrentUser.CompleteRegistrationInBackgrond(guestCompletionParam, completedUserResponse =>
        {
            if (loadingPage)
                loadingPage.SetActive(false);
            if (completedUserResponse.Successful)
            {
                var completedUser = completedUserResponse.Body;
                var firstName = completedUser.FirstName;
                Debug.Log(firstName + ", thanks for registration.");
            }
            else if (completedUserResponse.Code == 409)
            {
                Debug.Log("A user with this username already exists.");
            }
            else
            {
                Debug.Log("Registration failed.");
            }
        });
    }

    #endregion
    //===================================

    public void ConnectToServer(string room)
    {
        if (loadingPage)
            loadingPage.SetActive(true);
        // The room is kept in a field because StartMatchMaking takes no arguments and runs later,
        // from the OnOpen callback.
        roomName = room;
        BacktoryClient.StartRealtimeService(new BacktoryConnectionStatusListener()
        {
            OnOpen = () =>
            {
                Debug.Log("Realtime service started successfully!");
                // Matchmaking starts only after the realtime connection is open.
                StartMatchMaking();
            },
            OnClose = () =>
            {
                Debug.Log("Realtime service stopped successfully!");
            },
            OnError = errMessage =>
            {
                // On error only the loading panel is hidden; nothing retries the connection.
                Debug.Log("Start realtime error!" + errMessage);
                if (loadingPage)
                    loadingPage.SetActive(false);
            }
        });
    }

    private string roomName;

    public void StartMatchMaking()
    {
        var matchmaking = new BacktoryMatchMaking(roomName, 1);
        matchmaking.OnMatchFound = match =>
        {
            if (loadingPage)
                loadingPage.SetActive(false);

            Debug.Log("Match found!\n" + JsonConvert.SerializeObject(match, Formatting.Indented,
                      JsonnetSetting()));
            Debug.Log("Found Match Id: " + match.MatchId);
            Debug.Log("Address: " + match.Address);
            Debug.Log("Players of Match: ");
            for (int i = 0; i < match.MatchParticipants.Count; i++)
            {
                Debug.Log("UserId: " + match.MatchParticipants[i]);
                Debug.Log("User META DATA: " + match.MatchParticipants[i].MetaData);
                GameObject.Find("manager").SendMessage("GetPlayerName" + i, match.MatchParticipants[i].MetaData);

                // The local player's turn is its 1-based position; being the second participant (i
                // = 1) sends GetMyTurn(2).
                if (match.MatchParticipants[i].UserId == BacktoryUser.CurrentUser.UserId)
                {
                    GameObject.Find("manager").SendMessage("GetMyTurn", i + 1);
                }
            }

            // The game is joined only after the manager has the names and the turn.
            SetupRealtimeGame(match);
        };

        matchmaking.OnMatchmakingUpdate = participantList =>
        {
            Debug.Log("Matchmaking update received!\n" + JsonConvert.SerializeObject(participantList, Formatting.Indented,
                     JsonnetSetting()));
        };

        // When no opponent is found, the manager starts a game against the AI instead.
        matchmaking.OnMatchNotFound = message =>
        {
            Debug.Log("Match not found!\n" + JsonConvert.SerializeObject(message, Formatting.Indented,
                      JsonnetSetting()));
            GameObject.Find("manager").SendMessage("StartGameAI");
            if (loadingPage)
                loadingPage.SetActive(false);
        };

        // The callback only confirms that the request was accepted; the match itself arrives
        // through OnMatchFound or OnMatchNotFound. LogText must be assigned.
        matchmaking.Request(BacktoryUser.CurrentUser.Username, response =>
        {
            if (response.Successful)
            {
                Debug.Log("WAITING FOR MATCH...");
                LogText.text = "WAITING FOR MATCH...";
            }
            else
            {
                Debug.Log("Operation failed with code: " + response.Code + " and message: " + response.Message);
            }
        });
    }

    /// <summary>
    /// Stays null until a match is set up. SendEvent, SendEventArray and LeaveGame use it without a
    /// check.
    /// </summary>
    BacktoryRealtimeGame backtoryRealtimeGame;
    private void SetupRealtimeGame(BacktoryMatch backtoryMatch)
    {
        backtoryRealtimeGame = new BacktoryRealtimeGame(backtoryMatch);
        backtoryRealtimeGame.OnGameEvent = message =>
        {
            // Messages are routed by name. "EventTransfer" forwards the whole data set to the
            // manager's GetEventArray, "event" passes the content and type pair built by SendEvent
            // to the manager's mini6 component, and any other name is ignored.
            if (message.Message == "EventTransfer")
            {
                GameObject.Find("manager").SendMessage("GetEventArray", message.Data);
            }else if(message.Message == "event") {
                GameObject.Find("manager").GetComponent<mini6>().GetEvent(message.Data["content"],message.Data["type"]);
            }

        };

        backtoryRealtimeGame.OnDirectMessage = message =>
        {

        };

        backtoryRealtimeGame.OnError = message =>
        {

        };

        backtoryRealtimeGame.OnGameEnded = message =>
        {

        };

        backtoryRealtimeGame.OnGameStarted = () =>
        {
            Debug.Log("Match finally started, let's do our best");
            // The manager's StartGame runs before gameStarted is set.
            GameObject.Find("manager").SendMessage("StartGame");
            gameStarted = true;
        };

        backtoryRealtimeGame.OnGameStartedWebhook = message =>
        {
          
        };

        backtoryRealtimeGame.OnPlayerJoined = message =>
        {
            Debug.Log("User with id: " + message.JoinedUserId +
                      " and username: " + message.JoinedUsername + " joined the match.");
            Debug.Log(message.AllJoinedUserIds.Count +
                      " users have already joined the match.");
        };

        backtoryRealtimeGame.OnPlayerJoinedWebhook = message =>
        {
          
        };

        backtoryRealtimeGame.OnPlayerLeft = message =>
        {
            // The manager receives the username of the player who left.
            GameObject.Find("manager").SendMessage("EnemyLeft", message.Username);


        };

        backtoryRealtimeGame.OnPublicMessage = message =>
        {

        };

        backtoryRealtimeGame.OnServerMessage = message =>
        {

        };

        // The connection callbacks only log; game events arrive through the handlers set above.
        backtoryRealtimeGame.Join(new BacktoryConnectionStatusListener()
        {
            OnOpen = () =>
            {
                Debug.Log("Joined successfully.");
            },
            OnClose = () =>
            {
                Debug.Log("Left successfully.");
            },
            OnError = message =>
            {
                Debug.Log("Error in connect and join!");
            }
        });
    }

    public void SendEvent(string myData, string type)
    {
        // The keys "type" and "content" must match the ones the "event" branch of OnGameEvent
        // reads on the receiving side.
        Dictionary<string, string> eventData = new Dictionary<string, string>
        {
            {"type", type},
            {"content", myData}
        };
        backtoryRealtimeGame.SendGameEvent("event", eventData);
    }

    public void SendEventArray(Dictionary<string, string> data)
    {
        // The dictionary is sent as it is and reaches the other side's GetEventArray.
        backtoryRealtimeGame.SendGameEvent("EventTransfer", data);
    }

    private JsonSerializerSettings JsonnetSetting()
    {
        // These settings are used only for the log output. Property names become camelCase, so
        // MatchId is logged as "matchId", and null properties are left out. A new settings object
        // is made on every call.
        var setting = new JsonSerializerSettings()
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Include,
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };
        return setting;
    }

    public void LeaveGame()
    {
        // Throws if no match has been set up, because the game object is still null.
        backtoryRealtimeGame.Leave();
    }

    public void AddUserToDb()
    {
        // Stores the current username, an empty id and the cell value saved in PlayerPrefs under
        // mycell.
        BacktoryObject myData = new BacktoryObject("submtn");
        myData["user"] = BacktoryUser.CurrentUser.Username;
        myData["id"] = "";
        myData["cell"] = PlayerPrefs.GetString("mycell");

        myData.SaveInBackground(response =>
        {
            if (response.Successful)
            {
                Debug.Log("AddUserToDb success");
                PlayerPrefs.SetInt("addedToDb", 1);
            }
            else
            {
                // Each failure schedules this method again after 5 seconds through Invoke, with no
                // limit on retries. addedToDb is set only on success.
                Debug.Log("AddUserToDb fail so rety");
                Invoke("AddUserToDb", 5f);
            }
        });

    }

    public void SendScore(string eventName, string fieldName, int score)
    {
        // Each event carries exactly one field and value pair. A failure is ignored without any
        // log.
        var fieldValueList = new List<BacktoryGameEvent.FieldValue>
        {
            new BacktoryGameEvent.FieldValue(fieldName,score)
        };

        var backtoryGameEvent = new BacktoryGameEvent
        {
            Name = eventName,
            FieldsAndValues = fieldValueList
        };

        backtoryGameEvent.SendInBackground(backtoryResponse =>
        {
            if (backtoryResponse.Successful)
            {
                Debug.Log("saved event successfully");
            }
            else
            {
            }
        });
    }

    public void GetTop(string LbId)
    {
        var backtoryLeaderBoard = new BacktoryLeaderBoard(LbId);

        // Asks for at most 10 entries and logs each one's 1-based rank, username and first score;
        // index 0 is logged as "1 name score".
        backtoryLeaderBoard.GetTopPlayersInBackground(10, leaderboardResponse =>
        {
            if (leaderboardResponse.Successful)
            {

                for (int i = 0; i < leaderboardResponse.Body.UsersProfile.Count; i++)
                {
                    var userProfile = leaderboardResponse.Body.UsersProfile[i];
                    var username = userProfile.UserBriefProfile.UserName;
                    var userScores = userProfile.Scores;

                    Debug.Log("" + (i + 1) + " " + username + "  " + userScores[0]);
                }
            }
            else
            {

            }
        });
    }

    public void GetMyRank(string LbId)
    {
        var backtoryLeaderBoard = new BacktoryLeaderBoard(LbId);

        backtoryLeaderBoard.GetPlayerRankInBackground(rankResponse =>
        {
            if (rankResponse.Successful)
            {
                var rankInfo = "my rank: " + rankResponse.Body.Rank + "\n my scores: " + rankResponse.Body.Scores;
                Debug.Log(rankInfo);
            }
            else
            {

            }
        });
    }

    public void GetTopUserBased(string LbId)
    {
        var backtoryLeaderBoard = new BacktoryLeaderBoard(LbId);

        backtoryLeaderBoard.GetPlayersAroundMeInBackground(2, leaderboardResponse =>
        {
            // At the top or the bottom of the board one side has nobody, and fewer than three come back.
            if (leaderboardResponse.Successful && leaderboardResponse.Body.UsersProfile.Count > 2)
            {
                // In a full answer, index 0 ranks above the player and index 2 below, and index 1
                // is skipped.
                var firstUserInfo = leaderboardResponse.Body.UsersProfile[0];
                var secondUserInfo = leaderboardResponse.Body.UsersProfile[2];

                Debug.Log("you are behind " + firstUserInfo.UserBriefProfile.UserName + "\n but better than " + secondUserInfo.UserBriefProfile.UserName);
            }
            else
            {

            }
        });
    }

    public void GetCurrentScore(string LbId)
    {
        var backtoryLeaderBoard = new BacktoryLeaderBoard(LbId);

        backtoryLeaderBoard.GetPlayerRankInBackground(rankResponse =>
        {
            if (rankResponse.Successful)
            {
                var rankInfo = "my rank: " + rankResponse.Body.Rank + "\n my scores: " + rankResponse.Body.Scores;
                // Only the first score is sent to the manager's RecieveCurrentScore.
                GameObject.Find("manager").SendMessage("RecieveCurrentScore", rankResponse.Body.Scores[0]);
            }
            else
            {
                Debug.Log("GetCurrentScore Error: " + rankResponse.Code);
                // Only code 417 still gives the manager a reply, a score of 0; every other failure
                // only logs.
                if (rankResponse.Code == 417)
                    GameObject.Find("manager").SendMessage("RecieveCurrentScore", 0);
            }

        });
    }

    public void GetCoins()
    {
        //give total score
        var backtoryLeaderBoard = new BacktoryLeaderBoard("5a2ce716e4b054c48d6916e8");

        backtoryLeaderBoard.GetPlayerRankInBackground(rankResponse =>
        {
            if (rankResponse.Successful)
            {
                Debug.Log("GetCoins: " + rankResponse.Body.Scores[0]);
                // The value goes under the myCoins key, which is a different key from the coins
                // key seeded in GuestLoginButton.
                PlayerPrefs.SetInt("myCoins", rankResponse.Body.Scores[0]);
            }
            else
            {
                Debug.Log("GetCoins Error: " + rankResponse.Code);
            }

        });
    }

    public void AddTotallScore(int score)
    {
        //give total score
        var backtoryLeaderBoard = new BacktoryLeaderBoard("5bb1ff13e4b0f623513e0d4f");

        backtoryLeaderBoard.GetPlayerRankInBackground(rankResponse =>
        {
            if (rankResponse.Successful)
            {
                var rankInfo = "my rank: " + rankResponse.Body.Rank + "\n my scores: " + rankResponse.Body.Scores;
                // The new total is the current first score plus the change, clamped at 0. A total
                // of 120 with a score of 50 sends 170, and a total of 120 with a score of -150
                // gives -30, so 0 is sent.
                int newScore = rankResponse.Body.Scores[0] + score;
                if (newScore > 0)
                {
                    SendScore("totall", "score", newScore);
                    
                }
                else
                {
                    SendScore("totall", "score", 0);
                }
            }
            else
            {
                Debug.Log("GetCurrentScore AddTotallScore Error: " + rankResponse.Code);
                // On code 417 the score is sent as given, as the whole total.
                if (rankResponse.Code == 417)
                    SendScore("totall", "score", score);
            }

        });
    }

    //===================================
    #region level select

    public GameObject levelUI;
    public void OpenLevelUI()
    {
        // levelUI must carry a LevelUIController component.
        levelUI.GetComponent<LevelUIController>().Open();
    }

    public void StartBotGame()
    {
        // Does the same as LoadLevelWithName: it hides Canvas and asks LoadingObject to load the
        // scene named by gameLevelName.
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", gameLevelName);
    }

    public void LoadLevelWithName()
    {
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", gameLevelName);
    }

    /// <summary>
    /// Static selection fields shared across scenes. SelectCharacter sets myChar, and no shown
    /// method sets the power flags.
    /// </summary>
    public static int myChar;
    public static bool power1Active;
    public static bool power2Active;
    public static bool power3Active;
    public void SelectCharacter(int i)
    {
        myChar = i;
    }
    #endregion
    //===================================
    #region file and time

    public void UploadFile(string fileAdress, string uploadPath)
    {
        Debug.Log("uploading...");

        var file = new BacktoryFile(fileAdress);
        // On success the response body is the file's path on the server, which is only logged.
        file.UploadInBackground(uploadPath, true, response =>
        {
            if (response.Successful)
            {
                var filePath = response.Body;
                Debug.Log("Upload was successful. File path on server (url) is " + filePath);
            }
            else
            {
                Debug.Log("failed; " + response.Message);
            }
        });
    }

    #endregion
    //===================================
    #region portal
    public class ProductCheckRequest
    {
        /// <summary>
        /// The parameters come in the order phn, poi, sco, id and then count, which is not the
        /// order of the properties below, so callers must follow this signature.
        /// </summary>
        public ProductCheckRequest(string myPhn, string myPoi, string mySco, string myId, int myCount)
        {
            id = myId;
            count = myCount;
            phn = myPhn;
            poi = myPoi;
            sco = mySco;
        }

        public string phn { get; set; }

        public string poi { get; set; }

        public string sco { get; set; }

        public string id { get; set; }

        public int count { get; set; }
    }

    public class ProductCheckResponse
    {
        /// <summary>
        /// A public parameterless constructor and settable properties let Json.NET create and fill
        /// this type.
        /// </summary>
        public ProductCheckResponse()
        {
        }

        public string text { get; set; }

        public string id { get; set; }
    }

    public void CallEndGame(int point, int score)
    {
    }

    string DataString(int point, int score)
    {
        string deviceId = string.Empty;
        // AndroidJavaObject works only in an Android player. If the device id comes back null or
        // empty, Unity's deviceUniqueIdentifier is used instead.
        AndroidJavaObject telephonyManager = new AndroidJavaObject("android.telephony.TelephonyManager", new object[0]);
        deviceId = telephonyManager.Call<string>("getDeviceId", new object[0]);
        if (string.IsNullOrEmpty(deviceId))
        {
            deviceId = SystemInfo.deviceUniqueIdentifier;
        }
        // The JSON is built by string concatenation, so none of the values may contain quotes or
        // backslashes. Point and score are written as strings, requestId comes from RandomString,
        // and requestTime is DateTime.Now.Ticks, counted in 100-nanosecond units.
        string data = "{\"action\": \"add-point\",\"data\":{\"deviceId\": \"" + deviceId + "\",\"phone\": \""+PlayerPrefs.GetString("mycell")+"\",\"point\": \"" + point + "\",\"score\": \"" + score + "\",\"requestId\": \"" + RandomString() + "\",\"requestTime\": \"" + DateTime.Now.Ticks + "\",\"privateKey\": \"" + appKey + "\"}}";
        string en = Encrypt(data);
        return en;
    }


    string RandomString()
    {
        // Random.Range with int arguments excludes the upper bound, so the length is 15 to 24 and
        // each index is 0 to 35 in the 36-character alphabet.
        int length = UnityEngine.Random.Range(15, 25);
        string letters = "";
        for (int i = 0; i < length; i++)
        {
            letters += "abcdefghijklmnopqrstuvwxyz0123456789"[UnityEngine.Random.Range(0, "abcdefghijklmnopqrstuvwxyz0123456789".Length)];
        }
        return letters;
    }

    string Encrypt(string toEncrypt)
    {
        byte[] keyArray;
        // Encrypts the UTF-8 bytes with TripleDES in ECB mode, which uses no IV, so the output is
        // only the Base64 of the ciphertext.
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);
        keyArray = Encoding.UTF8.GetBytes(playerKey);
        TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
        tdes.Key = keyArray;
        tdes.Mode = CipherMode.ECB;
        tdes.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = tdes.CreateEncryptor();
        // PKCS7 pads the input up to a multiple of 8 bytes, adding a full block when it already
        // fits. A 100-byte input becomes 104 bytes and 140 Base64 characters, and a 96-byte input
        // also becomes 104.
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        // Clear releases the key material held by the provider once the output is ready.
        tdes.Clear();
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }
    #endregion
}
