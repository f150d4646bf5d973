/*
 * Runs a two-player column-jumping game over several rounds, either against a networked opponent
 * through backtoryManager or against a local bot. StartGameAI starts the bot game unless StartGame
 * runs first. MakeBlock builds the grid block by block, then player one types the blocks in
 * TypeDesign and sends the layout, which player two's TypeDesign2 copies by block id. Each step,
 * both sides pick a reachable block through SendPos. GetEvent, or SelectAi for the bot, collects
 * the picks, and Update slides the characters and raycasts to the block under each one, sending it
 * EndMove with the player number. EndMove1 and EndMove2 score plain landings, resolve traps and
 * either re-highlight the next choices or end the round, and NextRound banks round scores and
 * closes the match after three rounds.
 */
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class mini6 : MonoBehaviour
{
    public string lbID;
    public GameObject blockPrefab;
    public GameObject soosiPrefab;
    public GameObject endMenu;
    public GameObject winEffect;
    public GameObject prizeUI;
    /// <summary>
    /// Grid origin as a working cursor: MakeBlock moves it down and across while building, and
    /// NextRound restores it from initBasePos before rebuilding.
    /// </summary>
    public Vector2 basePos;
    private Vector2 initBasePos;
    private Vector2 prevCharPos;
    public int rows;
    public int columns;
    /// <summary>
    /// Row cursor for MakeBlock; it starts at 1 because the seed block at row 0 of column 0 is
    /// created before MakeBlock runs, and later columns restart it at 0.
    /// </summary>
    private int currentRow = 1;
    private int currentColumn;
    /// <summary>
    /// Points collected in the current round only; NextRound adds them into sumScore1/sumScore2 and
    /// zeroes them, and every score label shows round score plus the banked sum.
    /// </summary>
    private int score1;
    private int score2;
    private int sumScore1 = 0;
    private int sumScore2 = 0;
    public Transform char1Transform;
    public Transform char2Transform;
    public Sprite[] avatarSprites;
    public Sprite[] avatarLoseSprites;
    public Image avatarImage1;
    public Image avatarImage2;
    public Image avatarImageEnd;
    public int charNum1;
    public int charNum2;
    public MeshRenderer p1Mesh;
    public MeshRenderer p2Mesh;
    public GameObject[] chars1;
    public GameObject[] chars2;
    public Animator char1Animator;
    public Animator char2Animator;
    public Animator fadeAnimator;
    private Vector3 char1InitPosition;
    private Vector3 char2InitPosition;
    private Transform charTransform;
    /// <summary>
    /// Gate for Update's movement and arrival check; it is set once a step's picks are complete and
    /// cleared on arrival, at round end or in EndGame.
    /// </summary>
    public bool canMove = false;
    private Vector2 charNewPos1;
    private Vector2 charNewPos2;
    private GameObject currentBlock1;
    private GameObject currentBlock2;
    private GameObject prevBlock;
    private GameObject tempBlock;
    private int turn = 1;
    /// <summary>
    /// Points for a plain landing, indexed by the column number passed to EndMove1/EndMove2.
    /// </summary>
    public int[] scores;
    /// <summary>
    /// Per-column count of blocks that TypeDesign turns into type 1; indexed by designColumn 0 to
    /// 5, so it needs at least six entries.
    /// </summary>
    public int[] nulls;
    /// <summary>
    /// Per-column count of blocks that TypeDesign turns into type 2, picked after the type 1 blocks
    /// from the remaining ones.
    /// </summary>
    public int[] rewards;
    public Text scoreText1;
    public Text scoreText2;
    public Text nameText1;
    public Text nameText2;
    public Text prizeText;
    public Text endText;
    public Text finalText;
    public Text finalTropyText;
    public Text xpText;
    public GameObject endBack;
    /// <summary>
    /// A player is out of the round once cancelled or caught on a trap without power1; both flags
    /// true ends the round.
    /// </summary>
    private bool p1Cancel = false;
    private bool p2Cancel = false;
    public List<GameObject> objects = new List<GameObject>();
    private Dictionary<string, string> designData = new Dictionary<string, string>();
    private int totalRounds = 0;
    public AudioSource jump, die, click, end, coin;
    /// <summary>
    /// A holder of power1 survives one type 1 landing; a holder of power2 keeps an insured score
    /// when caught instead of dropping to zero.
    /// </summary>
    private bool p1HasPower1;
    private bool p1HasPower2;
    private bool p2HasPower1;
    private bool p2HasPower2;
    public Animator buttonPowerAnim1;
    public Animator buttonPowerAnim2;
    public Animator plus3R;
    public Animator plus3L;
    public GameObject rewardPrefab;
    public GameObject buttonPowerShow;
    public bool isInMove1 = false;
    public bool isInMove2 = false;

    /// <summary>
    /// Static, so the flag belongs to the class rather than to one scene object; Update only
    /// re-applies the power attachments once it is true.
    /// </summary>
    public static bool onlineGameStarted;
    public GameObject OnlineMatchUI;
    /// <summary>
    /// 1 or 2; it decides which character, score and power flags the local input drives. The bot
    /// game fixes it at 1.
    /// </summary>
    public int myTurn;
    public myBacktory backtoryManager;
    private string playerName1;
    private string playerName2;
    public bool selected = false;
    /// <summary>
    /// Last id handed to a block this round; ids run upward from 1, and the seed block gets none
    /// from this code.
    /// </summary>
    private int currentId = 0;
    /// <summary>
    /// Pick messages (pos or cancel) received for the current step; reaching two means both players
    /// have committed and the step can start.
    /// </summary>
    private int posCounts = 0;

    public Text LogText;
    /// <summary>
    /// Set once the bot has made its first solo jump after player one dropped out; EndMove1 only
    /// starts that solo run while it is still false.
    /// </summary>
    private bool aiFirstStepDone = false;

    public GameObject playerLeftUI;
    public Text playerLeftText;
    private bool canceling = false;
    /// <summary>
    /// Stops EndGame from scheduling NextRound twice for the same round; MakeBlock clears it once
    /// the next grid is finished.
    /// </summary>
    private bool isFinished = false;
    public Spine.Unity.SkeletonAnimator p1Skeleton, p2Skeleton;
    /// <summary>
    /// Trophy change worked out at match end; RecieveCurrentScore also adds it to the submitted
    /// leaderboard score.
    /// </summary>
    int plusScore = 0;
    public string dbId;
    /// <summary>
    /// Column being typed by the recursive TypeDesign; NextRound resets it to 0 for each new round.
    /// </summary>
    private int designColumn = 0;
    private string designString;
    public GameObject popup2X;
    /// <summary>
    /// Player one's round score at the moment power2 was first taken, restored to score1 if player
    /// one is later caught.
    /// </summary>
    private int insuredPoint;
    /// <summary>
    /// Last trap object spawned by makeSoosi; the trap branches of EndMove1 and EndMove2 animate
    /// it.
    /// </summary>
    private GameObject currentSoosi;
    public bool isAI = false;
    private bool aiFirstJumpDone;
    public string[] botNames;
    /// <summary>
    /// Counts bot jumps across the game; on every third one the bot also screens the last candidate
    /// block for a trap.
    /// </summary>
    private int aiJumpCount = 0;
    /// <summary>
    /// Limits the bot to one power1 per game, since nothing resets it between rounds.
    /// </summary>
    private bool aiUsedPower = false;
    private bool aiUsedChomagh = false;
    public AudioClip[] jumpSfx;
    public AudioClip[] chomaghSfx;
    public AudioClip[] sekkeSfx;
    public AudioClip[] soosmarSfx;
    public AudioClip[] cancelSfx;
    public AudioClip[] winSfx;
    public AudioClip[] loseSfx;
    public AudioSource audioP1;
    public AudioSource audioP2;
    public AudioSource audioClick;

    void Start()
    {
        // The waiting message stays until StartGame or StartGameAI clears it.
        LogText.text = "ﻒﻳﺮﺣ ﺭﺎﻈﺘﻧﺍ ﺭﺩ";
        charTransform = char1Transform;
        // prevCharPos is captured once, from player one's starting position, and Return sends
        // player one's target back to it.
        prevCharPos = charTransform.position;
        charNewPos1 = new Vector2(1, 1);
        initBasePos = basePos;
        char1InitPosition = char1Transform.position;
        char2InitPosition = char2Transform.position;
        // Each power button is hidden when its feature flag on myBacktory is off, so the player
        // cannot activate that power.
        if (!myBacktory.power2Active)
        {
            buttonPowerAnim1.gameObject.SetActive(false);
        }
        if (!myBacktory.power3Active)
        {
            buttonPowerAnim2.gameObject.SetActive(false);
        }
        if (!myBacktory.power1Active)
        {
            buttonPowerShow.SetActive(false);
        }
        avatarImageEnd.sprite = avatarSprites[myBacktory.myChar];
        // Fallback to the bot game after a random whole number of seconds from 8 to 14, since the
        // int overload of Random.Range excludes its maximum; StartGame cancels it.
        Invoke("StartGameAI", UnityEngine.Random.Range(8, 15));
        GameAnalytics.NewDesignEvent("openScreen:nakhori");
    }

    void StartGame()
    {
        // Cancels the pending bot fallback so the online game and the bot game cannot both start.
        CancelInvoke("StartGameAI");
        LogText.text = string.Empty;
        onlineGameStarted = true;
        OnlineMatchUI.SetActive(false);
        // Seed block at row 0 of column 0; MakeBlock expects it to exist and continues from
        // currentRow 1.
        tempBlock = Instantiate(blockPrefab, new Vector3(basePos.x, basePos.y, 1), Quaternion.identity);
        tempBlock.SendMessage("GetRow", 0);
        tempBlock.SendMessage("GetName", "bl" + 0);
        // Only the local player's character is shown here; the opponent's arrives later through a
        // "char" message handled in GetEventArray.
        if (myTurn == 1)
        {
            chars1[myBacktory.myChar].SetActive(true);
            char1Animator = chars1[myBacktory.myChar].GetComponent<Animator>();
            p1Skeleton = chars1[myBacktory.myChar].GetComponent<Spine.Unity.SkeletonAnimator>();
            avatarImage1.sprite = avatarSprites[myBacktory.myChar];
            p1Mesh = chars1[myBacktory.myChar].GetComponent<MeshRenderer>();
            charNum1 = myBacktory.myChar;
        }
        else
        {
            chars2[myBacktory.myChar].SetActive(true);
            char2Animator = chars2[myBacktory.myChar].GetComponent<Animator>();
            p2Skeleton = chars2[myBacktory.myChar].GetComponent<Spine.Unity.SkeletonAnimator>();
            avatarImage2.sprite = avatarSprites[myBacktory.myChar];
            p2Mesh = chars2[myBacktory.myChar].GetComponent<MeshRenderer>();
            charNum2 = myBacktory.myChar;
        }
        // Announces the local character choice; the receiving GetEventArray ignores messages
        // carrying its own player number.
        var data = new Dictionary<string, string>() {
            {"type","char"},
            {"char",""+myBacktory.myChar},
            {"player",""+myTurn}
        };
        if (!isAI)
        {
            backtoryManager.SendEventArray(data);
        }
        StartCoroutine(MakeBlock());
    }

    void GetPlayerName0(string name)
    {
        nameText1.text = name;
        playerName1 = name;
    }

    void GetPlayerName1(string name)
    {
        nameText2.text = name;
        playerName2 = name;
    }

    void GetMyTurn(int turn)
    {
        myTurn = turn;
    }
    /// <summary>
    /// Recursive coroutine that adds one block per call, 0.01 s apart, walking down a column and
    /// then moving to the next until columns is passed. Each column ends up with rows + 1 blocks
    /// spaced 1.15 apart, and columns 0 to columns are built, so columns = 5 gives six columns.
    /// </summary>
    IEnumerator MakeBlock()
    {
        yield return new WaitForSeconds(0.01f);
        // With rows = 4, column 0 gets the seed block plus four more for currentRow 1 to 4, and
        // later columns get five for currentRow 0 to 4.
        if (currentRow <= rows)
        {
            currentRow++;
            basePos = basePos + new Vector2(0, -1.15f);
            tempBlock = Instantiate(blockPrefab, new Vector3(basePos.x, basePos.y, 1), Quaternion.identity);
            // The column index is passed to GetRow and baked into the "bl" name, which is how
            // TypeDesign finds the blocks of one column.
            tempBlock.SendMessage("GetRow", currentColumn);
            tempBlock.SendMessage("GetName", "bl" + currentColumn);
            currentId++;
            tempBlock.GetComponent<block>().id = currentId;
            StartCoroutine(MakeBlock());
        }
        else if (currentColumn < columns)
        {
            // Resetting basePos to 1.15 above the origin means the next call's step down puts the
            // column's first block at the origin's height; column 2 therefore starts at
            // initBasePos + (3.8, 0).
            currentColumn++;
            currentRow = 0;
            basePos = initBasePos + new Vector2(0, 1.15f);
            basePos = basePos + new Vector2(currentColumn * 1.9f, 0);
            StartCoroutine(MakeBlock());
        }
        else
        {
            // The grid is complete, so the local player's reachable blocks are highlighted, with
            // player two's highlight delayed by 0.1 s.
            if (myTurn == 1)
                MoveShow();
            else if (myTurn == 2)
                StartCoroutine(MoveShow2());
            // Only player one chooses block types, which includes the bot game where myTurn is 1;
            // player two waits for the "design" message instead.
            if (myTurn == 1)
                TypeDesign();
            isFinished = false;
        }
    }

    /// <summary>
    /// Handles string messages from the network; each pick message, pos or cancel, counts toward
    /// posCounts for the current step.
    /// </summary>
    public void GetEvent(string myData, string type)
    {
        if (type == "pos")
        {
            posCounts++;
            var words = myData.Split(new[] { "&" }, System.StringSplitOptions.None);
            foreach (var word in words)
            {
                Debug.Log(word);
            }
            // Position messages have the form "&player&x&y", so words[0] is the empty text before
            // the first "&". For example, "&2&3.9&-1.15" sets charNewPos2 to (3.9, -1.15).
            if (words[1] == "1")
            {
                charNewPos1 = new Vector2(float.Parse(words[2]), float.Parse(words[3]));
            }
            else if (words[1] == "2")
            {
                charNewPos2 = new Vector2(float.Parse(words[2]), float.Parse(words[3]));
            }
            // Both picks are in, so highlights are cleared, both jump animations start for players
            // still in, and Update begins moving them.
            if (posCounts == 2)
            {
                posCounts = 0;
                canMove = true;
                GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                foreach (GameObject block in allBlocks)
                {
                    block.GetComponent<Animator>().CrossFade("def", 0);
                }
                GetComponent<AudioSource>().clip = jumpSfx[myBacktory.myChar];
                GetComponent<AudioSource>().Play();
                if (!p1Cancel)
                    char1Animator.CrossFade("jump", 0);
                if (!p2Cancel)
                    char2Animator.CrossFade("jump", 0);
                LogText.text = string.Empty;
            }
            else if (posCounts == 1)
            {
                // When one player is already out, a single pick is enough to start the step for
                // the other.
                if (p1Cancel || p2Cancel)
                {
                    posCounts = 0;
                    canMove = true;
                    GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                    foreach (GameObject block in allBlocks)
                    {
                        block.GetComponent<Animator>().CrossFade("def", 0);
                    }
                    if (!p2Cancel)
                    {
                        GetComponent<AudioSource>().clip = jumpSfx[charNum2];
                        GetComponent<AudioSource>().Play();
                    }
                    // Both clips go to the same AudioSource, so when both players are still in,
                    // player one's clip is the one that plays.
                    if (!p1Cancel)
                    {
                        GetComponent<AudioSource>().clip = jumpSfx[charNum1];
                        GetComponent<AudioSource>().Play();
                    }
                    if (!p1Cancel)
                        char1Animator.CrossFade("jump", 0);
                    if (!p2Cancel)
                        char2Animator.CrossFade("jump", 0);
                    LogText.text = string.Empty;
                }
            }
        }
        else if (type == "design")
        {
            if (myTurn == 2)
            {
                Debug.Log("GOT: " + myData);
                // Design messages have the form "&id=type&id=type…", and the loop starts at 1 to
                // skip the empty text before the first "&". Each id may appear only once, because
                // Dictionary.Add rejects a repeated key.
                designData.Clear();
                var words = myData.Split(new[] { "&" }, System.StringSplitOptions.None);
                for (int i = 1; i < words.Length; i++)
                {
                    var word = words[i].Split(new[] { "=" }, System.StringSplitOptions.None);
                    designData.Add(word[0], word[1]);
                }
                TypeDesign2();
            }
        }
        else if (type == "cancel")
        {
            // A cancel counts as that player's pick for this step, so together with the other
            // player's pending pick it can complete the pair.
            posCounts++;
            if (myData == "1")
            {
                p1Cancel = true;
                char1Animator.CrossFade("enseraf", 0);
            }
            else if (myData == "2")
            {
                p2Cancel = true;
                char2Animator.CrossFade("enseraf", 0);
            }
            // If both players are out the round ends; otherwise, once two messages are in, only
            // the remaining player jumps.
            if (p1Cancel && p2Cancel)
            {
                posCounts = 0;
                canMove = true;
                GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                foreach (GameObject block in allBlocks)
                {
                    block.GetComponent<Animator>().CrossFade("def", 0);
                }
                EndGame();
            }
            else if (posCounts == 2)
            {
                posCounts = 0;
                canMove = true;
                GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                foreach (GameObject block in allBlocks)
                {
                    block.GetComponent<Animator>().CrossFade("def", 0);
                }
                if (!p2Cancel)
                {
                    GetComponent<AudioSource>().clip = jumpSfx[charNum2];
                    GetComponent<AudioSource>().Play();
                }
                if (!p1Cancel)
                {
                    GetComponent<AudioSource>().clip = jumpSfx[charNum1];
                    GetComponent<AudioSource>().Play();
                }
                if (!p1Cancel)
                    char1Animator.CrossFade("jump", 0);
                if (!p2Cancel)
                    char2Animator.CrossFade("jump", 0);
                LogText.text = string.Empty;
            }
        }
    }

    public void GetEventArray(System.Collections.Generic.Dictionary<string, string> dataArray)
    {
        // Power activations are only applied when they come from the opponent; the local player's
        // flags are already set by Powre1Enable and Powre2Enable.
        if (dataArray["player"] != "" + myTurn)
        {
            Debug.Log("OTHER PLAYER ACTIVED: " + dataArray["type"]);
            if (myTurn == 1)
            {
                if (dataArray["type"] == "power1")
                {
                    p2HasPower1 = true;
                    char2Animator.CrossFade("chomagh_on", 0);
                }
                else if (dataArray["type"] == "power2")
                {
                    p2HasPower2 = true;
                }
            }
            else if (myTurn == 2)
            {
                if (dataArray["type"] == "power1")
                {
                    p1HasPower1 = true;
                    char1Animator.CrossFade("chomagh_on", 0);
                }
                else if (dataArray["type"] == "power2")
                {
                    p1HasPower2 = true;
                }
            }
        }
        // Opponent's character choice: it is shown on the side opposite myTurn, and its index is
        // kept for that side's sounds and avatar.
        if (dataArray["type"] == "char" && dataArray["player"] != "" + myTurn)
        {
            var charNum = int.Parse(dataArray["char"]);
            if (myTurn == 1)
            {
                chars2[charNum].SetActive(true);
                char2Animator = chars2[charNum].GetComponent<Animator>();
                p2Skeleton = chars2[charNum].GetComponent<Spine.Unity.SkeletonAnimator>();
                avatarImage2.sprite = avatarSprites[charNum];
                p2Mesh = chars2[charNum].GetComponent<MeshRenderer>();
                charNum2 = charNum;
            }
            else
            {
                chars1[charNum].SetActive(true);
                char1Animator = chars1[charNum].GetComponent<Animator>();
                p1Skeleton = chars1[charNum].GetComponent<Spine.Unity.SkeletonAnimator>();
                avatarImage1.sprite = avatarSprites[charNum];
                p1Mesh = chars1[charNum].GetComponent<MeshRenderer>();
                charNum1 = charNum;
            }
        }
    }

    /// <summary>
    /// Accepts a tapped block only if it lies 1 to 2 units left of the local character and less
    /// than 1.5 above or below it. With columns 1.9 apart and rows 1.15 apart, a character at (5.8,
    /// 0) may pick (3.9, -1.15), (3.9, 0) or (3.9, 1.15), but not (3.9, 2.3).
    /// </summary>
    public void SendPos(Vector2 pos, GameObject SelectedGameObject)
    {
        if (myTurn == 1 && !p1Cancel)
        {
            if (char1Transform.position.x - pos.x > 1)
            {
                if (char1Transform.position.x - pos.x < 2)
                {
                    if (Mathf.Abs(char1Transform.position.y - pos.y) < 1.5)
                    {
                        GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                        foreach (GameObject block in allBlocks)
                        {
                            block.GetComponent<Animator>().CrossFade("def", 0);
                        }
                        selected = true;
                        SelectedGameObject.GetComponent<Animator>().CrossFade("entekhab", 0);
                        // Online, the pick is sent and the move waits for GetEvent. In the bot
                        // game the target is set directly and SelectAi supplies the bot's pick and
                        // starts the move.
                        if (!isAI)
                        {
                            backtoryManager.SendEvent("&" + myTurn + "&" + pos.x + "&" + pos.y, "pos");//send selected block pos to other player
                        }
                        else
                        {
                            charNewPos1 = pos;
                            StartCoroutine(SelectAi());
                        }
                        audioClick.Play();
                        LogText.text = "ﻒﻳﺮﺣ ﺖﻛﺮﺣ ﺭﺎﻈﺘﻧﺍ ﺭﺩ";
                    }
                }
            }
        }
        else if (myTurn == 2 && !p2Cancel)
        {
            if (char2Transform.position.x - pos.x > 1)
            {
                if (char2Transform.position.x - pos.x < 2)
                {
                    if (Mathf.Abs(char2Transform.position.y - pos.y) < 1.5)
                    {
                        GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                        foreach (GameObject block in allBlocks)
                        {
                            block.GetComponent<Animator>().CrossFade("def", 0);
                        }
                        selected = true;
                        backtoryManager.SendEvent("&" + myTurn + "&" + pos.x + "&" + pos.y, "pos");//send selected block pos to other player
                        audioClick.Play();
                        LogText.text = "ﻒﻳﺮﺣ ﺖﻛﺮﺣ ﺭﺎﻈﺘﻧﺍ ﺭﺩ";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves player one's landing. Type 0 adds the column's points. Type 1 is a trap: a held
    /// power1 absorbs it and is used up; otherwise player one is out, and score1 becomes
    /// insuredPoint under power2 or zero without it. Other types do not change the score here.
    /// </summary>
    public void EndMove1(int myColumn, int type)
    {
        if (type == 0)
        {
            if (!p1Cancel)
            {
                score1 += scores[myColumn];
                scoreText1.text = (score1 + sumScore1).ToString();
            }
        }
        else if (type == 1)
        {
            if (p1HasPower1)
            {
                p1HasPower1 = false;
                if (myTurn == 1)
                {
                    buttonPowerAnim1.CrossFade("notactived", 0);
                    buttonPowerAnim1.gameObject.SetActive(false);
                }
                audioP1.clip = chomaghSfx[charNum1];
                audioP1.Play();
                char1Animator.CrossFade("chomagh_zadan", 0);
                currentSoosi.GetComponent<Animator>().CrossFade("chomagh_khordan", 0);
            }
            else
            {
                p1Cancel = true;
                if (p1HasPower2)
                {
                    p1HasPower2 = false;
                    score1 = insuredPoint;
                    if (myTurn == 1)
                    {
                        buttonPowerAnim2.CrossFade("notactived", 0);
                        buttonPowerAnim2.gameObject.SetActive(false);
                    }
                }
                else
                {
                    score1 = 0;
                }
                scoreText1.text = (score1 + sumScore1).ToString();
                if (myTurn == 1)
                {
                    audioP1.clip = soosmarSfx[myBacktory.myChar];
                    audioP1.Play();
                }
                char1Animator.CrossFade("gire_temsa", 0);
                currentSoosi.GetComponent<Animator>().CrossFade("gire_temsa1", 0);
            }
        }
        // If both players are out the round ends; otherwise a local player one who is still in
        // gets the next highlights and may pick again.
        if (p1Cancel && p2Cancel)
        {
            EndGame();
        }
        else if (!p1Cancel && myTurn == 1)
        {
            selected = false;
            MoveShow();
        }
        // In the bot game, once player one is out the bot plays on alone. aiFirstStepDone lets
        // this start only the first solo jump; later ones are chained from EndMove2.
        if (isAI)
        {
            if (p1Cancel && !p2Cancel && !aiFirstStepDone)
            {
                StartCoroutine(AiSelectAndMove());
            }
        }
        // Characters lower on screen draw in front: y = 2.3 gives order floor(7.7) = 7, and y =
        // -1.15 gives floor(11.15) = 11.
        p1Mesh.sortingOrder = Mathf.FloorToInt(-char1Transform.position.y + 10);
        p2Mesh.sortingOrder = Mathf.FloorToInt(-char2Transform.position.y + 10);
    }

    /// <summary>
    /// Mirror of EndMove1 for player two. It adds the bot's chances to take power1 and its solo
    /// decision after player one is out.
    /// </summary>
    public void EndMove2(int myColumn, int type)
    {
        if (type == 0)
        {
            if (!p2Cancel)
            {
                score2 += scores[myColumn];
                scoreText2.text = (score2 + sumScore2).ToString();
            }
            // After each plain landing the bot has a 25% chance to take power1; AiPowerEnable
            // allows this once per game.
            if (isAI)
            {
                var rand = UnityEngine.Random.value;
                if (rand <= 0.25f)
                {
                    AiPowerEnable();
                }
            }
        }
        else if (type == 1)
        {
            if (p2HasPower1)
            {
                p2HasPower1 = false;
                if (myTurn == 2)
                {
                    buttonPowerAnim1.CrossFade("notactived", 0);
                    buttonPowerAnim1.gameObject.SetActive(false);
                }
                audioP2.clip = chomaghSfx[charNum2];
                audioP2.Play();
                char2Animator.CrossFade("chomagh_zadan", 0);
                currentSoosi.GetComponent<Animator>().CrossFade("chomagh_khordan", 0);
                if (isAI)
                {
                    aiUsedChomagh = true;
                }
            }
            else
            {
                p2Cancel = true;
                if (p2HasPower2)
                {
                    p2HasPower2 = false;
                    // Player two's power2 payout is a fifth of player one's round score, floored,
                    // so score1 = 14 gives score2 = 2.
                    score2 = Mathf.FloorToInt(score1 * 0.2f);
                    if (myTurn == 2)
                    {
                        buttonPowerAnim2.CrossFade("notactived", 0);
                        buttonPowerAnim2.gameObject.SetActive(false);
                    }
                }
                else
                {
                    score2 = 0;
                }
                scoreText2.text = (score2 + sumScore2).ToString();
                if (myTurn == 2)
                {
                    audioP2.clip = soosmarSfx[myBacktory.myChar];
                    audioP2.Play();
                }
                else if (isAI)
                {
                    audioP2.clip = soosmarSfx[charNum2];
                    audioP2.Play();
                }
                char2Animator.CrossFade("gire_temsa", 0);
                currentSoosi.GetComponent<Animator>().CrossFade("gire_temsa1", 0);
            }
        }
        if (p1Cancel && p2Cancel)
        {
            EndGame();
        }
        else if (!p2Cancel && myTurn == 2)
        {
            StartCoroutine(MoveShow2());
            selected = false;
        }
        // Bot decision after each solo landing, once player one is out and the first solo jump has
        // happened.
        if (isAI)
        {
            if (p1Cancel && !p2Cancel)
            {
                if (aiFirstStepDone)
                {
                    // A bot that has already used power1 to survive a trap banks its score at
                    // once.
                    if (aiUsedChomagh)
                    {
                        StartCoroutine(AiCancel());
                    }
                    else
                    {
                        float rand = UnityEngine.Random.value;
                        // A higher round score pushes the bot toward stopping. With score2 = 10
                        // the roll gains 0.2, so the bot jumps again only when the raw value is
                        // below 0.3; from 25 points on, the sum is always at least 0.5.
                        rand = rand + (score2 * 0.02f);//until 50 point
                        if (rand < 0.5f)
                        {
                            StartCoroutine(AiSelectAndMove());
                        }
                        else if (rand >= 0.5f)
                        {
                            // Past the threshold the bot still jumps if it holds power1, and it
                            // never stops with 0 or 1 points.
                            if (p2HasPower1)
                            {
                                StartCoroutine(AiSelectAndMove());
                            }
                            else
                            {
                                if (score2 > 1)
                                {
                                    StartCoroutine(AiCancel());
                                }
                                else
                                {
                                    StartCoroutine(AiSelectAndMove());
                                }
                            }
                        }
                    }
                }
            }
        }
        p1Mesh.sortingOrder = Mathf.FloorToInt(-char1Transform.position.y + 10);
        p2Mesh.sortingOrder = Mathf.FloorToInt(-char2Transform.position.y + 10);
    }

    /// <summary>
    /// The local player banks the round score and leaves the round. This is only allowed with a
    /// positive round score and while still in.
    /// </summary>
    public void CancelTurn()
    {
        if (myTurn == 1)
        {
            if (!p1Cancel && score1 > 0)
            {
                GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                foreach (GameObject block in allBlocks)
                {
                    block.GetComponent<Animator>().CrossFade("def", 0);
                }
                p1Cancel = true;
                char1Animator.CrossFade("enseraf", 0);
                GetComponent<AudioSource>().clip = cancelSfx[myBacktory.myChar];
                GetComponent<AudioSource>().Play();
                currentBlock1 = null;
                if (!isAI)
                {
                    backtoryManager.SendEvent("1", "cancel");
                }
                if (p2Cancel)
                {
                    Debug.Log("P2 is OUT END GAME");
                    EndGame(); //end game
                }
                else if (isAI)
                {
                    // In the bot game, player one quitting hands the rest of the round to the
                    // bot's solo jumps.
                    StartCoroutine(AiSelectAndMove());
                }
            }
        }
        else if (myTurn == 2)
        {
            if (!p2Cancel && score2 > 0)
            {
                GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
                foreach (GameObject block in allBlocks)
                {
                    block.GetComponent<Animator>().CrossFade("def", 0);
                }
                p2Cancel = true;
                currentBlock2 = null;
                if (!isAI)
                {
                    backtoryManager.SendEvent("2", "cancel");
                }
                // If player one was already out, this cancel ends the round. The cancel sound
                // plays either way.
                if (p1Cancel)
                {
                    Debug.Log("P1 is OUT END GAME");
                    EndGame();  //end game
                }
                GetComponent<AudioSource>().clip = cancelSfx[myBacktory.myChar];
                GetComponent<AudioSource>().Play();
            }
        }
    }

    /// <summary>
    /// Runs 2.5 s after a round ends, adds both round scores into the sums, then either settles the
    /// match after the third round or rebuilds the grid for the next one.
    /// </summary>
    IEnumerator NextRound()
    {
        isFinished = true;
        yield return new WaitForSeconds(2.5f);
        totalRounds++;
        sumScore1 += score1;
        sumScore2 += score2;
        // The third finished round ends the match; EnemyLeft reaches this early by presetting
        // totalRounds to 2.
        if (totalRounds == 3)
        {
            Debug.Log("END GAME");
            char1Transform.position = char1InitPosition;
            char2Transform.position = char2InitPosition;
            endMenu.SetActive(true);
            if (sumScore1 > sumScore2)
            {
                if (myTurn == 1)
                {
                    // Winner's trophies are 6 plus a tenth of their own total, so 47 gives 6 + 4 =
                    // 10. The division is integer, so FloorToInt already receives a whole number.
                    plusScore = 6 + Mathf.FloorToInt(sumScore1 / 10);
                    finalText.text = "! ﻯﺪﺷ ﻩﺪﻧﺮﺑ";
                    PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 1000);
                    prizeText.text = "+" + 1000;
                    Invoke("Open2X", 2);
                    winEffect.SetActive(true);
                    prizeUI.SetActive(true);
                    GetComponent<AudioSource>().clip = winSfx[myBacktory.myChar];
                    GetComponent<AudioSource>().Play();
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", 1000, "win", "nakhori");
                    GameAnalytics.NewDesignEvent("result:win:nakhori");
                }
                else
                {
                    finalText.text = "! ﻰﺘﺧﺎﺑ ";
                    // Loser's trophies are -10 plus a tenth of their own total, so 23 gives -10 +
                    // 2 = -8.
                    plusScore = -10 + Mathf.FloorToInt(sumScore2 / 10);
                    GetComponent<AudioSource>().clip = loseSfx[myBacktory.myChar];
                    GetComponent<AudioSource>().Play();
                    avatarImageEnd.sprite = avatarLoseSprites[myBacktory.myChar];
                    prizeText.text = "0";
                }
                char1Animator.CrossFade("win", 0);
                char2Animator.CrossFade("lose", 0);
            }
            else if (sumScore1 < sumScore2)
            {
                if (myTurn == 2)
                {
                    plusScore = 6 + Mathf.FloorToInt(sumScore2 / 10);
                    finalText.text = "! ﻯﺪﺷ ﻩﺪﻧﺮﺑ";
                    PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 1000);
                    prizeText.text = "+" + 1000;
                    Invoke("Open2X", 2);
                    winEffect.SetActive(true);
                    prizeUI.SetActive(true);
                    GetComponent<AudioSource>().clip = winSfx[myBacktory.myChar];
                    GetComponent<AudioSource>().Play();
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", 1000, "win", "nakhori");
                    GameAnalytics.NewDesignEvent("result:win:nakhori");
                }
                else
                {
                    finalText.text = "! ﻰﺘﺧﺎﺑ ";
                    plusScore = -10 + Mathf.FloorToInt(sumScore1 / 10);
                    GetComponent<AudioSource>().clip = loseSfx[myBacktory.myChar];
                    GetComponent<AudioSource>().Play();
                    avatarImageEnd.sprite = avatarLoseSprites[myBacktory.myChar];
                    prizeText.text = "0";
                    GameAnalytics.NewDesignEvent("result:lose:nakhori");
                }
                char1Animator.CrossFade("lose", 0);
                char2Animator.CrossFade("win", 0);
            }
            else if (sumScore1 == sumScore2)
            {
                // A draw gives only a tenth of the player's own total, for example 35 gives 3.
                if (myTurn == 1)
                {
                    plusScore = Mathf.FloorToInt(sumScore1 / 10);
                }
                else if (myTurn == 2)
                {
                    plusScore = Mathf.FloorToInt(sumScore2 / 10);
                }
                finalText.text = "ﻯﻭﺎﺴﻣ ";
                prizeText.text = "0";
                char1Animator.CrossFade("win", 0);
                char2Animator.CrossFade("win", 0);
            }
            // The 15 XP bonus is given only for a positive trophy change, so a draw below 10
            // points earns none.
            if (plusScore > 0)
            {
                finalTropyText.text = "+" + plusScore;
                PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp") + 15);
                xpText.text = "+ 15";
            }
            else
            {
                finalTropyText.text = "" + plusScore;
            }
            PlayerPrefs.SetInt("trophy", PlayerPrefs.GetInt("trophy") + plusScore);
            // The stored trophy count is clamped so it never goes below zero.
            if (PlayerPrefs.GetInt("trophy") < 0)
            {
                PlayerPrefs.SetInt("trophy", 0);
            }
            FindObjectOfType<api>().TrySubmitScore();
        }
        else
        {
            // For a round that is not the last: fade, wait 1 s, destroy all blocks and all objects
            // tagged "Respawn", reset the per-round state and rebuild the grid.
            fadeAnimator.CrossFade("roundFade", 0);
            yield return new WaitForSeconds(1);
            GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
            foreach (GameObject block in allBlocks)
            {
                Destroy(block);
            }
            GameObject[] madeLosePrefabs = GameObject.FindGameObjectsWithTag("Respawn");
            foreach (GameObject soosk in madeLosePrefabs)
            {
                Destroy(soosk);
            }
            endText.text = string.Empty;
            endText.gameObject.SetActive(true);
            currentRow = 1;
            currentColumn = 0;
            // designColumn is reset so that player one's next TypeDesign starts again at column 0.
            designColumn = 0;
            basePos = initBasePos;
            currentId = 0;
            score1 = 0;
            score2 = 0;
            scoreText1.text = (score1 + sumScore1).ToString();
            scoreText2.text = (score2 + sumScore2).ToString();
            // Both players rejoin the next round, whatever they did in the last one.
            p1Cancel = false;
            p2Cancel = false;
            selected = false;
            // Same seed block as StartGame, because MakeBlock assumes row 0 of column 0 already
            // exists.
            tempBlock = Instantiate(blockPrefab, new Vector3(basePos.x, basePos.y, 1), Quaternion.identity);
            tempBlock.SendMessage("GetRow", 0);
            tempBlock.SendMessage("GetName", "bl" + 0);
            char1Transform.position = char1InitPosition;
            char2Transform.position = char2InitPosition;
            StartCoroutine(MakeBlock());  //make blocks
            char1Animator.CrossFade("idle", 0);
            char2Animator.CrossFade("idle", 0);
        }
    }

    void Open2X()
    {
        popup2X.SetActive(true);
    }

    /// <summary>
    /// Reads the "games" record with id dbId and increments the integer field named by data,
    /// asynchronously; both requests only log their outcome.
    /// </summary>
    void SaveWinLoseData(string data)
    {
        Backtory.Core.Public.BacktoryQuery gamesQuery = new Backtory.Core.Public.BacktoryQuery("games");
        gamesQuery.GetInBackground(dbId, response =>
                {
                    if (response.Successful)
                    {
                        Backtory.Core.Public.BacktoryObject objectDetail = response.Body;
                        objectDetail[data] = int.Parse(objectDetail[data].ToString()) + 1;
                        objectDetail.SaveInBackground(response2 =>
                            {
                                if (response2.Successful)
                                {
                                    Debug.Log(response2.Successful);
                                }
                                else
                                {
                                    Debug.Log(response2.Code);
                                }
                            });
                    }
                    else
                    {
                        Debug.Log("failed; " + response.Message);
                    }
                });
    }

    /// <summary>
    /// Submits the received current score plus this match's plusScore, never below zero, to the
    /// weekly board when weeklyGame.isWeekly is set and to "nakhori" otherwise. For example, 5 +
    /// (-8) submits 0.
    /// </summary>
    void RecieveCurrentScore(int currentScore)
    {
        Debug.Log("RecieveCurrentScore :" + currentScore);

        if (!weeklyGame.isWeekly)
        {
            if (currentScore + plusScore > 0)
            {
                backtoryManager.SendScore("nakhori", "score", currentScore + plusScore);
            }
            else
            {
                backtoryManager.SendScore("nakhori", "score", 0);
            }
        }
        else
        {
            if (currentScore + plusScore > 0)
            {
                backtoryManager.SendScore("weekly", "score", currentScore + plusScore);
            }
            else
            {
                backtoryManager.SendScore("weekly", "score", 0);
            }
        }
    }

    /// <summary>
    /// Highlights player one's reachable blocks using the same distance window that SendPos
    /// accepts.
    /// </summary>
    void MoveShow()
    {
        GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
        foreach (GameObject block in allBlocks)
        {
            if (char1Transform.position.x - block.transform.position.x > 1)
            {
                if (char1Transform.position.x - block.transform.position.x < 2)
                {
                    if (Mathf.Abs(char1Transform.position.y - block.transform.position.y) < 1.5)
                    {
                        block.GetComponent<Animator>().CrossFade("highlight", 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same highlight for player two after a 0.1 s delay.
    /// </summary>
    IEnumerator MoveShow2()
    {
        yield return new WaitForSeconds(0.1f);
        GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
        foreach (GameObject block in allBlocks)
        {
            if (char2Transform.position.x - block.transform.position.x > 1)
            {
                if (char2Transform.position.x - block.transform.position.x < 2)
                {
                    if (Mathf.Abs(char2Transform.position.y - block.transform.position.y) < 1.5)
                    {
                        block.GetComponent<Animator>().CrossFade("highlight", 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Types columns 0 to 5 by recursion. For each column it picks nulls[column] random blocks
    /// named "bl" + column as type 1, then rewards[column] more as type 2. Each pick is removed
    /// from objects, so no block is typed twice.
    /// </summary>
    void TypeDesign()
    {
        GameObject[] blocks = GameObject.FindGameObjectsWithTag("block");
        objects.Clear();
        foreach (GameObject block in blocks)
            if (block.name == "bl" + designColumn)
                objects.Add(block);
        for (int i = 0; i < nulls[designColumn]; i++)
        {
            var rand = Random.Range(0, objects.Count);
            objects[rand].SendMessage("GetType", 1);
            objects.Remove(objects[rand]);
        }
        for (int i = 0; i < rewards[designColumn]; i++)
        {
            var rand = Random.Range(0, objects.Count);
            objects[rand].SendMessage("GetType", 2);
            objects.Remove(objects[rand]);
        }
        // After column 5, every block is serialized as "&id=type", for example "&3=1&4=0&5=2", and
        // sent to player two; the bot game skips sending.
        if (designColumn < 5)
        {
            designColumn++;
            TypeDesign();
        }
        else
        {
            designString = string.Empty;
            var blocksEnd = GameObject.FindGameObjectsWithTag("block");
            foreach (var blockEnd in blocksEnd)
            {
                designString += "&" + blockEnd.GetComponent<block>().id + "=" + blockEnd.GetComponent<block>().type;
            }
            if (!isAI)
            {
                backtoryManager.SendEvent(designString, "design");
            }
        }
    }

    /// <summary>
    /// For each block, checks the keys "0" to Count-1 and copies the type whose key equals the
    /// block's id; designData must hold a key for every value in that range.
    /// </summary>
    void TypeDesign2()
    {
        GameObject[] blocks = GameObject.FindGameObjectsWithTag("block");
        foreach (GameObject block in blocks)
            for (int i = 0; i < designData.Count; i++)
                if (block.GetComponent<block>().id == i)
                    block.GetComponent<block>().type = int.Parse(designData["" + i]);
    }

    public void Show()
    {
        GameObject[] allBlocks = GameObject.FindGameObjectsWithTag("block");
        foreach (GameObject block in allBlocks)
        {
            block.SendMessage("Show");
        }
    }

    /// <summary>
    /// Stops movement and starts NextRound only if none is pending, so the several paths that call
    /// this in the same round produce one round change.
    /// </summary>
    public void EndGame()
    {
        canMove = false;
        end.Play();
        if (!isFinished)
            StartCoroutine(NextRound());
    }

    /// <summary>
    /// Lets movement resume and points player one's target back at the position captured in Start.
    /// </summary>
    public void Return()
    {
        canMove = true;
        charNewPos1 = prevCharPos;
    }

    /// <summary>
    /// A reward pickup gives player one 3 points, unless player one is already out. The local
    /// player hears it through the shared source and the opponent through audioP1.
    /// </summary>
    public void GetReward1()
    {
        if (!p1Cancel)
        {
            char1Animator.CrossFade("coin", 0);
            Instantiate(rewardPrefab, char1Transform.position, Quaternion.identity);
            plus3R.CrossFade("+3R_come", 0);
            score1 += 3;
            scoreText1.text = (score1 + sumScore1).ToString();
            if (myTurn == 1)
            {
                GetComponent<AudioSource>().clip = sekkeSfx[myBacktory.myChar];
                GetComponent<AudioSource>().Play();
            }
            else
            {
                audioP1.clip = sekkeSfx[charNum1];
                audioP1.Play();
            }
        }
    }

    /// <summary>
    /// Same +3 reward for player two, through the shared source when local and through audioP2
    /// otherwise.
    /// </summary>
    public void GetReward2()
    {
        if (!p2Cancel)
        {
            char2Animator.CrossFade("coin", 0);
            Instantiate(rewardPrefab, char2Transform.position, Quaternion.identity);
            plus3L.CrossFade("+3L_come", 0);
            score2 += 3;
            scoreText2.text = (score2 + sumScore2).ToString();
            if (myTurn == 2)
            {
                GetComponent<AudioSource>().clip = sekkeSfx[myBacktory.myChar];
                GetComponent<AudioSource>().Play();
            }
            else
            {
                audioP2.clip = sekkeSfx[charNum2];
                audioP2.Play();
            }
        }
    }
    /// <summary>
    /// The local player arms power1: the flag is set, the hand attachment is shown and, online, the
    /// activation is sent so the other side can set it too.
    /// </summary>
    public void Powre1Enable()
    {
        if (myTurn == 1)
        {
            p1HasPower1 = true;
            char1Animator.CrossFade("chomagh_on", 0);
            char1Animator.GetComponent<Spine.Unity.SkeletonAnimator>().Skeleton.SetAttachment("Hand", "chomagh");
        }
        else if (myTurn == 2)
        {
            p2HasPower1 = true;
            char2Animator.CrossFade("chomagh_on", 0);
            char2Animator.GetComponent<Spine.Unity.SkeletonAnimator>().Skeleton.SetAttachment("Hand", "chomagh");
        }
        buttonPowerAnim1.CrossFade("actived", 0);
        var data = new Dictionary<string, string>() {
            {"type","power1"},
            {"player",""+myTurn}
        };
        if (!isAI)
        {
            backtoryManager.SendEventArray(data);
        }
    }

    /// <summary>
    /// insuredPoint is snapshot from score1 only when player one does not already hold power2, so a
    /// repeat activation keeps the first snapshot.
    /// </summary>
    public void Powre2Enable()
    {
        if (!p1HasPower2)
        {
            insuredPoint = score1;
        }
        if (myTurn == 1)
        {
            p1HasPower2 = true;
        }
        else if (myTurn == 2)
        {
            p2HasPower2 = true;
        }
        buttonPowerAnim2.CrossFade("actived", 0);
        var data = new Dictionary<string, string>() {
            {"type","power2"},
            {"player",""+myTurn}
        };
        if (!isAI)
        {
            backtoryManager.SendEventArray(data);
        }
    }

    /// <summary>
    /// Casts along +z from player one's position; the block hit, which MakeBlock places at z = 1,
    /// receives EndMove with player number 1.
    /// </summary>
    private void CheckBloack1()
    {
        RaycastHit hit;
        Ray ray = new Ray(char1Transform.position, Vector3.forward);
        if (Physics.Raycast(ray, out hit))
        {
            Transform objectHit = hit.transform;
            if (hit.transform.tag == "block")
            {
                objectHit.SendMessage("EndMove", 1);
            }
        }
    }

    private void CheckBloack2()
    {
        RaycastHit hit;
        Ray ray = new Ray(char2Transform.position, Vector3.forward);
        if (Physics.Raycast(ray, out hit))
        {
            Transform objectHit = hit.transform;
            if (hit.transform.tag == "block")
            {
                objectHit.SendMessage("EndMove", 2);
            }
        }
    }

    /// <summary>
    /// Update moves player one only while this flag is set.
    /// </summary>
    public void StartMove1()
    {
        isInMove1 = true;
    }
    /// <summary>
    /// Parameterless overload that shares its name with the scoring EndMove1(int, int); it only
    /// stops Update from moving player one.
    /// </summary>
    public void EndMove1()
    {
        isInMove1 = false;
    }

    public void StartMove2()
    {
        isInMove2 = true;
    }
    public void EndMove2()
    {
        isInMove2 = false;
    }

    /// <summary>
    /// Spawns a trap object and gives it the same depth order as the characters, so a trap at y =
    /// -1.15 draws at 11.
    /// </summary>
    public void makeSoosi(Vector3 pos)
    {
        currentSoosi = Instantiate(soosiPrefab, pos, Quaternion.identity);
        currentSoosi.GetComponent<MeshRenderer>().sortingOrder = Mathf.FloorToInt(-pos.y + 10);
    }
    /// <summary>
    /// A departed opponent forfeits: their totals are zeroed and the round counter is set to 2 so
    /// the next NextRound, which counts one more, ends the match.
    /// </summary>
    void EnemyLeft(string username)
    {
        playerLeftText.text = username + " left game";
        playerLeftUI.SetActive(true);
        if (myTurn == 1)
        {
            sumScore2 = 0;
            score2 = 0;
            totalRounds = 2;
            EndGame();
        }
        else if (myTurn == 2)
        {
            sumScore1 = 0;
            score1 = 0;
            totalRounds = 2;
            EndGame();
        }
    }

    /// <summary>
    /// Loads the "ghasr" scene.
    /// </summary>
    public void Retry()
    {
        SceneManager.LoadScene("ghasr");
    }
    void Update()
    {
        if (onlineGameStarted)
        {
            // The power1 hand attachment is re-applied every frame while held, so it stays visible
            // through animation changes.
            if (p1HasPower1)
            {
                p1Skeleton.Skeleton.SetAttachment("Hand", "chomagh");
            }
            if (p2HasPower1)
            {
                p2Skeleton.Skeleton.SetAttachment("Hand", "chomagh");
            }
        }
        if (canMove)
        {
            // Each moving character travels at 10 units per second toward its target.
            if (isInMove1)
                char1Transform.position = Vector2.MoveTowards(char1Transform.position, charNewPos1, Time.deltaTime * 10);
            if (isInMove2)
                char2Transform.position = Vector2.MoveTowards(char2Transform.position, charNewPos2, Time.deltaTime * 10);
        }
        // Both characters must be within 0.1 of their targets, so a player who sits out the step
        // needs a target equal to where they stand, which SelectAi sets for a cancelled bot. On
        // arrival, movement stops and each character's block is checked once.
        if (Vector2.Distance(char1Transform.position, charNewPos1) < 0.1f && Vector2.Distance(char2Transform.position, charNewPos2) < 0.1f && canMove && !canceling)
        {
            canMove = false;
            CheckBloack1();
            CheckBloack2();
        }
    }

    /// <summary>
    /// Starts a local match against the bot: the player is always player one, the bot is player two
    /// with a generated name, and the grid is built as in StartGame.
    /// </summary>
    public void StartGameAI()
    {
        LogText.text = string.Empty;
        charNum1 = myBacktory.myChar;
        chars1[charNum1].SetActive(true);
        char1Animator = chars1[charNum1].GetComponent<Animator>();
        p1Skeleton = chars1[charNum1].GetComponent<Spine.Unity.SkeletonAnimator>();
        avatarImage1.sprite = avatarSprites[charNum1];
        p1Mesh = chars1[charNum1].GetComponent<MeshRenderer>();

        isAI = true;
        onlineGameStarted = true;
        OnlineMatchUI.SetActive(false);
        tempBlock = Instantiate(blockPrefab, new Vector3(basePos.x, basePos.y, 1), Quaternion.identity);
        tempBlock.SendMessage("GetRow", 0);
        tempBlock.SendMessage("GetName", "bl" + 0);
        myTurn = 1;
        playerName1 = "player1";
        if (myBacktory.isLogin)
        {
            playerName1 = Backtory.Core.Public.BacktoryUser.CurrentUser.Username;
        }
        playerName2 = NameGenerator.GenerateName();
        nameText1.text = playerName1;
        nameText2.text = playerName2;

        // The bot's character always differs from the player's: 0 gives 1 to 3, 1 gives 2 or 3, 2
        // gives 0 or 1, and 3 gives 0 to 2, since the int range excludes its maximum.
        if (charNum1 == 0)
        {
            charNum2 = UnityEngine.Random.Range(1, 4);
        }
        else if (charNum1 == 1)
        {
            charNum2 = UnityEngine.Random.Range(2, 4);
        }
        else if (charNum1 == 2)
        {
            charNum2 = UnityEngine.Random.Range(0, 2);
        }
        else if (charNum1 == 3)
        {
            charNum2 = UnityEngine.Random.Range(0, 3);
        }
        chars2[charNum2].SetActive(true);
        char2Animator = chars2[charNum2].GetComponent<Animator>();
        p2Skeleton = chars2[charNum2].GetComponent<Spine.Unity.SkeletonAnimator>();
        avatarImage2.sprite = avatarSprites[charNum2];
        p2Mesh = chars2[charNum2].GetComponent<MeshRenderer>();
        StartCoroutine(MakeBlock());
        GameObject.Find("PageLoading").SetActive(false);
    }

    /// <summary>
    /// The bot's pick for a shared step, started right after player one's pick in SendPos; it waits
    /// 0.1 to 3 s unless the bot is already out.
    /// </summary>
    IEnumerator SelectAi()
    {
        if (!p2Cancel)
            yield return new WaitForSeconds(Random.Range(0.1f, 3));
        if (!p2Cancel)
        {
            var allBlocks = GameObject.FindGameObjectsWithTag("block");
            List<GameObject> blocks = new List<GameObject>();
            for (int i = 0; i < allBlocks.Length; i++)
            {
                blocks.Add(allBlocks[i]);
            }
            List<GameObject> nextBlocks = new List<GameObject>();
            foreach (GameObject block in blocks)
            {
                if (char2Transform.position.x - block.transform.position.x > 1)
                {
                    if (char2Transform.position.x - block.transform.position.x < 2)
                    {
                        if (Mathf.Abs(char2Transform.position.y - block.transform.position.y) < 1.5)
                        {
                            nextBlocks.Add(block);
                        }
                    }
                }
            }

            // Light trap avoidance: the first candidate is dropped if it is type 1 and others
            // remain, and on jumps 3, 6, 9 and so on the last one is screened too. Other
            // candidates can still be traps.
            aiJumpCount++;
            if (nextBlocks[0].GetComponent<block>().type == 1 && nextBlocks.Count > 1)
            {
                nextBlocks.Remove(nextBlocks[0]);
            }
            if (aiJumpCount % 3 == 0)
            {
                if (nextBlocks[nextBlocks.Count - 1].GetComponent<block>().type == 1 && nextBlocks.Count>1)
                {
                    nextBlocks.Remove(nextBlocks[nextBlocks.Count-1]);
                }

            }
            int rand = Random.Range(0, nextBlocks.Count);
            charNewPos2 = nextBlocks[rand].transform.position;
        }
        else
        {
            // A bot that is out keeps its current position as target, so Update's arrival check
            // passes for it.
            charNewPos2 = char2Transform.position;
        }
        // Starts the step for both players at once; the shared AudioSource ends up playing player
        // one's jump clip when player one is still in.
        canMove = true;
        if (!p2Cancel)
        {
            GetComponent<AudioSource>().clip = jumpSfx[charNum2];
            GetComponent<AudioSource>().Play();
        }
        if (!p1Cancel)
        {
            GetComponent<AudioSource>().clip = jumpSfx[charNum1];
            GetComponent<AudioSource>().Play();
        }
        if (!p1Cancel)
            char1Animator.CrossFade("jump", 0);
        if (!p2Cancel)
            char2Animator.CrossFade("jump", 0);
        LogText.text = string.Empty;
    }

    /// <summary>
    /// The bot's solo jump after player one is out: it waits 1 to 3 s and then uses the same
    /// candidate window and trap screening as SelectAi.
    /// </summary>
    IEnumerator AiSelectAndMove()
    {
        yield return new WaitForSeconds(Random.Range(1f, 3f));
        if (!p2Cancel)
        {
            var allBlocks = GameObject.FindGameObjectsWithTag("block");
            List<GameObject> blocks = new List<GameObject>();
            for (int i = 0; i < allBlocks.Length; i++)
            {
                blocks.Add(allBlocks[i]);
            }
            List<GameObject> nextBlocks = new List<GameObject>();
            foreach (GameObject block in blocks)
            {
                if (char2Transform.position.x - block.transform.position.x > 1)
                {
                    if (char2Transform.position.x - block.transform.position.x < 2)
                    {
                        if (Mathf.Abs(char2Transform.position.y - block.transform.position.y) < 1.5)
                        {
                            nextBlocks.Add(block);
                        }
                    }
                }
            }

            aiJumpCount++;
            if (nextBlocks[0].GetComponent<block>().type == 1 && nextBlocks.Count > 1)
            {
                nextBlocks.Remove(nextBlocks[0]);
            }
            if (aiJumpCount % 3 == 0)
            {
                if (nextBlocks[nextBlocks.Count - 1].GetComponent<block>().type == 1 && nextBlocks.Count > 1)
                {
                    nextBlocks.Remove(nextBlocks[nextBlocks.Count-1]);
                }

            }
            int rand = Random.Range(0, nextBlocks.Count);
            charNewPos2 = nextBlocks[rand].transform.position;
            canMove = true;
            GetComponent<AudioSource>().clip = jumpSfx[charNum2];
            GetComponent<AudioSource>().Play();
            char2Animator.CrossFade("jump", 0);
            LogText.text = string.Empty;
            aiFirstStepDone = true;
        }
    }

    /// <summary>
    /// The bot banks its round score after 0 to 3 s and, if player one is also out, ends the round.
    /// </summary>
    IEnumerator AiCancel()
    {
        yield return new WaitForSeconds(Random.Range(0f, 3f));
        p2Cancel = true;
        char2Animator.CrossFade("enseraf", 0);
        if (p1Cancel)
        {
            Debug.Log("P1 is OUT END GAME");
            EndGame(); //end game
        }
        audioP2.clip = cancelSfx[charNum2];
        audioP2.Play();
    }

    /// <summary>
    /// Gives the bot power1 the first time this runs and ignores later calls for the rest of the
    /// game.
    /// </summary>
    void AiPowerEnable()
    {
        if (!aiUsedPower)
        {
            aiUsedPower = true;
            p2HasPower1 = true;
            char2Animator.CrossFade("chomagh_on", 0);
        }
    }
}
