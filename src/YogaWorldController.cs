/*
 * Runs a two-player pose-matching duel over three rounds. The opponent is either a remote player,
 * reached through backtoryManager events, or a local bot. Each round draws three correct poses per
 * side (1-based pose numbers), shows the local side's poses after a countdown, then takes three
 * picks through selectButtons. Once the opponent's picks are known, checkAnswersAnimation scores
 * both sides slot by slot and calls resetRound, which starts the next round or, after the third,
 * ShowWinner and the end screen. The lockThread flag is shared by every coroutine and blocks input
 * while animations run. The frameIsNear and frameOnTouch flags are raised from outside through
 * ItsNear and StartEvent, and the coroutines wait on them.
 */
using Backtory.Core.Public;
using GameAnalyticsSDK;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;
 

/// <summary>
/// Holds all round state in fields, so coroutines started from different entry points (StartGameAI,
/// StartGame, GetEventArray, resetRound) cooperate only through these flags and arrays.
/// </summary>
public class YogaWorldController : MonoBehaviour
{
    /// <summary>
    /// leftPlayer and rightPlayer are replaced in SetupSprites by the active child of LPs and RPs,
    /// so any Inspector value is only used before setup.
    /// </summary>
    public GameObject leftPlayer;
    public GameObject rightPlayer;
    public GameObject[] leftPoses;
    public GameObject[] rightPoses;
    public GameObject showPanel;
    public GameObject rightShowPanel;
    public GameObject leftButtons;
    public GameObject rightButtons;
 
    /// <summary>
    /// Five pose objects, indexed by pose number minus one; SetupSprites gives them the local
    /// palette and showButtons clones them into the show panel.
    /// </summary>
    public GameObject[] leftPossesSprites;
    public GameObject[] rightPossesSprites;
    public GameObject readyText;
    /// <summary>
    /// Each has five children, one per pose; checkAnswersAnimation activates child trueButton - 1
    /// for the frame that travels toward a character.
    /// </summary>
    public GameObject leftFrames, rightFrames;
    /// <summary>
    /// Five choice buttons whose first child is an Image that SetupSprites fills with the local
    /// side's pose sprite.
    /// </summary>
    public GameObject Choices;
    /// <summary>
    /// leftScore and rightScore count misses, incremented by playerAnimation; EndWin and EndLose
    /// subtract them to get the trophy bonus.
    /// </summary>
    public GameObject leftScore;
    public GameObject rightScore;
    /// <summary>
    /// leftScoreP and rightScoreP count correct picks; ShowWinner compares these two to choose the
    /// winner.
    /// </summary>
    public GameObject leftScoreP;
    public GameObject rightScoreP;
    public GameObject winningStatus;
    /// <summary>
    /// Set by StartEvent; playerAnimation waits for it before playing the miss reaction.
    /// </summary>
    public bool frameOnTouch;
    /// <summary>
    /// Set by ItsNear while a frame moves; checkAnswersAnimation waits on it after each frame
    /// starts and clears it afterwards.
    /// </summary>
    public bool frameIsNear;
    /// <summary>
    /// Counts finished rounds; resetRound increments it and ends the match when it reaches 3.
    /// </summary>
    private int numOfRounds;
    
    /// <summary>
    /// One frame set per character index 0 to 3, each needing at least five sprites because
    /// SetupSprites reads indices 0 to 4.
    /// </summary>
    public Sprite[] FrameSprites1;
    public Sprite[] FrameSprites2;
    public Sprite[] FrameSprites3;
    public Sprite[] FrameSprites4;
    /// <summary>
    /// Plain pose sprites per character for the buttons and clones; the Stroke sets below are used
    /// only for the demo object Pos.
    /// </summary>
    public Sprite[] PosSprites1;
    public Sprite[] PosSprites2;
    public Sprite[] PosSprites3;
    public Sprite[] PosSprites4;
    public Sprite[] PosSpritesStroke1;
    public Sprite[] PosSpritesStroke2;
    public Sprite[] PosSpritesStroke3;
    public Sprite[] PosSpritesStroke4;

    /// <summary>
    /// Each has one child per character index; SetupSprites activates child p1Index under LPs and
    /// p2Index under RPs.
    /// </summary>
    public GameObject LPs;
    public GameObject RPs;
    /// <summary>
    /// Avatars is used for the in-game avatars and the winning end screen; AvatarsL replaces it on
    /// the end screen after a loss.
    /// </summary>
    public Sprite[] Avatars;
    public Sprite[] AvatarsL;
    public Image leftAvatar;
    public Image rightAvatar;
    /// <summary>
    /// Demo object whose sprite is swapped and whose "move" trigger is fired for each correct pose
    /// in posShowAnimation and replayItem.
    /// </summary>
    public GameObject Pos;
    /// <summary>
    /// Receives a "hit" trigger before each frame is revealed in checkAnswersAnimation.
    /// </summary>
    public GameObject Wey;
    /// <summary>
    /// Spectator1 and Spectator2 each hold four children, one per character, of which
    /// SetupSpectators leaves exactly one active.
    /// </summary>
    public GameObject Spectator1;
    public GameObject Spectator2;
    private int Spectator3;
    private int Spectator4;
    /// <summary>
    /// Character indices 0 to 3 for the left and right side; Start makes them differ, which
    /// SetupSpectators relies on.
    /// </summary>
    private int p1Index;
    private int p2Index;

    public GameObject EndWindow;
    public GameObject SekkeImage;
    public GameObject EndWindowAvatar;
    public Text WinText;
    public Text prizeText;
    /// <summary>
    /// Number of picks made this round; Delete uses it to find the pose currently being guessed,
    /// and resetRound sets it back to 0.
    /// </summary>
    int currentSelectedIndex = 0;
    /// <summary>
    /// While true, Update hides ItemsL and selectButtons, replay and Delete ignore input;
    /// posShowAnimation, replayItem and checkAnswersAnimation set and clear it.
    /// </summary>
    private bool lockThread = false;
    private WaitForSeconds wfs = new WaitForSeconds(2.5f);
    /// <summary>
    /// Cached waits: wfs2 separates pose slots in checkAnswersAnimation and wfs3 spaces the demo
    /// poses 4.5 s apart.
    /// </summary>
    private WaitForSeconds wfs2 = new WaitForSeconds(0.5f);
    private WaitForSeconds wfs3 = new WaitForSeconds(4.5f);
    private int rightAnimHash = Animator.StringToHash("frameAnimationRight");
    private int leftAnimHash = Animator.StringToHash("Left");
    /// <summary>
    /// When a side's flag is set, its wrong picks still count as correct in checkAnswersAnimation;
    /// resetRound clears both each round.
    /// </summary>
    private bool ShieldItemLeft = false;
    private bool ShieldItemRight = false;

    public GameObject popup2X;
    
    /// <summary>
    /// Power-up items, hidden at start when the matching myBacktory flag is off and never re-shown
    /// by this class.
    /// </summary>
    [SerializeField] private GameObject Item1;
    [SerializeField] private GameObject Item2;
    [SerializeField] private GameObject Item3;

