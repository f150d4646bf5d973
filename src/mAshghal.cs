/*
 * Runs a two-player digging game on a 12 by 5 board of 60 cells, where each player queues three
 * directional moves and then both characters step, dig and score at the same time. Moves arrive by
 * one of three paths: Button, where player 1 and then player 2 enter moves in turn; ButtonOnline,
 * which sends them through backtoryManager while GetEventArray replays both sets once they arrive;
 * or a bot that AiMove drives from stored move strings. Player 1's client builds the board in
 * MakeLevel and sends its random decoration as a design string, which player 2's client replays so
 * both boards match. StartMove1 and StartMove2 carry out a turn one step per second, and
 * CheckCell1 and CheckCell2 raycast into and out of the board to reveal blocks, add score, and cut
 * a turn short at stones or enemies. EndGame shows the winner and reloads the scene four seconds
 * after 15 turns, after a player reaches the door on a turn's last step once every path cell is
 * revealed, or after both players are caught.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class mAshghal : MonoBehaviour
{
	/// <summary>
	/// Player characters, each needing an Animator and a first child holding a TextMesh name label;
	/// Update slides each one toward its target.
	/// </summary>
	public Transform char1;
	public Transform char2;
	/// <summary>
	/// Grid points the characters are heading for. Move1 and Move2 change them at once, while the
	/// visible position lags behind for several frames.
	/// </summary>
	Vector2 char1Target;
	Vector2 char2Target;
	/// <summary>
	/// Shows the letters typed through Button and is emptied when a character finishes its turn;
	/// this is a separate field from LogText, which shows status and log lines.
	/// </summary>
	public Text logText;
	public Text scoreText1;
	public Text scoreText2;
	public Text endText;

	/// <summary>
	/// 1 while player 1 enters moves in Button, 2 while player 2 does, and 3 while moves play out
	/// or after EndGame, when Button ignores input.
	/// </summary>
	public int turn;
	public int totalTurns;
	public int goldCount;
	public int trashCount;
	public int stoneCount;

	/// <summary>
	/// Directions a character walks this turn, read by index 0 to 2 in Move1 and Move2; filled by
	/// Button, GetEventArray or AiMove and cleared by the move coroutines.
	/// </summary>
	public List<string> p1Moves = new List<string>();
	public List<string> p2Moves = new List<string>();
	/// <summary>
	/// Online move strings put an "&amp;" before each letter, so three moves such as
	/// "&amp;L&amp;U&amp;R" make exactly six characters.
	/// </summary>
	string p1Inputs = string.Empty;
	string p2Inputs = string.Empty;

	bool p1Selected;
	bool p2Selected;
	bool canMove;

	/// <summary>
	/// World x and y of each cell by index, filled column by column with five rows per column;
	/// index 7 is column 1, row 2, at (-5.4, -1.9).
	/// </summary>
	public List<float> possibleX = new List<float>();
	public List<float> possibleY = new List<float>();
	public GameObject soilPrefab, goldPrefab, stonePrefab, trashPrefab, prizePrefab;

	/// <summary>
	/// Static, so the scene reload in Restart does not reset these values.
	/// </summary>
	public static int score1, score2;

	/// <summary>
	/// Cell prefabs, indexed by values from squares and, for decorated cells, by designTile 0 to 7.
	/// </summary>
	public GameObject[] types;
	/// <summary>
	/// Prefab index for each of the 60 cells; 9 marks the door, and 0 marks a cell that MakeLevel
	/// may decorate.
	/// </summary>
	public int[] squares;
	/// <summary>
	/// Cell indices of the path cells that MakeLevel names "cell_true".
	/// </summary>
	public int[] trueSquares;
	/// <summary>
	/// Path cells revealed so far by either player or by a breaker; shared by both players, so it
	/// drives both the path bonus and the door condition.
	/// </summary>
	int wayDone;

	/// <summary>
	/// Next slot in inputUIs to show a move sprite in; ResetInputUI sets it back to 0.
	/// </summary>
	int uiIndex;

	//BEGIN AI
	public bool isAI;
	/// <summary>
	/// Bot move strings such as "R&amp;R&amp;U"; AiMove uses the L set while the bot is on the left
	/// half of the board and the R set otherwise.
	/// </summary>
	public string[] aiMovesL;
	public string[] aiMovesR;
	//END AI

	//BEGIN ENEMY
	public Vector3[] enemyPos;
	public Transform enemyTransform;
	/// <summary>
	/// Set when an enemy catches a player with no shield; a caught player's turns are skipped from
	/// then on.
	/// </summary>
	bool p1Loose;
	bool p2Loose;
	/// <summary>
	/// Update slides enemyTransform toward enemyPosTarget only while this is set.
	/// </summary>
	bool enemyCanMove;
	Vector3 enemyPosTarget;
	//END ENEMY

	public Image[] inputUIs;
    public Sprite[] inputSprites;

	//SOUND
	public AudioSource jump;
	public AudioSource die;
	public AudioSource click;
	public AudioSource end;
	public AudioSource coin;
	public AudioSource treasure;
	//END SOUND

	public Animator powerButtonAnim1, powerButtonAnim2, powerButtonAnim3;
    /// <summary>
    /// Armed by PowerBreaker for the local player; while either flag is set, the next mouse release
    /// in Update breaks the block under the pointer.
    /// </summary>
    public bool hasPowerBreaker1, hasPowerBreaker2;
	/// <summary>
	/// Each shield absorbs one catch in Enemy1 or Enemy2; set locally by PowerShield or by a
	/// received shield power event.
	/// </summary>
	public bool hasPowerShield1, hasPowerShield2;



    #region BackendVariables
	/// <summary>
	/// Player 1's board decoration, one "&amp;" entry per cell; player 2 receives it through a
	/// design event.
	/// </summary>
	string designString;
	int designRnd;
	int designTile;
    /// <summary>
    /// Player 2's split copy of designString; entry i + 1 belongs to cell i.
    /// </summary>
    string[] designArray;
    bool onlineGameStarted;
    string playerName1, playerName2;
    /// <summary>
    /// Local player number, 1 or 2; stays 0 until GetMyTurn or StartGameAI sets it.
    /// </summary>
    int myTurn;
    public GameObject OnlineMatchUI;
    public myBacktory backtoryManager;
    string moveString;
    /// <summary>
    /// Blocks further online input once the local player's three moves are sent, until that
    /// player's move coroutine finishes.
    /// </summary>
    bool inputDone;
    public Text LogText;
    /// <summary>
    /// Counts received input events until both players' moves are in, or one is in while the other
    /// player is out.
    /// </summary>
    int inputCount;
    string designValue;
    #endregion

	/// <summary>
	/// turn starts at 1 so Button takes player 1's moves first, and the targets start at the placed
	/// positions so Update does not pull the characters before the first move.
	/// </summary>
	void Start()
	{
        turn = 1;
		char1Target = char1.position;
		char2Target = char2.position;
    }
    /// <summary>
    /// Builds the 60 cells from squares and decorates the cells whose value is 0. Player 1 rolls
    /// the decoration and records it, while player 2 replays the rolls it received.
    /// </summary>
    void MakeLevel()
	{
        if (myTurn == 2)
        {
            Debug.Log(designString);
            // Split on "&", the received string begins with an empty entry, so cell i's entry sits
            // at index i + 1.
            designArray = designString.Split("&"[0]);
        }
		for (int i = 0; i < 12; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				// Columns x = -6.6 to 6.6 and rows y = -4.3 to 0.5, 1.2 apart; the bounds in
				// Move1, Move2 and Update use these edges.
				possibleX.Add(-6.6f + (i * 1.2f));
				possibleY.Add(-4.3f + (j * 1.2f));
			}
		}

		for (int i = 0; i < 60; i++)
		{
			GameObject cell;

			// Cells sit at z=1 and trash and gold at z=-1, so from a character at z=0 a forward
			// ray finds the cell and a backward ray finds the item.
			cell = Instantiate(types[squares[i]], new Vector3(possibleX[i], possibleY[i], 1), Quaternion.identity);
			cell.name = "cell";

			// Names set here are what CheckCell, Update and BreakBlock compare against; a path
			// cell gets tag "cell" so ShowWay can find it.
			if (squares[i] == 9) { cell.name = "doorok"; }
			if (IsTrue(i))
			{
				cell.name = "cell_true";
				cell.tag = "cell";
			}

            //BEGIN DESIGN
            if (squares[i] != 0)
                designString += "&9";

			// A nonzero cell gets a "&9" entry and a zero cell gets a "roll=tile" entry, so the
			// string keeps one entry per cell in index order.
			if (squares[i] == 0)
            {

				if (myTurn == 1)
                {
                    // Range is 0 to 5; 0 and 4-5 swap in the random tile designTile, 1-2 add
                    // trash, 3 adds gold. Both go out as "roll=tile".
                    designRnd = Random.Range(0, 6);
                    designTile = Random.Range(0, 8);
                    designString += "&" + designRnd + "=" + designTile;
                }
				if (myTurn == 2)
                {
                    // The roll and the replacement tile are player 1's, so both boards match.
                    string[] design = designArray[i + 1].Split("="[0]);
                    // The entry "4=2", for example, gives roll 4, which is above 3, so the cell is
                    // replaced by types[2].
                    designRnd = int.Parse(design[0]);
                    designTile = int.Parse(design[1]);
                    Debug.Log(designArray[i + 1]);
                }

				// The replacement cell is always named "cell" and carries no tag, whatever the
				// original cell was named.
				if (designRnd == 0)
				{
					Destroy(cell);
					GameObject newCell = Instantiate(types[designTile], new Vector3(possibleX[i], possibleY[i], 1), Quaternion.identity);
					newCell.name = "cell";
				}
				else if (designRnd == 1)
				{
					Instantiate(trashPrefab, new Vector3(possibleX[i], possibleY[i], -1), Quaternion.identity);
				}
				else if (designRnd == 2)
				{
					Instantiate(trashPrefab, new Vector3(possibleX[i], possibleY[i], -1), Quaternion.identity);
				}
				else if (designRnd == 3)
				{
					Instantiate(goldPrefab, new Vector3(possibleX[i], possibleY[i], -1), Quaternion.identity);
				}
				else if (designRnd > 3)
				{
					Destroy(cell);
					GameObject newCell = Instantiate(types[designTile], new Vector3(possibleX[i], possibleY[i], 1), Quaternion.identity);
					newCell.name = "cell";
				}
			}

        //END DESIGN
        }
        
        // Only player 1 sends the design; against the bot the board stays local.
        if (myTurn == 1)
        {
            Debug.Log("sending " + designString);
            LogText.text = "sending ";
            Dictionary<string, string> dataArray = new Dictionary<string, string>()
            {
                {"type","design"},
                {"value",designString }
            };//send my design to data base
            if (!isAI)
                SendEvent(dataArray);
        }
    }

	/// <summary>
	/// Linear search of trueSquares; returns false when the array is empty.
	/// </summary>
	bool IsTrue(int index)
	{
		for (int i = 0; i < trueSquares.Length; i++)
		{
			if (index == trueSquares[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Button path input: appends one direction for the player whose turn it is and starts the
	/// moves once both players, or only the one still in play, have three.
	/// </summary>
	public void Button(string dir)
	{
        click.Play();
        // While moves play out or after the game ends, clicks only play the sound.
        if (turn == 3)
            return;
        // A caught player 1 is skipped, so every click goes to player 2.
        if (p1Loose && turn == 1)
		{
			logText.text += "  P2: ";
			turn = 2;
		}

		if (turn == 1)
		{
			logText.text += dir;
			p1Moves.Add(dir);
			// With player 2 caught, player 1's third move starts the turn at once.
			if (p1Moves.Count == 3)
			{
				if (p2Loose == false)
				{
					turn = 2;
					logText.text += "  P2: ";
				}
				else
				{
					StartMove();
				}
			}
		}
		else if (turn == 2)
		{
			logText.text += dir;
			p2Moves.Add(dir);
			if (p2Moves.Count == 3)
			{
				StartMove();
			}
		}

		// Slots 0 to 5 hold both players' moves in entry order; sprites 0 to 3 are L, U, R and D,
		// and sprite 4, set by ResetInputUI, is the empty slot.
		if(dir == "L")
        {
			inputUIs[uiIndex].sprite = inputSprites[0];
        }
		else if(dir == "U")
		{
			inputUIs[uiIndex].sprite = inputSprites[1];
		}
		else if(dir == "R")
		{
			inputUIs[uiIndex].sprite = inputSprites[2];
		}
		else if(dir == "D")
		{
			inputUIs[uiIndex].sprite = inputSprites[3];
		}

		uiIndex++;

		
	}
    /// <summary>
    /// Online input: collects the local player's three moves and sends them as one input event.
    /// Against the bot, it starts the turn directly instead.
    /// </summary>
    public void ButtonOnline(string dir)
    {
        if (onlineGameStarted)
        {

            if (!inputDone)
            {
                // A caught local player can enter nothing.
                if ((myTurn == 1 && !p1Loose) || (myTurn == 2 && !p2Loose))
                {
                    click.Play();

                    if (myTurn == 1)
                    {
                        p1Inputs += "&" + dir;

                        // Against the bot there is no event round trip to fill p1Moves through
                        // GetEventArray, so each move is added here.
                        if (isAI)
                        {
                            p1Moves.Add(dir);
                        }

                        // Six characters means three "&"-prefixed moves.
                        if (p1Inputs.Length == 6)
                        {
                            Dictionary<string, string> dataArray = new Dictionary<string, string>()
                        {
                            {"type","input"},
                            {"player",myTurn.ToString()},
                            {"inputString",p1Inputs }
                        };
                            inputDone = true;
                            // Bot turn: player 1 moves from p1Moves while AiMove picks and plays
                            // the bot's moves, unless the bot has been caught.
                            if (!isAI)
                                SendEvent(dataArray);
                            else
                            {
                                totalTurns++;
                                StartCoroutine(StartMove1()); //player1 Move
                                if (!p2Loose)
                                {
                                    AiMove();
                                }
                            }

                        }
                    }
                    else if (myTurn == 2)
                    {
                        p2Inputs += "&" + dir;

                        if (p2Inputs.Length == 6)
                        {
                            Dictionary<string, string> dataArray = new Dictionary<string, string>()
                        {
                            {"type","input"},
                            {"player",myTurn.ToString()},
                            {"inputString",p2Inputs }
                        };

                            inputDone = true;

                            SendEvent(dataArray);
                        }
                    }

                    if (dir == "L")
                    {
                        inputUIs[uiIndex].sprite = inputSprites[0];
                    }
                    else if (dir == "U")
                    {
                        inputUIs[uiIndex].sprite = inputSprites[1];
                    }
                    else if (dir == "R")
                    {
                        inputUIs[uiIndex].sprite = inputSprites[2];
                    }
                    else if (dir == "D")
                    {
                        inputUIs[uiIndex].sprite = inputSprites[3];
                    }

                    uiIndex++;
                }
            }
        }
    }

	/// <summary>
	/// Button path: locks input with turn 3, counts the turn, and runs both characters at once.
	/// </summary>
	void StartMove()
	{
		turn = 3;
		totalTurns++;
		StartCoroutine(StartMove1());
		StartCoroutine(StartMove2());
	}

	/// <summary>
	/// Plays player 1's turn one step per second; a true result from CheckCell1 ends the turn
	/// early.
	/// </summary>
	IEnumerator StartMove1()
	{
		// Each step sets the target first; the one-second wait lets Update slide the character
		// there before the soil is placed and the raycast runs from its position.
		Move1(0);
		
		char1.gameObject.GetComponent<Animator>().CrossFade("dig", 0f);

		yield return new WaitForSeconds(1);

		Instantiate(soilPrefab, char1Target, Quaternion.identity);
		// A stone or enemy behind the character skips the remaining steps, and EnemyTurn(0) leaves
		// the enemies still.
		if (CheckCell1(0))
        {
            char1.gameObject.GetComponent<Animator>().CrossFade("idle", 0f);
            p1Moves.Clear();
            logText.text = string.Empty;
            if (totalTurns < 15)
                EnemyTurn(0);
            else
                EndGame();
        }
		else
		{
			Move1(1);
			yield return new WaitForSeconds(1);

			Instantiate(soilPrefab, char1Target, Quaternion.identity);
			if (CheckCell1(0))
            {
                char1.gameObject.GetComponent<Animator>().CrossFade("idle", 0f);
                p1Moves.Clear();
                logText.text = string.Empty;
                if (totalTurns < 15)
                    EnemyTurn(0);
                else
                    EndGame();
            }
			else
            {
                Move1(2);
                yield return new WaitForSeconds(1);
                char1.gameObject.GetComponent<Animator>().CrossFade("idle", 0f);
                Instantiate(soilPrefab, char1Target, Quaternion.identity);
				// Only this third step passes 3, the value that lets the door end the game.
				CheckCell1(3);
				p1Moves.Clear();
				logText.text = string.Empty;
				// The game ends after 15 completed turns, counted by totalTurns, which StartMove,
				// the bot game's turns and GetEventArray's online turns increment.
				if (totalTurns < 15)
				{
					// Enemies move only after a full three-step turn; when both players complete
					// one, each enemy is sent Move once by each coroutine.
					EnemyTurn(1);
				}
				else
                    EndGame();
            }
		}
        // Re-opens online input for player 1 once that player's steps are done.
        if (myTurn == 1)
        {
            inputDone = false;
        }

        // Against the bot, GetEventArray never clears these, so the turn's input is reset here.
        if (isAI)
        {
            p1Moves.Clear();
            p1Inputs = string.Empty;
            ResetInputUI();
        }

       
    }

	/// <summary>
	/// Moves the target one 1.2 cell step inside the board; the y limits match the grid corners from
	/// MakeLevel, the x limits sit half a cell inside its outer columns (x = -6.6 and 6.6), so the
	/// summed float steps neither stop short of them nor pass them. Lerp in Update then slides the
	/// character there.
	/// </summary>
	void Move1(int id)
	{
        // A blocked direction, or any other string, leaves the target unchanged, so that step digs
        // the same cell again.
        if (p1Moves[id] == "R" && char1Target.x < 6f)
        {
            char1Target += new Vector2(1.2f, 0);
        }
        else if (p1Moves[id] == "L" && char1Target.x > -6f)
        {
            char1Target += new Vector2(-1.2f, 0);
        }
        else if (p1Moves[id] == "U" && char1Target.y < .5f)
        {
            char1Target += new Vector2(0, 1.2f);
        }
        else if (p1Moves[id] == "D" && char1Target.y > -4.3f)
        {
            char1Target += new Vector2(0, -1.2f);
        }
	}

	/// <summary>
	/// Player 2's counterpart of StartMove1, driven by p2Moves and CheckCell2.
	/// </summary>
	IEnumerator StartMove2()
	{
		Move2(0);
        char2.gameObject.GetComponent<Animator>().CrossFade("dig", 0f);

        yield return new WaitForSeconds(1);

        Instantiate(soilPrefab, char2Target, Quaternion.identity);
		if (CheckCell2(0))
        {
            char2.gameObject.GetComponent<Animator>().CrossFade("idle", 0f);
            p2Moves.Clear();
            logText.text = string.Empty;
            if (totalTurns < 15)
                EnemyTurn(0);
            else
                EndGame();
        }
		else
		{
			Move2(1);
			yield return new WaitForSeconds(1);

			Instantiate(soilPrefab, char2Target, Quaternion.identity);
			if (CheckCell2(0))
            {
                char2.gameObject.GetComponent<Animator>().CrossFade("idle", 0f);
                p2Moves.Clear();
                logText.text = string.Empty;
                if (totalTurns < 15)
                    EnemyTurn(0);
                else
                    EndGame();
            }
			else
            {
                Move2(2);
                yield return new WaitForSeconds(1);
                char2.gameObject.GetComponent<Animator>().CrossFade("idle", 0f);
                Instantiate(soilPrefab, char2Target, Quaternion.identity);
				CheckCell2(3);
				p2Moves.Clear();
				logText.text = string.Empty;
				if (totalTurns < 15)
					EnemyTurn(1);
				else
                    EndGame();
            }
				
		}
        // Re-opens online input for player 2.
        if (myTurn == 2)
        {
            inputDone = false;
        }
    }

	/// <summary>
	/// Same stepping and bounds as Move1, applied to char2Target.
	/// </summary>
	void Move2(int id)
	{
        if (p2Moves[id] == "R" && char2Target.x < 6f)
        {
            char2Target += new Vector2(1.2f, 0);
        }
        else if (p2Moves[id] == "L" && char2Target.x > -6f)
        {
            char2Target += new Vector2(-1.2f, 0);
        }
        else if (p2Moves[id] == "U" && char2Target.y < .5f)
        {
            char2Target += new Vector2(0, 1.2f);
        }
        else if (p2Moves[id] == "D" && char2Target.y > -4.3f)
        {
            char2Target += new Vector2(0, -1.2f);
        }
	}

	/// <summary>
	/// Resolves player 1's current cell and returns true when the turn must stop.
	/// </summary>
	bool CheckCell1(int step)
	{
		RaycastHit hit;
		// The forward ray reaches the cell layer at z=1.
		Ray ray = new Ray(char1.position, Vector3.forward);
		if (Physics.Raycast(ray, out hit))
		{
			if (hit.transform.name == "cell")
			{
                 MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                if (hit.transform.childCount > 0)
                {
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
                // Without its collider the cell is never hit again, so it is revealed and counted
                // only once.
                Destroy(hit.transform.gameObject.GetComponent<Collider>());

			}
			else if (hit.transform.name == "doorok")
			{
                MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                if (hit.transform.childCount > 0)
				{
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());

                }
				// The door keeps its collider and pays 40 only on a turn's third step, once
				// wayDone covers every path cell; otherwise it is only revealed.
				if (wayDone >= trueSquares.Length && step == 3)
				{
					score1 += 40;
					scoreText1.text = "" + score1;
					EndGame();
				}
			}
			else if (hit.transform.name == "cell_true")
			{
				coin.Play();
				MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
				if (hit.transform.childCount > 0)
				{
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
				Destroy(hit.transform.gameObject.GetComponent<Collider>());
				wayDone += 1;
				// The bonus grows with the shared count, so the third path cell found by either
				// player pays 30.
				score1 += (10 * wayDone);
				scoreText1.text = "" + score1;

				Instantiate(prizePrefab, hit.transform.position, Quaternion.identity);
			}
		}
		RaycastHit backHit;
		// The backward ray reaches items at z=-1 and objects named "enemy".
		Ray backRay = new Ray(char1.position, Vector3.back);
		if (Physics.Raycast(backRay, out backHit))
		{
			Debug.Log("P1 found:" + backHit.transform.tag);
			if (backHit.transform.tag == "trash")
			{
				score1 += 10;
				scoreText1.text = "" + score1;
				// Removing the collider stops the same trash or gold from scoring twice.
				Destroy(backHit.transform.gameObject.GetComponent<Collider>());
				MakeVisible(backHit.transform.gameObject.GetComponent<SpriteRenderer>());
            }
			else if (backHit.transform.tag == "gold")
			{
				treasure.Play();
				score1 += 30;
				scoreText1.text = "" + score1;
				Destroy(backHit.transform.gameObject.GetComponent<Collider>());
				MakeVisible(backHit.transform.gameObject.GetComponent<SpriteRenderer>());
            }
			else if (backHit.transform.tag == "stone")
			{
				// A stone keeps its collider, so it stops the turn every time a step lands on it.
				MakeVisible(backHit.transform.gameObject.GetComponent<SpriteRenderer>());
				return true;
			}
			else if (backHit.transform.name == "enemy")
			{
				Debug.Log("ENEMY 1");
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Player 2's counterpart of CheckCell1, adding to score2 and scoreText2.
	/// </summary>
	bool CheckCell2(int step)
	{
		RaycastHit hit;
		Ray ray = new Ray(char2.position, Vector3.forward);
		if (Physics.Raycast(ray, out hit))
		{
			if (hit.transform.name == "cell")
			{
				MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                if (hit.transform.childCount > 0)
                {
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
                Destroy(hit.transform.gameObject.GetComponent<Collider>());

			}
			else if (hit.transform.name == "doorok")
			{
				MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
				if (hit.transform.childCount > 0)
				{
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
				if (wayDone >= trueSquares.Length && step == 3)
				{
					score2 += 40;
					scoreText2.text = "" + score2;
					EndGame();
				}
			}
			else if (hit.transform.name == "cell_true")
			{
				coin.Play();
				MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
				if (hit.transform.childCount > 0)
				{
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
				Destroy(hit.transform.gameObject.GetComponent<Collider>());
				wayDone += 1;
				score2 += (10 * wayDone);
				scoreText2.text = "" + score2;

				Instantiate(prizePrefab, hit.transform.position, Quaternion.identity);
			}
		}
		RaycastHit backHit;
		Ray backRay = new Ray(char2.position, Vector3.back);
		if (Physics.Raycast(backRay, out backHit))
		{
			Debug.Log("P2 found:" + backHit.transform.tag);
			if (backHit.transform.tag == "trash")
			{
				score2 += 10;
				scoreText2.text = "" + score2;
				Destroy(backHit.transform.gameObject.GetComponent<Collider>());
				MakeVisible(backHit.transform.gameObject.GetComponent<SpriteRenderer>());
            }
			else if (backHit.transform.tag == "gold")
			{
				treasure.Play();
				score2 += 30;
				scoreText2.text = "" + score2;
				Destroy(backHit.transform.gameObject.GetComponent<Collider>());
				MakeVisible(backHit.transform.gameObject.GetComponent<SpriteRenderer>());
            }
			else if (backHit.transform.tag == "stone")
			{
				MakeVisible(backHit.transform.gameObject.GetComponent<SpriteRenderer>());
				return true;
			}
			else if (backHit.transform.name == "enemy")
			{
				Debug.Log("ENEMY 2");
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Step 1 comes only from a full three-step turn and sends Move to every object tagged "enemy";
	/// step 0 does nothing.
	/// </summary>
	void EnemyTurn(int step)
	{
		if (step == 1)
		{
			//ENEMY
			GameObject[] enemys = GameObject.FindGameObjectsWithTag("enemy");
			foreach (GameObject g in enemys)
			{
				g.SendMessage("Move");
			}
		}
	}

	/// <summary>
	/// Returns Button input to player 1 with empty slots.
	/// </summary>
	void NextTurn()
	{
		turn = 1;
		ResetInputUI();
	}

	/// <summary>
	/// Resets all six input slots, three per player, to sprite 4.
	/// </summary>
	void ResetInputUI()
    {
        for (int i = 0; i < 6; i++)
        {
			inputUIs[i].sprite = inputSprites[4];
			uiIndex = 0;
		}
	}

	/// <summary>
	/// Changes only the alpha, keeping the sprite's colour.
	/// </summary>
	void MakeVisible(SpriteRenderer sprite)
    {
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1.0f);
    }
    void MakeInvisible(SpriteRenderer sprite)
    {
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0.0f);
    }

    /// <summary>
    /// Picks the winner by score, with names from GetPlayerName0 and GetPlayerName1 or StartGameAI.
    /// </summary>
    void EndGame()
	{
        end.Play();
		endText.gameObject.SetActive(true);
		if (score1 > score2)
		{
			endText.text = playerName1 + " WINS";
		}
		else if (score1 < score2)
		{
			endText.text = playerName2 + " WINS";
		}
		else if (score1 == score2)
		{
			endText.text = "DRAW !";
		}

		// turn 3 blocks Button input until the Restart call four seconds later.
		turn = 3;
        Invoke("Restart", 4);
	}

    /// <summary>
    /// Reloads the current scene through the object named "LoadingObject".
    /// </summary>
    void Restart()
    {
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", Application.loadedLevelName);
    }

	/// <summary>
	/// Handles an enemy catching player 1: a shield is used up in place of the player being caught.
	/// </summary>
	void Enemy1()
	{
		if(hasPowerShield1)
		{
			hasPowerShield1 = false;
            // Only the client that owns the shield hides its button.
            if (myTurn == 1)
            {
                powerButtonAnim3.CrossFade("notactived", 0);
                powerButtonAnim3.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!p1Loose)
            {
                die.Play();
                Debug.Log("ENEMY CATCH P1");
                char1.gameObject.GetComponent<Animator>().CrossFade("die",0);
                p1Loose = true;
                // Against the bot, the bot plays its remaining turns alone.
                if (isAI && !p2Loose)
                    StartCoroutine(BotPlaysOn());
            }
            if (p1Loose && p2Loose)
                EndGame();
        }
    }

	/// <summary>
	/// Every 4 seconds counts a turn and plays a bot turn, until the bot is caught or 15 turns
	/// pass.
	/// </summary>
	IEnumerator BotPlaysOn()
	{
		while (!p2Loose && totalTurns < 15)
		{
			yield return new WaitForSeconds(4);
			totalTurns++;
			AiMove();
		}
	}

	/// <summary>
	/// Player 2's counterpart of Enemy1, with no bot continuation.
	/// </summary>
	void Enemy2()
	{
		if (hasPowerShield2)
		{
			hasPowerShield2 = false;
            if (myTurn == 2)
            {
                powerButtonAnim3.CrossFade("notactived", 0);
                powerButtonAnim3.gameObject.SetActive(false);
            }
        }
		else
		{
			if (!p2Loose)
			{
				die.Play();
				Debug.Log("ENEMY CATCH P2");
                char2.gameObject.GetComponent<Animator>().CrossFade("die", 0);
                p2Loose = true;
			}
			if (p1Loose && p2Loose)
				EndGame();
		}
	}

	public void PowerWay()
    {
		StartCoroutine(ShowWay());
    }
	/// <summary>
	/// Shows every tagged path cell for 2 seconds, then hides them and removes the power button.
	/// </summary>
	IEnumerator ShowWay()
    {
		GameObject[] cells = GameObject.FindGameObjectsWithTag("cell");
		foreach(GameObject cell in cells)
        {
			if(cell.name == "cell_true")
            {
                MakeVisible(cell.GetComponent<SpriteRenderer>());
			}
        }
        powerButtonAnim1.CrossFade("actived", 0);
        yield return new WaitForSeconds(2);
        foreach (GameObject cell in cells)
        {
            if (cell.name == "cell_true")
            {
                MakeInvisible(cell.GetComponent<SpriteRenderer>());
            }
        }
        powerButtonAnim1.CrossFade("notactived", 0);
        powerButtonAnim1.gameObject.SetActive(false);

	}

	/// <summary>
	/// Arms the breaker for the local player; Update applies it on the next click.
	/// </summary>
	public void PowerBreaker()
    {
        powerButtonAnim2.CrossFade("actived", 0);
		if (myTurn == 1)
			hasPowerBreaker1 = true;
		else if(myTurn == 2)
			hasPowerBreaker2 = true;
    }

	/// <summary>
	/// Arms the shield locally and tells the other client, which sets the same flag in
	/// GetEventArray.
	/// </summary>
	public void PowerShield()
    {
        powerButtonAnim3.CrossFade("actived", 0);
        if (myTurn == 1)
			hasPowerShield1 = true;
		else if (myTurn == 2)
			hasPowerShield2 = true;

        Dictionary<string, string> dataArray = new Dictionary<string, string>()
        {
            {"type","power"},
            {"powerType","shield"},
            {"player",myTurn.ToString()}
        };
        if (!isAI)
            SendEvent(dataArray);
    }

	/// <summary>
	/// Slides characters and the enemy, and applies an armed breaker on mouse release.
	/// </summary>
	void Update()
	{
		// Moves 10% of the remaining distance each frame, so motion depends on frame rate: at 60
		// fps about 0.2% of the gap is left after one second. Assigning a Vector2 sets z to 0.
		char1.position = Vector2.Lerp(char1.position, char1Target, 0.1f); // Move the player
		char2.position = Vector2.Lerp(char2.position, char2Target, 0.1f); // Move the player

		//ENEMY
		if (enemyCanMove)
		{
			// The enemy slides only while strictly inside the board's edges.
			if (enemyTransform.position.x < 6.6f)
			{
				if (enemyTransform.position.x > -6.6f)
				{
					if (enemyTransform.position.y > -4.3f)
					{
						if (enemyTransform.position.y < 0.5f)
						{
							enemyTransform.position = Vector3.Lerp(enemyTransform.position, enemyPosTarget, 0.03f);
						}
					}
				}
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
            // Either flag arms the breaker, since only the local player's flag is set by
            // PowerBreaker.
            if (hasPowerBreaker1 || hasPowerBreaker2)
            {
                Debug.Log("break");
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    // The flags are cleared only when one of the three block names is hit.
                    if (hit.transform.name == "cell")
                    {
                        MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                        if (hit.transform.childCount > 0)
                        {
                            MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                        }
                        Destroy(hit.transform.gameObject.GetComponent<Collider>());
                        hasPowerBreaker1 = false;
                        hasPowerBreaker2 = false;
                        powerButtonAnim2.CrossFade("notactived", 0);
                    }
                    else if (hit.transform.name == "doorok")
                    {
                        MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                        if (hit.transform.childCount > 0)
                        {
                            MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                        }
                        hasPowerBreaker1 = false;
                        hasPowerBreaker2 = false;
                        powerButtonAnim2.CrossFade("notactived", 0);
                    }
                    else if (hit.transform.name == "cell_true")
                    {
                        MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                        if (hit.transform.childCount > 0)
                        {
                            MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                        }
                        Destroy(hit.transform.gameObject.GetComponent<Collider>());
                        // A broken path cell counts toward wayDone but adds no score.
                        wayDone += 1;
                        hasPowerBreaker1 = false;
                        hasPowerBreaker2 = false;
                        powerButtonAnim2.CrossFade("notactived", 0);
                    }
                    // The button is hidden and the event sent on any hit.
                    powerButtonAnim2.gameObject.SetActive(false);
                    // The hit block's world position is sent, so it is the same block on any screen.
                    Dictionary<string, string> dataArray = new Dictionary<string, string>()
                    {
                        {"type","power"},
                        {"pos",""+hit.transform.position.x + "&" + hit.transform.position.y},
                        {"powerType","breaker"},
                        {"player",myTurn.ToString()}
                    };
                    SendEvent(dataArray);
                }
            }
		}
	}

	/// <summary>
	/// Opens an online match; player 1 builds and sends the level, and player 2 builds it when the
	/// design event arrives.
	/// </summary>
	void StartGame()
    {
        onlineGameStarted = true;
        OnlineMatchUI.SetActive(false);
        Debug.Log("I am " + myTurn);
        if (myTurn == 1)
        {
            Debug.Log("I am 1 so make level");
            MakeLevel();
        }
        LogText.text = "I am " + (myTurn);
    }
    /// <summary>
    /// Sets player 1's label above the character and the name EndGame shows.
    /// </summary>
    void GetPlayerName0(string name)
    {
        char1.GetChild(0).GetComponent<TextMesh>().text = name;
        playerName1 = name;
    }
    void GetPlayerName1(string name)
    {
        char2.GetChild(0).GetComponent<TextMesh>().text = name;
        playerName2 = name;
    }
    /// <summary>
    /// The parameter hides the field turn, so only myTurn changes.
    /// </summary>
    void GetMyTurn(int turn)
    {
        myTurn = turn;
     
    }

    /// <summary>
    /// Applies events from the match: move inputs, player 1's design, and shield or breaker powers.
    /// </summary>
    public void GetEventArray(Dictionary<string, string> dataArray)
    {
        if(dataArray["type"] == "input")
        {
			inputCount++;
            if (dataArray["player"] == "1")
            {
                p1Inputs = dataArray["inputString"];
                Debug.Log(dataArray["type"] + " " + dataArray["player"] + " " + dataArray["inputString"]);
            }
            else if (dataArray["player"] == "2")
            {
                p2Inputs = dataArray["inputString"];
                Debug.Log(dataArray["type"] + " " + dataArray["player"] + " " + dataArray["inputString"]);
            }
            // Both inputs are in, so both move lists are rebuilt and the two turns start together.
            if (inputCount == 2)
            {
                inputCount = 0;
                p1Moves.Clear();
                p2Moves.Clear();


                // "&L&U&R" splits into "", "L", "U" and "R", so indices 1 to 3 are the moves.
                string[] p1 = p1Inputs.Split("&"[0]);
                for (int i=1; i<4; i++)
                {
                    p1Moves.Add(p1[i]);
                }
                string[] p2 = p2Inputs.Split("&"[0]);
                for (int i = 1; i < 4; i++)
                {
                    p2Moves.Add(p2[i]);
                }

                p1Inputs = string.Empty;
                p2Inputs = string.Empty;
                ResetInputUI();

                totalTurns++;
                StartCoroutine(StartMove1()); //player1 Move
                StartCoroutine(StartMove2()); //player2 Move
            }
            else if(inputCount == 1 && p1Loose)
            {
                // With player 1 caught, one input is enough, and only player 2 moves.
                inputCount = 0;
                p1Moves.Clear();
                p2Moves.Clear();

                string[] p2 = p2Inputs.Split("&"[0]);
                for (int i = 1; i < 4; i++)
                {
                    p2Moves.Add(p2[i]);
                }
                p1Inputs = string.Empty;
                p2Inputs = string.Empty;
                ResetInputUI();

                totalTurns++;
                StartCoroutine(StartMove2()); //player2 Move
            }
            else if (inputCount == 1 && p2Loose)
            {
                inputCount = 0;
                p1Moves.Clear();
                p2Moves.Clear();

                string[] p1 = p1Inputs.Split("&"[0]);
                for (int i = 1; i < 4; i++)
                {
                    p1Moves.Add(p1[i]);
                }

                p1Inputs = string.Empty;
                p2Inputs = string.Empty;
                ResetInputUI();

                totalTurns++;
                StartCoroutine(StartMove1()); //player1 Move
            }
        }
		else if(dataArray["type"] == "design")
        {
            if (myTurn == 2)
            {
                Debug.Log("I am 2 so get level");
                designString = dataArray["value"];
                MakeLevel();
			}
		}
        else if (dataArray["type"] == "power")
        {
            if (dataArray["powerType"] == "shield")
            {
                if (dataArray["player"] == "1")
                {
                    hasPowerShield1 = true;
                }
                else if (dataArray["player"] == "2")
                {
                    hasPowerShield2 = true;
                }
            }
            else if (dataArray["powerType"] == "breaker")
            {
                // The sender already broke its own block in Update, so only the other client
                // applies it.
                if (dataArray["player"] != myTurn.ToString())
                {
                    string[] pos = dataArray["pos"].Split("&"[0]);
                    // Starting at the camera's z puts the ray's origin in front of the board, as
                    // BreakBlock needs.
                    Vector3 breakPos = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), Camera.main.transform.position.z);

					BreakBlock(breakPos);
                }
            }
        }
    }

    /// <summary>
    /// Applies the other player's breaker: reveals the block at that x and y and, for cells,
    /// removes its collider; the door only gets revealed.
    /// </summary>
    void BreakBlock(Vector3 pos)
    {
        Debug.Log("got break");
		RaycastHit hit;
        // A ray from the camera's plane straight into the board at the sender's block.
        Ray ray = new Ray(pos, Vector3.forward);
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.transform.name == "cell")
            {
                MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                if (hit.transform.childCount > 0)
                {
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
                Destroy(hit.transform.gameObject.GetComponent<Collider>());
            }
            else if (hit.transform.name == "doorok")
            {
                MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                if (hit.transform.childCount > 0)
                {
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
            }
            else if (hit.transform.name == "cell_true")
            {
                MakeVisible(hit.transform.GetComponent<SpriteRenderer>());
                if (hit.transform.childCount > 0)
                {
                    MakeVisible(hit.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>());
                }
                Destroy(hit.transform.gameObject.GetComponent<Collider>());
                wayDone += 1;
            }
        }
    }

    /// <summary>
    /// All outgoing events pass through backtoryManager.
    /// </summary>
    public void SendEvent(Dictionary<string, string> data)
    {
        backtoryManager.SendEventArray(data);
    }

    public void OnEnable()
    {
        // Every log line, from any thread, is written into LogText while this is enabled.
        Application.logMessageReceivedThreaded += HandleLog;
    }

    public void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    /// <summary>
    /// Text is replaced rather than appended, so only the latest message shows.
    /// </summary>
    public void HandleLog(string logString, string stackTrace, LogType type)
    {
        LogText.text = logString;
    }

	/// <summary>
	/// Starts a bot match: the local player is player 1, the bot is player 2, and no design is
	/// sent.
	/// </summary>
	public void StartGameAI()
    {
        isAI = true;
        LogText.text = "timeout, play with AI !";
        onlineGameStarted = true;
        OnlineMatchUI.SetActive(false);
       
        myTurn = 1;

        playerName1 = "player1";
        playerName2 = "BOT";
        char1.GetChild(0).GetComponent<TextMesh>().text = playerName1;
        char2.GetChild(0).GetComponent<TextMesh>().text = playerName2;

        if (myTurn == 1)
        {
            Debug.Log("I am 1 so make level");
            MakeLevel();
        }
    }

	/// <summary>
	/// Plays a bot turn: picks a random move string by which half the bot stands on, takes its
	/// first three "&amp;"-separated moves, and runs StartMove2.
	/// </summary>
	void AiMove()
    {
		p2Moves.Clear();
        if (char2.position.x < 0)
        {
            moveString = aiMovesL[Random.Range(0, aiMovesL.Length)];
        }
        else if(char2.position.x >= 0)
        {
            moveString = aiMovesR[Random.Range(0, aiMovesR.Length)];
        }

        // These strings have no leading "&", so the first three entries are the moves.
        string[] aiMoves = moveString.Split("&"[0]);
        for (int i = 0; i < 3; i++)
        {
            p2Moves.Add(aiMoves[i]);
        }

        StartCoroutine(StartMove2()); //player2 Move
    }
}
