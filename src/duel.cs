/*
 * Runs a four-button duel round, either against a bot or online through myBacktory. Each side's
 * fourth button gets a random id by stepping a sprite index through 0, 1, 2 in a chain of 0.05
 * second coroutine steps. A pick fills that side's card slot for currentTurn, and once both picks
 * are known the item-contact and camera animations play. Online, player 1 rolls both fourth
 * buttons and sends them as a "random" event. Every move is a string dictionary with type, player,
 * value and index keys, sent through SendEvent and received in GetEventArray.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class duel : MonoBehaviour
{
	public Image button4Image;

	public Image button4Image2;

	public Sprite[] buttonSprites;

	/// <summary>
	/// Gates ButtonSelect; it is set when a bot-match roll ends or a "random" event arrives, and
	/// cleared after each pick.
	/// </summary>
	public bool canSelect;

	public bool isAI;

	/// <summary>
	/// Index into p1Cadrs and p2Cadrs naming the card slot that both picks are shown in.
	/// </summary>
	public int currentTurn;

	private int currentIndex;

	private int currentIndex2;

	private int count;

	private int count2;

	/// <summary>
	/// Number of 0.05 second roll steps, drawn from 30 to 39 because the int Random.Range excludes
	/// its upper bound, so a roll lasts about 1.5 to 2 seconds.
	/// </summary>
	private int maxCount;

	private int maxCount2;

	public Transform[] p1Cadrs;

	public Transform[] p2Cadrs;

	public Transform[] p1Buttons;

	public Transform[] p2Buttons;

	public SpriteRenderer itemContact1;

	public SpriteRenderer itemContact2;

	public Animation itemContactAnim;

	public Animation controllerAnim;

	public int currentSelect1;

	public int currentSelect2;

	/// <summary>
	/// Which side this client plays, 1 or 2; it is stamped into the "player" key of every event
	/// this client sends.
	/// </summary>
	private int myTurn;

	public Animator P1_Anim;

	public Animator P2_Anim;

	public Sprite[] avatarSprites;

	public Image avatarImage1;

	public Image avatarImage2;

	private string playerName1;

	private string playerName2;

	public Text nameText1;

	public Text nameText2;

	public myBacktory backtoryManager;

	public static bool onlineGameStarted;

    public GameObject OnlineMatchUI;

    /// <summary>
    /// Counts received "input" events; the reveal in GetEventArray runs when it reaches 2.
    /// </summary>
    public int inputCount;

	private bool p2RecievedRandom;

	private int p2random1;

	private int p2random2;

	/// <summary>
	/// Positions of the bot's buttons still unused; BotSelect removes each one it picks so that
	/// button is not chosen again.
	/// </summary>
	private List<int> choiceList = new List<int> { 0, 1, 2, 3 };

	private int gotIndex1;

	private int gotIndex2;

	private void Start()
	{
	}

	/// <summary>
	/// Steps currentIndex 0, 1, 2, 0, ..., waiting 0.05 s per step, until count reaches maxCount;
	/// starting from 0 it lands on maxCount mod 3, e.g. 31 steps end on 1.
	/// </summary>
	private IEnumerator RandomizeButton4()
	{
		if (currentIndex < 2)
		{
			currentIndex++;
		}
		else
		{
			currentIndex = 0;
		}
		button4Image.sprite = buttonSprites[currentIndex];
		yield return new WaitForSeconds(0.05f);
		count++;
		if (count < maxCount)
		{
			StartCoroutine(RandomizeButton4());
		}
		else
		{
			// The landed index becomes player 1's fourth button id; in a bot match picking unlocks
			// here, while online player 2's roll runs next on this client.
			p1Buttons[3].GetComponent<duelButton>().id = currentIndex;
			if (isAI)
			{
				canSelect = true;
			}
			else
			{
				maxCount2 = Random.Range(30, 40);
				StartCoroutine(RandomizeButton4p2());
			}
		}
	}

	/// <summary>
	/// Same stepping for player 2's fourth button. In a bot match it only sets the id; online it
	/// sends both landed indices as "a&amp;b" in a "random" event.
	/// </summary>
	private IEnumerator RandomizeButton4p2()
	{
		if (currentIndex2 < 2)
		{
			currentIndex2++;
		}
		else
		{
			currentIndex2 = 0;
		}
		button4Image2.sprite = buttonSprites[currentIndex2];
		yield return new WaitForSeconds(0.05f);
		count2++;
		if (count2 < maxCount2)
		{
			StartCoroutine(RandomizeButton4p2());
		}
		else if (isAI)
		{
			p2Buttons[3].GetComponent<duelButton>().id = currentIndex2;
		}
		else
		{
			Debug.Log("Sending :" + currentIndex + "&" + currentIndex2);
            var randomEvent = new Dictionary<string, string>()
            {
                {"type", "random"},
                {"player", "" + myTurn},
                {"value", "" + currentIndex + "&" + currentIndex2}
            };

            SendEvent(randomEvent);
		}
	}

	/// <summary>
	/// Player 2 spins both images until the "random" event arrives, then shows player 1's values
	/// and takes its own as its fourth button's id.
	/// </summary>
	private IEnumerator RandomizeButton4p2Online()
	{
		if (currentIndex2 < 2)
		{
			currentIndex2++;
		}
		else
		{
			currentIndex2 = 0;
		}
		button4Image2.sprite = buttonSprites[currentIndex2];
		button4Image.sprite = buttonSprites[currentIndex2];
		yield return new WaitForSeconds(0.05f);
		count2++;
		// No step limit here: the spin repeats until GetEventArray sets p2RecievedRandom.
		if (!p2RecievedRandom)
		{
			StartCoroutine(RandomizeButton4p2Online());
		}
		else
		{
			// Shows the values player 1 rolled, not this client's own spin, so both clients
			// display the same fourth buttons.
			button4Image.sprite = buttonSprites[p2random1];
			button4Image2.sprite = buttonSprites[p2random2];
			p2Buttons[3].GetComponent<duelButton>().id = p2random2;
		}
	}

	/// <summary>
	/// Puts the chosen sprite in this side's current card slot, hides the used button and blocks
	/// further picks, then either lets the bot answer or sends the pick as an "input" event.
	/// </summary>
	public void ButtonSelect(duelButton buttonScript)
	{
        if (canSelect)
        {
            if (myTurn == 1)
            {
                p1Cadrs[currentTurn].GetChild(0).GetComponent<Image>().sprite =
                    buttonSprites[buttonScript.id];
                currentSelect1 = buttonScript.id;
                p1Buttons[buttonScript.index].gameObject.SetActive(false);
                canSelect = false;
                if (isAI)
                {
                    StartCoroutine(BotSelect());
                }
                else
                {
                    SendSelect(buttonScript.id, buttonScript.index);
                }
            }
            else if (myTurn == 2)
            {
                p2Cadrs[currentTurn].GetChild(0).GetComponent<Image>().sprite = buttonSprites[buttonScript.id];
                currentSelect2 = buttonScript.id;
                p2Buttons[buttonScript.index].gameObject.SetActive(false);
                canSelect = false;
                SendSelect(buttonScript.id, buttonScript.index);
            }
        }
	}

	public void ButtonSelect4()
	{
	}

	/// <summary>
	/// Sends the sprite id together with the button position, so the receiver can show the same
	/// sprite and hide the same button.
	/// </summary>
	private void SendSelect(int id, int index)
	{
        var selectEvent = new Dictionary<string, string>()
        {
            {"type", "input"},
            {"player", "" + myTurn},
            {"value", "" + id},
            {"index", "" + index},
        };
		
		SendEvent(selectEvent);
	}

	/// <summary>
	/// After a random 0.1 to 1.5 s wait, takes one of the bot's remaining buttons, shows its
	/// sprite, then shows both picks on the contact sprites and plays the clash and camera
	/// animations.
	/// </summary>
	private IEnumerator BotSelect()
	{
		yield return new WaitForSeconds(Random.Range(0.1f, 1.5f));
		int rnd = Random.Range(0, choiceList.Count);
		Debug.Log("rnd: " + rnd);
		Debug.Log("choice: " + choiceList[rnd]);
		currentSelect2 = p2Buttons[choiceList[rnd]].GetComponent<duelButton>().id;
		Debug.Log("currentSelect2: " + currentSelect2);
		p2Buttons[choiceList[rnd]].gameObject.SetActive(false);
		choiceList.RemoveAt(rnd);
		p2Cadrs[currentTurn].GetChild(0).GetComponent<Image>().sprite = buttonSprites[currentSelect2];
		itemContact1.sprite = buttonSprites[currentSelect1];
		itemContact2.sprite = buttonSprites[currentSelect2];
		itemContactAnim.Play();
		controllerAnim.Play("Cam_Duel");
	}

	private void GetPlayerName0(string name)
	{
		nameText1.text = name;
		playerName1 = name;
	}

	private void GetPlayerName1(string name)
	{
		nameText2.text = name;
		playerName2 = name;
	}

	private void GetMyTurn(int turn)
	{
		myTurn = turn;
	}

    public void SendEvent(Dictionary<string, string> data)
    {
        backtoryManager.SendEventArray(data);
    }

	/// <summary>
	/// Starts an online match: sends this player's character, shows its avatar and disables the
	/// other side's four buttons so only this side's own can be pressed. Player 1 then starts the
	/// roll that decides both fourth buttons, while player 2 spins until that result arrives.
	/// </summary>
	private void StartGame()
	{
        onlineGameStarted = true;
        OnlineMatchUI.SetActive(false);

        var charEvent = new Dictionary<string, string>
        {
            {"type", "char"},
            {"player", "" + myTurn},
            {"value", "" + myBacktory.myChar}
        };

        SendEvent(charEvent);

        // set avatar sprite
        if (myTurn == 1) {
            avatarImage1.sprite = avatarSprites [myBacktory.myChar];
        } else if (myTurn == 2) {
            avatarImage2.sprite = avatarSprites [myBacktory.myChar];
        }

		if (myTurn == 1)
		{
			for (int i = 0; i < 4; i++)
			{
				p2Buttons[i].GetComponent<Button>().enabled = false;
			}
			maxCount = Random.Range(30, 40);
			StartCoroutine(RandomizeButton4());
			return;
		}
		if (myTurn == 2)
		{
			for (int j = 0; j < 4; j++)
			{
				p1Buttons[j].GetComponent<Button>().enabled = false;
			}
			StartCoroutine(RandomizeButton4p2Online());
		}
	}

	/// <summary>
	/// Dispatches a received event on its "type" key: "input" stores that player's value and button
	/// index, "random" unlocks picking and passes the rolled values to player 2, and "char" sets
	/// the named player's avatar.
	/// </summary>
	public void GetEventArray(Dictionary<string, string> dataArray)
	{
		if (dataArray["type"] == "input")
		{
			inputCount++;
			if (dataArray["player"] == "1")
			{
				currentSelect1 = int.Parse(dataArray["value"]);
				gotIndex1 = int.Parse(dataArray["index"]);
			}
			else if (dataArray["player"] == "2")
			{
				currentSelect2 = int.Parse(dataArray["value"]);
				gotIndex2 = int.Parse(dataArray["index"]);
			}
			// Holds the reveal until both players' inputs are stored, so neither pick is shown
			// before the other.
			if (inputCount == 2)
			{
				p1Buttons[gotIndex1].gameObject.SetActive(false);
				p2Buttons[gotIndex2].gameObject.SetActive(false);
				p1Cadrs[currentTurn].GetChild(0).GetComponent<Image>().sprite = buttonSprites[currentSelect1];
				p2Cadrs[currentTurn].GetChild(0).GetComponent<Image>().sprite = buttonSprites[currentSelect2];
				itemContact1.sprite = buttonSprites[currentSelect1];
				itemContact2.sprite = buttonSprites[currentSelect2];
				itemContactAnim.Play();
				controllerAnim.Play("Cam_Duel");
			}
		}
		else if (dataArray["type"] == "random")
		{
			Debug.Log("GOT: " + dataArray["value"]);
			canSelect = true;
			if (myTurn == 2)
			{
				Debug.Log("P2 GOT: " + dataArray["value"]);
				// The value has the form "a&b", a for player 1's fourth button and b for player
				// 2's; e.g. "2&0" gives p2random1 2 and p2random2 0.
				string[] data = dataArray["value"].Split('&');
				p2RecievedRandom = true;
				p2random1 = int.Parse(data[0]);
				p2random2 = int.Parse(data[1]);
			}
		}
		else if (dataArray["type"] == "char") 
		{
			if (int.Parse(dataArray ["player"]) == 1) {
				avatarImage1.sprite = avatarSprites [int.Parse (dataArray ["value"])];
			} else if (int.Parse (dataArray ["player"]) == 2) {
				avatarImage2.sprite = avatarSprites [int.Parse (dataArray ["value"])];
			}
		}
	}

	/// <summary>
	/// Starts a bot match with this client as player 1. The bot gets a random avatar index from 0
	/// to 3, and both fourth-button rolls run at the same time with separate step counts.
	/// </summary>
	public void StartGameAI()
	{
        OnlineMatchUI.SetActive(false);

		for (int i = 0; i < 4; i++)
		{
			p2Buttons[i].GetComponent<Button>().enabled = false;
		}
		avatarImage1.sprite = avatarSprites[myBacktory.myChar];
		avatarImage2.sprite = avatarSprites[Random.Range(0, 4)];
		playerName1 = "player1";
		nameText1.text = playerName1;
		playerName2 = "BOT";
		nameText2.text = playerName2;
		isAI = true;
		myTurn = 1;
		maxCount = Random.Range(30, 40);
		maxCount2 = Random.Range(30, 40);
		StartCoroutine(RandomizeButton4());
		StartCoroutine(RandomizeButton4p2());
	}

	private void Update()
	{
	}
}