    //effect
    public ParticleSystem Confetti;

    // wey_controller
    [SerializeField] private Wey_Controller wey_;

    //Online
    public myBacktory backtoryManager;
    /// <summary>
    /// 1 means the local player is the left side, 2 the right side; 0 until GetMyTurn or
    /// StartGameAI sets it, and several branches do nothing for 0.
    /// </summary>
    private int myTurnNumber = 0;
    private string p1Name;
    private string p2Name;
    public Text p1NameUI;
    public Text p2NameUI;

    private bool startGame = false;
    public GameObject WaitImage;

    public GameObject WinStatusText;

    /// <summary>
    /// Raised in GetEventArray when the opponent's picks arrive; WaitForSelection polls it and
    /// resetRound clears it.
    /// </summary>
    private bool selectedValuesEventRecieved = false;

    public GameObject ItemsL;
    public GameObject ItemsR;

    /// <summary>
    /// Set by StartGame; resetRound uses it to choose between the network path and the bot path for
    /// the next round.
    /// </summary>
    private bool onlineGame = false;

    //botGame variables
    private bool isFirst = false;
    /// <summary>
    /// isFirst and isSecond are set in Start from the saved win keys; while either is true the bot
    /// misses every pose.
    /// </summary>
    private bool isSecond = false;
    /// <summary>
    /// Trophy change computed in EndWin or EndLose and later added to the leaderboard score in
    /// RecieveCurrentScore.
    /// </summary>
    private int plusScore;
    public Text trophyText;
    public Text xpText;

    public Text endText;

    public GameObject endEffect;
    public GameObject prizeUI;

    public string lbID;

    //database id;
    public string dbId;

    /// <summary>
    /// Reads the win history, hides inactive power-ups and picks two different characters, one of
    /// which is the local player's myBacktory.myChar.
    /// </summary>
    private void Start()
    {
        // At most one flag is set: isFirst when no win is saved yet, isSecond when only the first
        // win key exists.
        if (!PlayerPrefs.HasKey("firstWin"))
        {
            isFirst = true;
        }
        else if (!PlayerPrefs.HasKey("secondWin"))
        {
            isSecond = true;
        }

        InitializePowerUps();

        p1Index = myBacktory.myChar;
        Debug.Log(myBacktory.myChar);
        // Example for turn 1 with myChar 2: p1Index is 2, and p2Index is rerolled from 0 to 3
        // until it is not 2.
        if (myTurnNumber == 1)
        {
            p1Index = myBacktory.myChar;
            p2Index = p1Index;
            while (p2Index == p1Index)
            {
                p2Index = Random.Range(0, 4);
            }
        }
        else if (myTurnNumber == 2)
        {
            // For turn 2 the local character goes on the right; p1Index still holds myChar from
            // above and is rerolled until it differs.
            p2Index = myBacktory.myChar;
            p1Index = p1Index;
            while (p2Index == p1Index)
            {
                p1Index = Random.Range(0, 4);
            }
        }
        else
        {
            // With no turn assigned yet, the local character stays on the left and the right side
            // gets a random different one.
            p2Index = p1Index;
            while (p2Index == p1Index)
            {
                p2Index = Random.Range(0, 4);
            }
        }
        // Analytics design event recording that this screen was opened.
        GameAnalytics.NewDesignEvent("openScreen:raghs");
        
    }

    /// <summary>
    /// Only hides items; an item whose flag is on keeps whatever active state the scene gave it.
    /// </summary>
    private void InitializePowerUps()
    {
        if (!myBacktory.power1Active)
        {
            Item1.SetActive(false);
        }
        if (!myBacktory.power2Active)
        {
            Item2.SetActive(false);
        }
        if (!myBacktory.power3Active)
        {
            Item3.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the two characters that are not playing as spectators. Removing both player indices
    /// from {0,1,2,3} leaves exactly two entries, which fill spectatorIndices[0] and [1].
    /// </summary>
    private void SetupSpectators()
    {
        List<int> playerIndices = new List<int>();
        playerIndices.Add(p1Index);
        playerIndices.Add(p2Index);
        List<int> spectatorIndices = new List<int>();
        spectatorIndices.Add(0);
        spectatorIndices.Add(1);
        spectatorIndices.Add(2);
        spectatorIndices.Add(3);
        foreach (var playerIndex in playerIndices)
        {
            spectatorIndices.Remove(playerIndex);
        }

        // All eight spectator children are turned off first, so only the two chosen characters
        // remain visible.
        for (int i = 0; i < 4; i++)
        {
            Spectator1.transform.GetChild(i).gameObject.SetActive(false);
            Spectator2.transform.GetChild(i).gameObject.SetActive(false);
        }

        Spectator1.transform.GetChild(spectatorIndices[0]).gameObject.SetActive(true);
        Spectator2.transform.GetChild(spectatorIndices[1]).gameObject.SetActive(true);
    }

    /// <summary>
    /// Applies the chosen characters: avatars, active character objects, per-side frame sprites and
    /// the local side's pose sprites, mirrored for turn 1.
    /// </summary>
    private void SetupSprites(int p1Index, int p2Index)
    {
        leftAvatar.sprite = Avatars[p1Index];
        // For turn 0 the end-window avatar is left unchanged here; EndWin and EndLose set it again
        // anyway.
        if(myTurnNumber==1)
        EndWindowAvatar.GetComponent<Image>().sprite = Avatars[p1Index];
        else if(myTurnNumber==2)
            EndWindowAvatar.GetComponent<Image>().sprite = Avatars[p2Index];
        rightAvatar.sprite = Avatars[p2Index];
        LPs.transform.GetChild(p1Index).gameObject.SetActive(true);
        RPs.transform.GetChild(p2Index).gameObject.SetActive(true);
        // From here on, every animator and sound call on leftPlayer and rightPlayer goes to these
        // activated children.
        leftPlayer = LPs.transform.GetChild(p1Index).gameObject;
        rightPlayer = RPs.transform.GetChild(p2Index).gameObject;
        Sprite[] FrameSprites;
        Sprite[] FrameSpritesRight;
        // Indices 0 to 2 are matched explicitly, and any other value falls through to the fourth
        // set.
        if (p1Index == 0)
            FrameSprites = FrameSprites1;
        else if (p1Index == 1)
            FrameSprites = FrameSprites2;
        else if (p1Index == 2)
            FrameSprites = FrameSprites3;
        else
            FrameSprites = FrameSprites4;
        if (p2Index == 0)
            FrameSpritesRight = FrameSprites1;
        else if (p2Index == 1)
            FrameSpritesRight = FrameSprites2;
        else if (p2Index == 2)
            FrameSpritesRight = FrameSprites3;
        else
            FrameSpritesRight = FrameSprites4;
        // Frame children 0 to 4 line up with pose numbers 1 to 5, so leftFrames child k shows the
        // frame for pose k + 1.
        for (int i = 0; i < 5; i++)
        {
            leftFrames.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = FrameSprites[i];
            rightFrames.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = FrameSpritesRight[i];
        }

        // The buttons always show the local side's palette: p1Index for turn 1, p2Index for any
        // other turn.
        Sprite[] PosSprites;
        if (myTurnNumber == 1)
        {
            if (p1Index == 0)
                PosSprites = PosSprites1;
            else if (p1Index == 1)
                PosSprites = PosSprites2;
            else if (p1Index == 2)
                PosSprites = PosSprites3;
            else
                PosSprites = PosSprites4;
        }
        else if (p2Index == 0)
            PosSprites = PosSprites1;
        else if (p2Index == 1)
            PosSprites = PosSprites2;
        else if (p2Index == 2)
            PosSprites = PosSprites3;
        else
            PosSprites = PosSprites4;

        for (int i = 0; i < 5; i++)
        {
            (Choices.transform.GetChild(i).transform.GetChild(0)).GetComponent<Image>().sprite = PosSprites[i];
            leftPossesSprites[i].GetComponent<SpriteRenderer>().sprite = PosSprites[i];
            // Turn 1 flips the sprites with x scale -1, presumably to face the left character's
            // direction; other turns reset the scale to 1.
            if (myTurnNumber == 1)
            {
                leftPossesSprites[i].transform.localScale = new Vector3(-1, 1, 1);
                ((Choices.transform.GetChild(i).transform.GetChild(0)).GetComponent<RectTransform>())
                    .localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                leftPossesSprites[i].transform.localScale = new Vector3(1, 1, 1);
                ((Choices.transform.GetChild(i).transform.GetChild(0)).GetComponent<RectTransform>())
                    .localScale = new Vector3(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Raises frameOnTouch; any playerAnimation coroutine waiting on it then plays its miss
    /// reaction.
    /// </summary>
    public void StartEvent()
    {
        frameOnTouch = true;
    }

    /// <summary>
    /// Syncs the power-up item panel with lockThread every frame, so items can only be used while
    /// input is open.
    /// </summary>
    private void Update()
    {
        if (lockThread)
            ItemsL.SetActive(false);
        else
            ItemsL.SetActive(true);
        // Pressing Q starts ShowWinner immediately, regardless of round progress.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            StartCoroutine(ShowWinner());
        }
    }

    /// <summary>
    /// Chooses the result from the correct-pick counts, plays win animations, schedules the end
    /// screen 4 s later and walks both characters off screen.
    /// </summary>
    IEnumerator ShowWinner()
    {
        lockThread = true;
        ItemsL.SetActive(false);
        Confetti.Play();
        // Both texts are parsed as integers each time, so they must always hold plain numbers.
        if (int.Parse(leftScoreP.GetComponent<Text>().text) > int.Parse(rightScoreP.GetComponent<Text>().text))
        {
            leftPlayer.GetComponent<Animator>().SetInteger("win", 1);
            // Left ahead means a win for turn 1 and a loss for turn 2; with turn 0 no end screen
            // is scheduled.
            if (myTurnNumber == 1)
            {
                Invoke("EndWin", 4f);
            }
            else if (myTurnNumber == 2)
            {
                Invoke("EndLose", 4f);
            }


            yield return new WaitForSeconds(1.5f);
            leftPlayer.GetComponent<Animator>().SetInteger("win", 2);
            rightPlayer.GetComponent<Animator>().SetInteger("win", 3);
            // Negating the x scale turns each character around before it walks away.
            leftPlayer.transform.localScale = new Vector3(-leftPlayer.transform.localScale.x,
                leftPlayer.transform.localScale.y, leftPlayer.transform.localScale.z);
            rightPlayer.transform.localScale = new Vector3(-rightPlayer.transform.localScale.x,
                rightPlayer.transform.localScale.y, rightPlayer.transform.localScale.z);

            // Each frame moves 0.05 units, and the loop ends only once both are past x = ±11; a
            // character at x = -3 needs 161 frames.
            while (true)
            {
                leftPlayer.transform.position += 0.05f * Vector3.left;
                rightPlayer.transform.position += 0.05f * Vector3.right;
                if (leftPlayer.transform.position.x < -11f &&
                    rightPlayer.transform.position.x > 11f)
                    break;
                yield return null;
            }
        }
        else if (int.Parse(leftScoreP.GetComponent<Text>().text) < int.Parse(rightScoreP.GetComponent<Text>().text))
        {
            // Right ahead is the mirror case: a win for turn 2 and a loss for turn 1.
            if (myTurnNumber == 2)
            {
                Invoke("EndWin", 4f);
            }
            else if (myTurnNumber == 1)
            {
                Invoke("EndLose", 4f);
            }

            rightPlayer.GetComponent<Animator>().SetInteger("win", 1);
            yield return new WaitForSeconds(1.5f);
            rightPlayer.GetComponent<Animator>().SetInteger("win", 2);
            leftPlayer.GetComponent<Animator>().SetInteger("win", 3);
            leftPlayer.transform.localScale = new Vector3(-leftPlayer.transform.localScale.x,
                leftPlayer.transform.localScale.y, leftPlayer.transform.localScale.z);
            rightPlayer.transform.localScale = new Vector3(-rightPlayer.transform.localScale.x,
                rightPlayer.transform.localScale.y, rightPlayer.transform.localScale.z);

            while (true)
            {
                leftPlayer.transform.position += 0.05f * Vector3.left;
                rightPlayer.transform.position += 0.05f * Vector3.right;
                if (leftPlayer.transform.position.x < -11f &&
                    rightPlayer.transform.position.x > 11f)
                    break;
                yield return null;
            }
        }
        else
        {
            // On a tie both characters celebrate and the draw screen follows.
            Invoke("Draw", 4f);
            leftPlayer.GetComponent<Animator>().SetInteger("win", 1);
            rightPlayer.GetComponent<Animator>().SetInteger("win", 1);
            yield return new WaitForSeconds(1.5f);
            leftPlayer.GetComponent<Animator>().SetInteger("win", 2);
            rightPlayer.GetComponent<Animator>().SetInteger("win", 2);
            leftPlayer.transform.localScale = new Vector3(-leftPlayer.transform.localScale.x,
                leftPlayer.transform.localScale.y, leftPlayer.transform.localScale.z);
            rightPlayer.transform.localScale = new Vector3(-rightPlayer.transform.localScale.x,
                rightPlayer.transform.localScale.y, rightPlayer.transform.localScale.z);

            while (true)
            {
                leftPlayer.transform.position += 0.05f * Vector3.left;
                rightPlayer.transform.position += 0.05f * Vector3.right;
                if (leftPlayer.transform.position.x < -11f &&
                    rightPlayer.transform.position.x > 11f)
                    break;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Ignored while an animation holds lockThread; otherwise replays the local side's correct
    /// poses.
    /// </summary>
    public void replay()
    {
        if (!lockThread)
        {
            StartCoroutine(replayItem(myTurnNumber));
        }
    }

    /// <summary>
    /// Works only for turn 1, hiding one wrong button for the pose currently being picked;
    /// selectButtons shows all buttons again after the next pick.
    /// </summary>
    public void Delete()
    {
        if (myTurnNumber == 1)
        {
            if (!lockThread)

            {
                // Example: if the correct pose is 2, wrongPoses becomes {1,3}, and Random.Range(0, 2)
                // picks index 0 or 1. The third slot of wrongPoses is unused.
                int truePose = trueLeftButtons[currentSelectedIndex];
                // Collects poses 1 to 3 except the correct one; when the correct pose is 4 or 5
                // none is skipped and all three slots fill.
                int j = 0;
                int[] wrongPoses = new int[3];
                for (int i = 1; i <= 3; i++)
                {
                    if (truePose == i)
                        continue;
                    wrongPoses[j] = i;
                    j++;
                }

                // Pose numbers are 1-based, so button child hiddenPose - 1 is the one hidden.
                int hiddenPose = wrongPoses[Random.Range(0, 2)];
                (leftButtons.transform.GetChild(hiddenPose - 1)).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Plays the local side's three poses again with 4.5 s gaps, in its own palette as
    /// posShowAnimation does, hiding the pick buttons until it finishes.
    /// </summary>
    IEnumerator replayItem(int turn)
    {
        lockThread = true;
        leftButtons.GetComponent<Animator>().SetTrigger("hide");
        Sprite[] PosSprites;
        // The local side is chosen by the turn argument: p1Index for 1 and p2Index otherwise,
        // matching posShowAnimation's choice.
        int charIndex = (turn == 1) ? p1Index : p2Index;
        if (charIndex == 0)
            PosSprites = PosSpritesStroke1;
        else if (charIndex == 1)
            PosSprites = PosSpritesStroke2;
        else if (charIndex == 2)
            PosSprites = PosSpritesStroke3;
        else
            PosSprites = PosSpritesStroke4;
        int type, i;
        for (i = 0; i < 3; i++)
        {
            // Pose values run from 1, so sprite index type - 1 is used.
            type = (turn == 1) ? trueLeftButtons[i] : trueRightButtons[i];
            Pos.GetComponent<SpriteRenderer>().sprite = PosSprites[type - 1];
            if (myTurnNumber == 1)
            {
                Pos.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                Pos.transform.localScale = new Vector3(1, 1, 1);
            }

            Pos.GetComponent<Animator>().SetTrigger("move");
            type = trueLeftButtons[i];
            yield return wfs3;
        }

        leftButtons.GetComponent<Animator>().SetTrigger("show");
        // Clearing the lock re-enables picking, and Update shows the items again on the next
        // frame.
        if (lockThread)
            lockThread = false;
        yield return null;
    }


    /// <summary>
    /// Sets the local side's shield for this round and sends a PowerUp event, so the other client
    /// sets the same side's flag in GetEventArray.
    /// </summary>
    public void Shield(bool isLeft)
    {
        if (myTurnNumber == 1)
            ShieldItemLeft = true;
        else if (myTurnNumber == 2)
            ShieldItemRight = true;
        Dictionary<string, string> eventArray = new Dictionary<string, string>()
        {
            {"type", "PowerUp"},
            {"PUType", "Shield"},
            {"player", myTurnNumber + ""}
        };
        SendEvent(eventArray);
    }

    /// <summary>
    /// Records one pick for the local side into the shared queue and the slot arrays, then shows it
    /// in the panel.
    /// </summary>
    public void selectButtons(int posType)
    {
        if (!lockThread)
        {
            int maxmoves = 3;
            // A fourth pick in the same round is only logged and ignored.
            if (SelectedButtons.Count == maxmoves)
            {
                Debug.Log("maximum moves is " + maxmoves);
                return;
            }

            // After Enqueue, Count is the 1-based slot number; a second pick of pose 4 by turn 1
            // writes selected[1] = 4 and selectedLeft[1] = 4.
            SelectedButtons.Enqueue(posType);
            selected[SelectedButtons.Count - 1] = posType;
            if (myTurnNumber == 1)
            {
                selectedLeft[SelectedButtons.Count - 1] = posType;
            }
            else if (myTurnNumber == 2)
            {
                selectedRight[SelectedButtons.Count - 1] = posType;
            }

            // showButtons also reads SelectedButtons.Count, so it must run after Enqueue to place
            // the clone in the right slot.
            showButtons(posType);
            // Advancing the index moves Delete to the next pose, and reactivating all five buttons
            // undoes any button Delete hid.
            currentSelectedIndex++;
            (leftButtons.transform.GetChild(0)).gameObject.SetActive(true);
            (leftButtons.transform.GetChild(1)).gameObject.SetActive(true);
            (leftButtons.transform.GetChild(2)).gameObject.SetActive(true);
            (leftButtons.transform.GetChild(3)).gameObject.SetActive(true);
            (leftButtons.transform.GetChild(4)).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clones the pose object for posType (1 to 5) into the show-panel slot of the latest pick;
    /// other values leave showGO null.
    /// </summary>
    private void showButtons(int posType)
    {
        Vector3 pos = (showPanel.GetComponent<Transform>().GetChild(SelectedButtons.Count - 1)).transform.position;
        GameObject showGO = null;
        if (posType == 1)
            showGO = leftPossesSprites[0];
        else if (posType == 2)
            showGO = leftPossesSprites[1];
        else if (posType == 3)
            showGO = leftPossesSprites[2];
        else if (posType == 4)
            showGO = leftPossesSprites[3];
        else if (posType == 5)
            showGO = leftPossesSprites[4];

        // The clone is placed one unit toward the camera from the slot and parented to it; keeping
        // it in buttonsBeingShown lets resetRound destroy it.
        buttonsBeingShown[SelectedButtons.Count - 1] = Instantiate(showGO,
            pos - Vector3.forward * 1, Quaternion.identity,
            showPanel.GetComponent<Transform>().GetChild(SelectedButtons.Count - 1).transform);

        // The third pick completes the round's choice, so the buttons are hidden until the next
        // demo shows them.
        if (SelectedButtons.Count == 3)
            leftButtons.GetComponent<Animator>().SetTrigger("hide");
    }

    /// <summary>
    /// Raised from outside while a frame travels; checkAnswersAnimation waits on this before posing
    /// the character.
    /// </summary>
    public void ItsNear()
    {
        frameIsNear = true;
    }

    public void CollisionWithFrame()
    {
    }

    /// <summary>
    /// Waits for frameOnTouch, then plays the side's rotate reaction and adds one to that side's
    /// miss count.
    /// </summary>
    IEnumerator playerAnimation(bool left)
    {
        while (!frameOnTouch)
            yield return null;
        if (left)
        {
            leftPlayer.GetComponentInChildren<Animator>().SetTrigger("rotate");
            leftScore.GetComponent<Text>().text = (int.Parse(leftScore.GetComponent<Text>().text) + 1).ToString();
        }
        else
        {
            rightPlayer.GetComponentInChildren<Animator>().SetTrigger("rotate");
            rightScore.GetComponent<Text>().text = (int.Parse(rightScore.GetComponent<Text>().text) + 1).ToString();
        }

        // Clearing the flag makes the next miss wait for a fresh touch.
        frameOnTouch = false;

        yield return null;
    }

    private void disableSpRenderers()
    {
        for (int i = 0; i < 3; i++)
        {
            leftPlayer.transform.GetChild(i).gameObject.SetActive(false);
            rightPlayer.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the countdown, then the three correct poses for the local side, then unlocks input.
    /// The countDownDone flag hands control from CountDown to this coroutine and is reset so the next round
    /// waits again.
    /// </summary>
    IEnumerator posShowAnimation()
    {
        lockThread = true;
        StartCoroutine(CountDown());
        while (!countDownDone)
            yield return null;
        countDownDone = false;
        // The demo uses the Stroke palette of the local side's character.
        Sprite[] PosSprites;
        if (myTurnNumber == 1)
        {
            if (p1Index == 0)
                PosSprites = PosSpritesStroke1;
            else if (p1Index == 1)
                PosSprites = PosSpritesStroke2;
            else if (p1Index == 2)
                PosSprites = PosSpritesStroke3;
            else
                PosSprites = PosSpritesStroke4;
        }
        else
        {
            if (p2Index == 0)
                PosSprites = PosSpritesStroke1;
            else if (p2Index == 1)
                PosSprites = PosSpritesStroke2;
            else if (p2Index == 2)
                PosSprites = PosSpritesStroke3;
            else
                PosSprites = PosSpritesStroke4;
        }

        // Each client shows only its own side's correct poses: trueLeftButtons for turn 1 and
        // trueRightButtons otherwise.
        if (myTurnNumber == 1)
        {
            int type, i;
            for (i = 0; i < 3; i++)
            {
                type = trueLeftButtons[i];
                Pos.GetComponent<SpriteRenderer>().sprite = PosSprites[type - 1];
                if (myTurnNumber == 1)
                {
                    Pos.transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    Pos.transform.localScale = new Vector3(1, 1, 1);
                }

                Pos.GetComponent<Animator>().SetTrigger("move");
                type = trueRightButtons[i];
                // Three poses at 4.5 s each, after the 4 s countdown, keep input locked for about
                // 17.5 s per round.
                yield return wfs3;
            }
        }
        else
        {
            int type, i;
            for (i = 0; i < 3; i++)
            {
                type = trueRightButtons[i];
                Pos.GetComponent<SpriteRenderer>().sprite = PosSprites[type - 1];
                if (myTurnNumber == 1)
                {
                    Pos.transform.localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    Pos.transform.localScale = new Vector3(1, 1, 1);
                }

                Pos.GetComponent<Animator>().SetTrigger("move");

                yield return wfs3;
            }
        }


        // The demo is over, so input opens and the pick buttons are shown.
        if (lockThread)
            lockThread = false;
        leftButtons.GetComponent<Animator>().SetTrigger("show");
        yield return null;
    }

    /// <summary>
    /// Reveals each of the three slots, left side then right, scoring hits and misses, then hands
    /// over to resetRound.
    /// </summary>
    IEnumerator checkAnswersAnimation()
    {
        lockThread = true;

        for (int i = 0; i < 3; i++)
        {
            Wey.GetComponent<Animator>().SetTrigger("hit");
            wey_.playSound();
            yield return new WaitForSeconds(0.5f);
            leftFrames.transform.GetChild(trueLeftButtons[i] - 1).gameObject.SetActive(true);
            // A pick counts as a miss only if it differs from the correct pose and no shield is
            // active; misses break the frame and gray the local slot.
            if ((trueLeftButtons[i] != selectedLeft[i]) && (!ShieldItemLeft))
            {
                leftPlayer.GetComponent<AroosiPlayer>().playSadSound();
                FindObjectOfType<FrameScript>().Break = true;

                if (myTurnNumber == 1)
                {
                    showPanel.transform.GetChild(i).transform.GetChild(0).GetComponent<SpriteRenderer>().color =
                        Color.gray;
                }

                StartCoroutine(playerAnimation(true));
            }
            else
            {
                // A hit or a shielded miss adds one to the correct-pick count used by ShowWinner.
                leftScoreP.GetComponent<Text>().text = (int.Parse(leftScoreP.GetComponent<Text>().text) + 1).ToString();
                leftPlayer.GetComponent<AroosiPlayer>().playHappySound();
            }

            // Panel child 3 is a marker moved just above slot i, at z = -3 in front of the panel.
            showPanel.transform.GetChild(3).gameObject.SetActive(true);

            showPanel.transform.GetChild(3).position =
                new Vector3(showPanel.transform.GetChild(i).position.x,
                    showPanel.transform.GetChild(i).position.y + 0.1f, -3f);
            leftFrames.transform.GetChild(trueLeftButtons[i] - 1).GetComponent<Animator>().SetTrigger("move");
            Debug.Log(frameIsNear);
            // Stalls until ItsNear is called during the frame's move animation.
            while (!frameIsNear)
                yield return null;

            frameIsNear = false;
            // The pos parameter takes the player's pick, so the character strikes the chosen pose
            // even when it is wrong.
            leftPlayer.GetComponent<Animator>().SetInteger("pos", selectedLeft[i]);
            yield return new WaitForSeconds(3.0f);
            // The touch flag is reset before the next frame so a stale touch cannot release a
            // later playerAnimation.
            frameOnTouch = false;
            leftFrames.transform.GetChild(trueLeftButtons[i] - 1).gameObject.SetActive(false);

            Wey.GetComponent<Animator>().SetTrigger("hit");
            wey_.playSound();
            yield return new WaitForSeconds(0.5f);
            rightFrames.transform.GetChild(trueRightButtons[i] - 1).gameObject.SetActive(true);
            if ((trueRightButtons[i] != selectedRight[i]) && (!ShieldItemRight))
            {
                StartCoroutine(playerAnimation(false));
                if (myTurnNumber == 2)
                {
                    showPanel.transform.GetChild(i).transform.GetChild(0).GetComponent<SpriteRenderer>().color =
                        Color.gray;
                }

                FindObjectOfType<FrameScript>().Break = true;
                rightPlayer.GetComponent<AroosiPlayer>().playSadSound();
            }
            else
            {
                rightPlayer.GetComponent<AroosiPlayer>().playHappySound();
                rightScoreP.GetComponent<Text>().text =
                    (int.Parse(rightScoreP.GetComponent<Text>().text) + 1).ToString();
            }

            rightFrames.transform.GetChild(trueRightButtons[i] - 1).GetComponent<Animator>().SetTrigger("move");
            while (!frameIsNear)
                yield return null;

            frameIsNear = false;

            rightPlayer.GetComponent<Animator>().SetInteger("pos", selectedRight[i]);

            yield return new WaitForSeconds(3.0f);
            rightFrames.transform.GetChild(trueRightButtons[i] - 1).gameObject.SetActive(false);
            frameOnTouch = false;

            // Per slot the fixed waits add up to 0.5 + 3 + 0.5 + 3 + 0.5 = 7.5 s, plus the time
            // the two frames take to arrive.
            yield return wfs2;
        }

        // The lock is cleared here, but resetRound sets it again until the next demo finishes.
        lockThread = false;
        resetRound();
        yield return null;
    }

    /// <summary>
    /// Ends the match after the third round; otherwise clears this round's picks and starts the
    /// next round on the network path or the bot path.
    /// </summary>
    void resetRound()
    {
        selectedValuesEventRecieved = false;
        currentSelectedIndex = 0;
        // On the third call the function returns right after starting ShowWinner, leaving the last
        // round's picks and clones in place.
        numOfRounds++;
        if (numOfRounds == 3)
        {
            StartCoroutine(ShowWinner());
            return;
        }

        readyText.GetComponent<Text>().text = "3";
        SelectedButtonsLeft.Clear();
        SelectedButtonsRight.Clear();
        SelectedButtons.Clear();
        trueButtonsLeft.Clear();
        trueButtonsRight.Clear();
        // Online, only turn 1 draws and sends new poses; both clients wait for three local picks.
        if (onlineGame)
        {
            if (myTurnNumber == 1)
                SendNewRandomValues();
            StartCoroutine(WaitForSelection());
        }
        else
        {
            // The bot round redraws all five slots per side from 1 to 5 and restarts both the bot
            // wait and the demo.
            int left = 0;
            int right = 0;
            for (int i = 0; i < 5; i++)
            {
                left = Random.Range(1, 6);
                right = Random.Range(1, 6);
                trueLeftButtons[i] = left;
                trueRightButtons[i] = right;
            }

            StartCoroutine(WaitForSelectionBotSection());
            StartCoroutine(posShowAnimation());
        }
        

        // Destroys this round's pick clones and starts an empty array for the next round.
        foreach (var shownButton in buttonsBeingShown)
        {
            Destroy(shownButton);
        }

        buttonsBeingShown = new GameObject[3];
        showPanel.transform.GetChild(3).gameObject.SetActive(false);
        rightShowPanel.transform.GetChild(3).gameObject.SetActive(false);
        // Input stays locked until posShowAnimation unlocks it; for turn 2 that starts when the
        // new poses arrive in GetEventArray.
        lockThread = true;

        ShieldItemLeft = false;
        ShieldItemRight = false;
    }

    public void Shake()
    {
        StartCoroutine(CameraShake());
    }

    /// <summary>
    /// Jitters the main camera for 0.5 s, then puts it back exactly where it started.
    /// </summary>
    IEnumerator CameraShake()
    {
        float elapsed = 0.0f;
        float duration = 0.5f;
        Vector3 originalCamPos = Camera.main.transform.position;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // damper stays 1 for the first 75% and falls linearly to 0; at elapsed 0.4, 4 × 0.8 -
            // 3 = 0.2 gives damper 0.8 and offsets up to ±0.16.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= 0.2f * damper;
            y *= 0.2f * damper;

            Camera.main.transform.position = new Vector3(originalCamPos.x + x, originalCamPos.y + y, originalCamPos.z);

            yield return null;
        }

        Camera.main.transform.position = originalCamPos;
    }

    /// <summary>
    /// Turn 1 only: draws three poses per side from 1 to 3, sends them under keys "1" to "6", and
    /// starts the demo.
    /// </summary>
    void SendNewRandomValues()
    {
        if (myTurnNumber == 1)
        {
            ItemsL.SetActive(true);
            leftButtons.SetActive(true);
            int left = 0;
            int right = 0;
            for (int i = 0; i < 3; i++)
            {
                left = Random.Range(1, 4);
                right = Random.Range(1, 4);
                trueLeftButtons[i] = left;
                trueRightButtons[i] = right;
            }

            // Keys "1" to "3" hold the left poses and "4" to "6" the right; GetEventArray reads
            // the same keys for turn 2.
            Dictionary<string, string> eventArray = new Dictionary<string, string>()
            {
                {"type", "initialRandomValues"},
                {"1", trueLeftButtons[0] + ""},
                {"2", trueLeftButtons[1] + ""},
                {"3", trueLeftButtons[2] + ""},
                {"4", trueRightButtons[0] + ""},
                {"5", trueRightButtons[1] + ""},
                {"6", trueRightButtons[2] + ""}
            };
            SendEvent(eventArray);
            lockThread = true;
            StartCoroutine(posShowAnimation());
        }
    }

    /// <summary>
    /// The first-round version of the draw: the same message, but with poses drawn from 1 to 5.
    /// </summary>
    void SetupOnlineScene()
    {
        if (myTurnNumber == 1)
        {
            ItemsL.SetActive(true);
            leftButtons.SetActive(true);
            int left = 0;
            int right = 0;
            for (int i = 0; i < 3; i++)
            {
                left = Random.Range(1, 6);
                right = Random.Range(1, 6);
                trueLeftButtons[i] = left;
                trueRightButtons[i] = right;
            }

            Dictionary<string, string> eventArray = new Dictionary<string, string>()
            {
                {"type", "initialRandomValues"},
                {"1", trueLeftButtons[0] + ""},
                {"2", trueLeftButtons[1] + ""},
                {"3", trueLeftButtons[2] + ""},
                {"4", trueRightButtons[0] + ""},
                {"5", trueRightButtons[1] + ""},
                {"6", trueRightButtons[2] + ""}
            };
            SendEvent(eventArray);
            lockThread = true;
            StartCoroutine(posShowAnimation());
        }
    }

    /// <summary>
    /// Waits for three local picks, sends them with this client's turn, then waits for the
    /// opponent's picks before checking answers.
    /// </summary>
    IEnumerator WaitForSelection()
    {
        Debug.Log(SelectedButtons.Count);
        while (SelectedButtons.Count != 3)
        {
            yield return null;
        }

        Debug.Log(SelectedButtons.Count);

        // The turn is sent as text so the receiver can ignore its own echo and fill the correct
        // side.
        Dictionary<string, string> selectedValues = new Dictionary<string, string>()
        {
            {"type", "selectedValues"},
            {"player", myTurnNumber + ""},
            {"1", selected[0] + ""},
            {"2", selected[1] + ""},
            {"3", selected[2] + ""}
        };
        SendEvent(selectedValues);
        // Both clients then run checkAnswersAnimation on the same true and selected arrays.
        while (!selectedValuesEventRecieved)
        {
            yield return null;
        }

        StartCoroutine(checkAnswersAnimation());
    }

    /// <summary>
    /// Cancels the bot fallback scheduled in OnEnable and sets up the first online round.
    /// </summary>
    void StartGame()
    {
        CancelInvoke("StartGameAI");
        WaitImage.SetActive(false);
        SetupOnlineScene();
        SetupSprites(p1Index, p2Index);
        SetupSpectators();
        StartCoroutine(WaitForSelection());
        onlineGame = true;
    }

    void GetPlayerName0(string name)
    {
        p1Name = name;
        p1NameUI.text = name;
    }

    void GetPlayerName1(string name)
    {
        p2Name = name;
        p2NameUI.text = name;
    }

    void GetMyTurn(int turn)
    {
        myTurnNumber = turn;
    }

    /// <summary>
    /// Dispatches incoming events by their "type" entry; each handled type reads fixed keys and
    /// parses them as integers.
    /// </summary>
    public void GetEventArray(Dictionary<string, string> dataArray)
    {
        // Only the right-side client accepts drawn poses, since turn 1 produced them itself.
        if ((dataArray["type"].Equals("initialRandomValues")) && (myTurnNumber == 2))
        {
            // Player 2 shows its items and pose buttons when the round's poses arrive, as player 1
            // does when it draws them.
            ItemsL.SetActive(true);
            leftButtons.SetActive(true);
            trueLeftButtons[0] = int.Parse(dataArray["1"]);
            trueLeftButtons[1] = int.Parse(dataArray["2"]);
            trueLeftButtons[2] = int.Parse(dataArray["3"]);
            trueRightButtons[0] = int.Parse(dataArray["4"]);
            trueRightButtons[1] = int.Parse(dataArray["5"]);
            trueRightButtons[2] = int.Parse(dataArray["6"]);
            lockThread = true;
            Debug.Log(dataArray["1"]);
            Debug.Log(dataArray["2"]);
            Debug.Log(dataArray["3"]);
            StartCoroutine(posShowAnimation());
        }

        // Picks from this client's own turn are skipped; the other side's three picks fill
        // selectedLeft or selectedRight.
        if ((dataArray["type"].Equals("selectedValues")) && (!dataArray["player"].Equals(myTurnNumber + "")))
        {
            if (dataArray["player"].Equals("1"))
            {
                selectedLeft[0] = int.Parse(dataArray["1"]);
                selectedLeft[1] = int.Parse(dataArray["2"]);
                selectedLeft[2] = int.Parse(dataArray["3"]);
            }

            if (dataArray["player"].Equals("2"))
            {
                selectedRight[0] = int.Parse(dataArray["1"]);
                selectedRight[1] = int.Parse(dataArray["2"]);
                selectedRight[2] = int.Parse(dataArray["3"]);
            }

            selectedValuesEventRecieved = true;
        }

        // A shield from the other player sets the flag for that player's side.
        if ((dataArray["type"].Equals("PowerUp")) && (!dataArray["player"].Equals(myTurnNumber + "")))
        {
            if (dataArray["player"].Equals("1"))
            {
                ShieldItemLeft = true;
            }

            if (dataArray["player"].Equals("2"))
            {
                ShieldItemRight = true;
            }
        }
    }

    public void SendEvent(Dictionary<string, string> data)
    {
        backtoryManager.SendEventArray(data);
    }

    public void OnEnable()
    {
        // Schedules the bot match 8 to 14 s later (integer Random.Range excludes 15), unless
        // StartGame cancels it first.
        Application.logMessageReceivedThreaded += HandleLog;
        Invoke("StartGameAI", Random.Range(8, 15));
    }

    public void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    public void HandleLog(string logString, string stackTrace, LogType type)
    {
    }

    #region Bot game

    /// <summary>
    /// Starts a bot match with the local player fixed as turn 1 on the left, then runs the demo and
    /// the bot's pick coroutine together.
    /// </summary>
    public void StartGameAI()
    {
        if (myBacktory.isLogin)
        {
            p1NameUI.text = BacktoryUser.CurrentUser.Username;
        }
        else
        {
            p1NameUI.text = "Player1";
        }

        p2NameUI.text = NameGenerator.GenerateName();

        WaitImage.SetActive(false);
        myTurnNumber = 1;
        ItemsL.SetActive(true);
        SetupBotScene();
        SetupSprites(p1Index, p2Index);
        SetupSpectators();
        StartCoroutine(posShowAnimation());
        StartCoroutine(WaitForSelectionBotSection());
    }


    /// <summary>
    /// Bot first round draws three poses per side from 1 to 3, without sending anything.
    /// </summary>
    void SetupBotScene()
    {
        if (myTurnNumber == 1)
        {
            ItemsL.SetActive(true);
            leftButtons.SetActive(true);
            int left = 0;
            int right = 0;
            for (int i = 0; i < 3; i++)
            {
                left = Random.Range(1, 4);
                right = Random.Range(1, 4);
                trueLeftButtons[i] = left;
                trueRightButtons[i] = right;
            }
        }
    }

    /// <summary>
    /// After the player's three picks, makes the bot's picks for the right side and starts the
    /// answer check.
    /// </summary>
    IEnumerator WaitForSelectionBotSection()
    {
        Debug.Log(SelectedButtons.Count);
        while (SelectedButtons.Count != 3)
        {
            yield return null;
        }

        // i in 0 to 4; values 0 to 2 copy the correct pose (3 in 5), and 3 or 4 pick randomly from
        // 1 to 3. With correct poses in 1 to 3 this is right 3/5 + 2/5 × 1/3 = 11/15 of the time.
        int i = Random.Range(0, 5);
        if (i != 3 && i != 4)
            selectedRight[0] = trueRightButtons[0];
        else
            selectedRight[0] = Random.Range(1, 4);

        i = Random.Range(0, 5);
        if (i != 3 && i != 4)
            selectedRight[1] = trueRightButtons[1];
        else
            selectedRight[1] = Random.Range(1, 4);

        i = Random.Range(0, 5);
        if (i != 3 && i != 4)
            selectedRight[2] = trueRightButtons[2];
        else
            selectedRight[2] = Random.Range(1, 4);

        // During the player's first or second game without a win, each bot pick is rerolled until
        // it differs from the correct one, so the bot misses all three.
        if (isFirst || isSecond)
        {
            while (selectedRight[0] == trueRightButtons[0])
            {
                selectedRight[0] = Random.Range(1, 4);
            }

            while (selectedRight[1] == trueRightButtons[1])
            {
                selectedRight[1] = Random.Range(1, 4);
            }

            while (selectedRight[2] == trueRightButtons[2])
            {
                selectedRight[2] = Random.Range(1, 4);
            }
        }

        StartCoroutine(checkAnswersAnimation());
    }

    #endregion

    /// <summary>
    /// Records the win, computes and stores the trophy gain, grants xp and coins, and shows the win
    /// screen.
    /// </summary>
    private void EndWin()
    {
        // The first win sets firstWin and the second sets secondWin; after that, Start no longer
        // makes the bot lose on purpose.
        if (!PlayerPrefs.HasKey("firstWin"))
        {
            PlayerPrefs.SetInt("firstWin", 1);
        }
        else if (!PlayerPrefs.HasKey("secondWin"))
        {
            PlayerPrefs.SetInt("secondWin", 1);
        }


        ghasrManager.wonGame = true;
        // minus is the left misses minus the right misses; it is divided by 50 in integers before
        // the cast. So 120 gives 8 + 2 = 10, and -30 gives 8 + 0 = 8.
        var minus = (int.Parse(leftScore.GetComponent<Text>().text) -
                     int.Parse(rightScore.GetComponent<Text>().text));
        plusScore = 8 + Mathf.FloorToInt((float) (minus / 50));
        trophyText.text = "+" + plusScore;
        // Adds a fixed 15 xp and 1000 coins to the saved totals.
        PlayerPrefs.SetInt("xp", PlayerPrefs.GetInt("xp") + 15);
        xpText.text = "+ 15";


        PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 1000);
        prizeText.text = "+1000";
        SekkeImage.SetActive(true);
        EndWindow.gameObject.SetActive(true);
        if (myTurnNumber == 1)
        {
            EndWindowAvatar.GetComponent<Image>().sprite = Avatars[p1Index];
        }
        else if (myTurnNumber == 2)
        {
            EndWindowAvatar.GetComponent<Image>().sprite = Avatars[p2Index];
        }

        endEffect.SetActive(true);
        prizeUI.SetActive(true);
        endText.text = "!ﻯﺩﺮﺑ";

        if (myTurnNumber == 1)
            leftPlayer.GetComponent<AroosiPlayer>().playWinSound();
        else if (myTurnNumber == 2)
            rightPlayer.GetComponent<AroosiPlayer>().playWinSound();
        // Opens the 2X popup 2 s after the win screen.
        Invoke("Open2X", 2f);

        // Trophies are increased and clamped so the saved total is never below zero.
        PlayerPrefs.SetInt("trophy", PlayerPrefs.GetInt("trophy") + plusScore);
        if (PlayerPrefs.GetInt("trophy") < 0)
        {
            PlayerPrefs.SetInt("trophy", 0);
        }

        FindObjectOfType<api>().TrySubmitScore();
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coin", 1000, "win", "aroosi");
        GameAnalytics.NewDesignEvent("result:win:raghs");
    }

    private void Open2X()
    {
        popup2X.SetActive(true);
    }

    /// <summary>
    /// Shows the loss screen; plusScore becomes -4 plus the integer quotient, so equal miss counts
    /// give -4, which only RecieveCurrentScore applies.
    /// </summary>
    private void EndLose()
    {
        var minus = (int.Parse(leftScore.GetComponent<Text>().text) -
                     int.Parse(rightScore.GetComponent<Text>().text));
        plusScore = -4 + Mathf.FloorToInt((float) (minus / 50));
        trophyText.text = "0";
        if (myTurnNumber == 1)
        {
            leftPlayer.GetComponent<AroosiPlayer>().playLoseSound();
            EndWindowAvatar.GetComponent<Image>().sprite = AvatarsL[p1Index];
        }
        else if (myTurnNumber == 2)
        {
            rightPlayer.GetComponent<AroosiPlayer>().playLoseSound();
            EndWindowAvatar.GetComponent<Image>().sprite = AvatarsL[p2Index];
        }

        EndWindow.gameObject.SetActive(true);
        endText.text = "!ﻰﺘﺧﺎﺑ";
        prizeText.text = "0";
        GameAnalytics.NewDesignEvent("result:lose:raghs");
    }

    /// <summary>
    /// Reuses the loss texts and analytics event without touching plusScore or saved values.
    /// </summary>
    private void Draw()
    {
        EndWindow.gameObject.SetActive(true);
        endText.text = "!ﻰﺘﺧﺎﺑ";
        prizeText.text = "0";
        trophyText.text = "0";
        GameAnalytics.NewDesignEvent("result:lose:raghs");
    }

    /// <summary>
    /// Reads the "games" record with id dbId, adds one to the integer column named by data, and
    /// saves it; failures are only logged.
    /// </summary>
    void SaveWinLoseData(string data)
    {
        BacktoryQuery getRecord = new BacktoryQuery("games");

        getRecord.GetInBackground(dbId, (response) =>
        {
            if (response.Successful)
            {
                BacktoryObject record = response.Body;
                record[data] = int.Parse(record[data].ToString()) + 1;
                record.SaveInBackground((response2) =>
                {
                    if (response2.Successful)
                        Debug.Log(response2.Successful);
                    else
                        Debug.Log(response2.Code);
                });
            }
            else
            {
                Debug.Log("failed; " + response.Message);
            }
        });
    }

    /// <summary>
    /// Adds plusScore to the received score and clamps it at 0. For example, 20 with -4 sends 16,
    /// and 2 with -4 sends 0. The result goes to the "weekly" or "aroosi" board, chosen by
    /// mapManager.isWeekly.
    /// </summary>
    private void RecieveCurrentScore(int currentScore)
    {
        Debug.Log("RecieveCurrentScore :" + currentScore);
        if (!mapManager.isWeekly)
        {
            if (currentScore + plusScore > 0)
            {
                FindObjectOfType<myBacktory>().SendScore(
                    "aroosi", "score", currentScore + plusScore);
            }
            else
            {
                FindObjectOfType<myBacktory>().SendScore(
                    "aroosi", "score", 0);
            }
        }
        else
        {
            if (currentScore + plusScore > 0)
            {
                FindObjectOfType<myBacktory>().SendScore(
                    "weekly", "score", currentScore + plusScore);
            }
            else
            {
                FindObjectOfType<myBacktory>().SendScore(
                    "weekly", "score", 0);
            }
        }
    }

    [SerializeField] private GameObject cd3;
    [SerializeField] private GameObject cd2;
    [SerializeField] private GameObject cd1;
    [SerializeField] private GameObject cdStart;

    /// <summary>
    /// Raised by CountDown and cleared by posShowAnimation once it has seen it.
    /// </summary>
    private bool countDownDone;
    /// <summary>
    /// Shows 3, 2, 1, start, 0.8 s each after a 0.8 s lead-in, 4 s in total. It then raises countDownDone for
    /// posShowAnimation.
    /// </summary>
    private IEnumerator CountDown()
    {
        yield return new WaitForSeconds(.8f);
        cd3.SetActive(true);
        yield return new WaitForSeconds(.8f);
        cd3.SetActive(false);
        cd2.SetActive(true);
        yield return new WaitForSeconds(.8f);
        cd2.SetActive(false);
        cd1.SetActive(true);
        yield return new WaitForSeconds(.8f);
        cd1.SetActive(false);
        cdStart.SetActive(true);
        yield return new WaitForSeconds(.8f);
        cdStart.SetActive(false);
        countDownDone = true;

    }
    /// <summary>
    /// Pick clones in show-panel slot order; resetRound destroys them and replaces the array.
    /// </summary>
    GameObject[] buttonsBeingShown = new GameObject[3];
    GameObject[] buttonsBeingShownRight = new GameObject[3];
    Queue<int> SelectedButtonsLeft = new Queue<int>();
    Queue<int> SelectedButtonsRight = new Queue<int>();
    /// <summary>
    /// Only the count of this queue matters: it gates picks at three and tells the wait coroutines
    /// when picking is done.
    /// </summary>
    Queue<int> SelectedButtons = new Queue<int>();
    Queue<int> trueButtonsLeft = new Queue<int>();
    Queue<int> trueButtonsRight = new Queue<int>();
    /// <summary>
    /// Correct poses per side as 1-based numbers; five slots exist, but the demo, replay and answer
    /// check read only the first three.
    /// </summary>
    int[] trueLeftButtons = new int[5];
    int[] trueRightButtons = new int[5];
    /// <summary>
    /// Picks per side for the three slots, filled locally by selectButtons or the bot, or remotely
    /// through GetEventArray.
    /// </summary>
    int[] selectedLeft = new int[3];
    int[] selectedRight = new int[3];
    /// <summary>
    /// The local player's three picks, in pick order, as sent in the selectedValues event.
    /// </summary>
    int[] selected = new int[3];
}
