/*
 * Runs the hub map scene. On load it places the character and camera according to which scene the
 * player is returning from, restores cooldown locks and their countdowns from PlayerPrefs, and
 * starts the first-visit intro. Scene exits, tab panels, the spin wheel and rewarded videos are
 * all reached through EnterRoom and CheckButton, with currentRoom set beforehand by mapRoom
 * trigger zones. Every cooldown follows one pattern: a start time saved as a seconds string from
 * ConvertDateTimeToSeconds, a remaining-seconds field, a self-restarting one-second coroutine, and
 * an unlock method that clears the saved key. The saved balance lives in PlayerPrefs under
 * "coins", apart from the per-scene coins field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Resources;
using System.IO;
using Backtory.Core.Public;
using GameAnalyticsSDK;

public class mapManager : MonoBehaviour {
	public GameObject buttonEnter;
	public GameObject chars;
	public GameObject storeUI;
	public GameObject gamesUI;
	public GameObject lbUI;
	public GameObject charSelectUI;
	public GameObject tamashaUI;

	public GameObject npcAtash;
	public GameObject npc2;
	public GameObject unlockerGhar;
	public GameObject unlockerGharBut;
	public GameObject unlockerChah;
	public GameObject unlockerChahBut;

	public GameObject noCoinUI;
	public GameObject exitUI;
	public GameObject popupDesc;
	/// <summary>
	/// Written by mapRoom when the player enters a zone and read by EnterRoom; for any room
	/// EnterRoom has no special case for, it is the name of the scene to load.
	/// </summary>
	public string currentRoom;

	public Animator ghasrAnim;

	/// <summary>
	/// Coins gathered in the current scene; they reach the saved "coins" balance only when
	/// SaveCoins runs.
	/// </summary>
	public int coins;
	public Text coinText;
	public Text lifeText;

	/// <summary>
	/// Static so they survive the scene load: each is set just before leaving the map and cleared
	/// by Start on return, which uses it to choose where the character reappears.
	/// </summary>
	public static bool cameFromAbr;
	public static bool cameFromChah;
	public static bool cameFromVey;

	public static bool isWeekly;

	private double currentTicks;
	private double lastUseSeconds;

	public GameObject ensanAvalie;
	public GameObject gharDar;
	public GameObject chahDar;
	public BoxCollider chahCollider;

	/// <summary>
	/// Cooldown length in seconds, shared by the abr and chah locks.
	/// </summary>
	public int requiredTime;

	public TextMesh chahTimer;
	bool chahTimerActive;
	/// <summary>
	/// Seconds left on the chah lock; ChahTimeCountdown lowers it by one each tick.
	/// </summary>
	int remainigSecChah;

	public TextMesh abrTimer;
	bool abrTimerActive;
	int remainigSecAbr;

	public myBacktory backtoryManager;

	public AudioClip[] wakeClips;

	public string[] levelNames;

	/// <summary>
	/// Counts GetCoin calls in the m_chah and abr scenes, one per call whatever the amount.
	/// </summary>
	public int collectedCoins;

	public Transform camTarget;
	public GameObject[] uiButtons;
	public GameObject[] intros;
	public Vector3[] camIntros;

	/// <summary>
	/// Index into intros and camIntros; starts at 0 and only NextIntro advances it.
	/// </summary>
	int currentIntro;

	public TextMesh spinTimerText;
	public GameObject spinTimer;
	public GameObject respinUI;
	public GameObject noRespinUI;

	public GameObject specialOfferButton;

	int remainigSecSpin;

	/// <summary>
	/// Static, so once the video respin is used it stays used until the app restarts.
	/// </summary>
	public static bool usedVideoForRespin;

	public GameObject addUI;
	public GameObject bannerGiftButton;
	public Text title;
	public Text desc;
	public Text button;
	public Image image;

	/// <summary>
	/// Tab buttons, indexed by the ids that CheckButton takes.
	/// </summary>
	public RectTransform[] rightButtons;

	public Sprite activeSprite;
	public Sprite deactiveSprite;

	// Use this for initialization
	void Start () {
		GameAnalytics.NewDesignEvent("Start:Step_05");

		// The special offer button appears after more than two wins, as long as no "specialOffer"
		// key exists.
		if(PlayerPrefs.GetInt("winCount") > 2 && !PlayerPrefs.HasKey("specialOffer"))
		{
			specialOfferButton.SetActive(true);
		}

		if(Application.loadedLevelName == "M_Map")
		{
			// First visit only. The played flag is set at once, so the intro runs a single time
			// even if the player leaves mid-tutorial; the UI buttons stay hidden until NextIntro
			// finishes the sequence.
			if(PlayerPrefs.GetInt("played"+Application.loadedLevelName) == 0)
			{
				PlayerPrefs.SetInt("played"+Application.loadedLevelName, 1);

				for(int i = 0; i < uiButtons.Length; i++)
				{
					uiButtons[i].SetActive(false);
				}

				for(int i = 0; i < intros.Length; i++)
				{
					intros[i].SetActive(false);
				}

				intros[currentIntro].SetActive(true);

				GameAnalytics.NewDesignEvent("Start:Step_06");
			}

			if(myBacktory.myChar == 3)
			{
				npcAtash.SetActive(false);
			}


			// Returning from abr plays die_rooh_in with movement disabled. Control comes back
			// after 3 seconds, and the current character's wake clip plays halfway through.
			if(cameFromAbr)
			{
				cameFromAbr = false;
				chars.transform.position = new Vector2(124, -7.3f);
				Camera.main.transform.position = new Vector3(124, 3.4f, -30);
				chars.GetComponent<SidescrollControl2>().enabled = false;
				chars.transform.GetChild(myBacktory.myChar).GetComponent<Animator>().CrossFade("die_rooh_in",0f);
				Invoke("enableConrol",3f);
				Invoke("PlayWakeSound", 1.5f);
			}
			else if(cameFromChah)
			{
				cameFromChah = false;
				chars.transform.position = new Vector2(-30, -7.3f);
				Camera.main.transform.position = new Vector3(-30, 3.4f, -30);
			}
			else if(cameFromVey)
			{
				Debug.Log("cameFromVey");
				cameFromVey = false;
				chars.transform.position = new Vector2(-50, -7.3f);
				Camera.main.transform.position = new Vector3(-50, 3.4f, -30);
			}

			// Restores the abr lock if its cooldown has not run out. Example: requiredTime 3600
			// and 1000 seconds elapsed give remainigSecAbr 2600, and the first tick shows "0 : 43
			// : 19". An empty key means no cooldown is running.
			if(PlayerPrefs.GetString("lastUseAbr") != string.Empty)
			{
				double lastUseSeconds = double.Parse(PlayerPrefs.GetString("lastUseAbr"));
				if(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUseSeconds <requiredTime)
				{
					unlockerGhar.SetActive(true);
					ensanAvalie.SetActive(false);
					gharDar.SetActive(true);
					remainigSecAbr = requiredTime - Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUseSeconds);
					EnableTimerAbr();
				}
			}

			// Same check for the chah lock, which also disables chahCollider until UnlockChah
			// re-enables it.
			if(PlayerPrefs.GetString("lastUseChah") != string.Empty)
			{
				double lastUseSeconds = double.Parse(PlayerPrefs.GetString("lastUseChah"));
				if(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUseSeconds <requiredTime)
				{
					unlockerChah.SetActive(true);
					chahCollider.enabled = false;
					chahDar.SetActive(true);
					remainigSecChah = requiredTime - Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUseSeconds);
					EnableTimerChah();
				}
			}


			// The wheel uses a fixed 86400-second (24-hour) cooldown. An expired one is cleared to
			// empty, so EnterRoom and CheckButton treat the wheel as free.
			if(PlayerPrefs.GetString("lastUseSpin") != string.Empty)
			{
				double lastUSe = double.Parse(PlayerPrefs.GetString("lastUseSpin"));
				if(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUSe <86400)
				{
					spinTimer.SetActive(true);
					remainigSecSpin = 86400 - Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUSe);
					EnableTimerSpin();
				}
				else
				{
					PlayerPrefs.SetString("lastUseSpin", string.Empty);
				}
			}

			RefreshCoinUI();

			FindObjectOfType<myTapsell>().RequestNativeBannerAd();
		}
	}


	public void NextIntro()
	{
		// Each call moves the camera target to the current intro's position, then shows the next
		// intro panel. With currentIntro 5, the camera goes to camIntros[5] and intros[6] shows;
		// the following call takes the else branch. So intros and camIntros each need at least
		// seven entries.
		if(currentIntro < 6)
		{
			camTarget.localPosition = camIntros[currentIntro];

			currentIntro++;

			for(int i = 0; i < intros.Length; i++)
			{
				intros[i].SetActive(false);
			}

			intros[currentIntro].SetActive(true);


			// Analytics step numbers continue from Step_06 in Start; values below 10 get a leading
			// zero, so currentIntro 1 sends "Start:Step_07" and "NewStart:Step_08".
			int startStep = 6 + currentIntro;
			int newStartStep = 7 + currentIntro;

			if(startStep < 10)
			{
				GameAnalytics.NewDesignEvent("Start:Step_0"+startStep);
				GameAnalytics.NewDesignEvent("NewStart:Step_0"+newStartStep);
			}
			else
			{
				GameAnalytics.NewDesignEvent("Start:Step_"+startStep);
				GameAnalytics.NewDesignEvent("NewStart:Step_"+newStartStep);
			}

		}
		else
		{
			// Tutorial finished: restores the hidden UI buttons, parks the camera at the last
			// intro position and records endTutor.
			for(int i = 0; i < uiButtons.Length; i++)
			{
				uiButtons[i].SetActive(true);
			}
			camTarget.localPosition = camIntros[6];

			GameAnalytics.NewDesignEvent("Start:Step_12");

			PlayerPrefs.SetFloat("endTutor",1f);
		}
	}


	public void RefreshCoinUI()
	{
		Debug.Log("map: RefreshCoinUI");

		coinText.text = "" + PlayerPrefs.GetInt("coins");
	}

	void GetYourCoin(int currentCoins)
	{
		Debug.Log("map: GetYourCoin");
		coinText.text = "" + currentCoins;
	}

	/// <summary>
	/// Checks and spends in one step. When the saved balance covers price, the price is deducted,
	/// the label is refreshed and the method returns true; otherwise noCoinUI opens and nothing is
	/// spent. A price of 0 succeeds whenever the balance is not negative.
	/// </summary>
	public bool CanBuy(int price)
	{
		if(PlayerPrefs.GetInt("coins") >= price)
		{
			PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins")-price);
			coinText.text = "" + PlayerPrefs.GetInt("coins");
			return true;
		}
		else
		{
			noCoinUI.SetActive(true);
			return false;
		}
	}

	void PlayWakeSound()
	{
		GetComponent<AudioSource>().clip = wakeClips[myBacktory.myChar];
		GetComponent<AudioSource>().Play();
	}

	/// <summary>
	/// Produces a comparable seconds count, not a real epoch time, so only differences between two
	/// calls are used.
	/// </summary>
	public double ConvertDateTimeToSeconds(DateTime dateTimeToConvert)
	{
		// Counted in UTC from 1 January of year 1, so daylight saving and leap days keep the count right.
		dateTimeToConvert = dateTimeToConvert.ToUniversalTime();
		int secondsInMinute = 60;
		int secondsInHour = 60 * secondsInMinute;
		int secondsInDay = 24 * secondsInHour;

		// Whole days times 86400, plus the time of day in seconds. Sub-second parts are dropped,
		// so one minute and five seconds past midnight adds 65 to that day's base.
		double allSeconds = ((dateTimeToConvert.Date - DateTime.MinValue).TotalDays * secondsInDay)
			+ (dateTimeToConvert.Hour * secondsInHour)
			+ (dateTimeToConvert.Minute * secondsInMinute)
			+ (dateTimeToConvert.Second);
		return allSeconds;
	}

	void enableConrol()
	{
		chars.GetComponent<SidescrollControl2>().enabled = true;
	}

	public void GetCoin(int c)
	{
		// c may be negative; the total is clamped at 0, so coins 3 with c of -5 gives 0.
		coins+=c;
		if(coins<0)
			coins = 0;
		coinText.text = ""+coins;
		
		if(Application.loadedLevelName == "m_chah" || Application.loadedLevelName == "abr")
			collectedCoins ++;
			
	}

	public void SaveCoins()
	{
		// Adds the scene total to the saved balance. coins is not reset here, so each call adds it
		// again.
		PlayerPrefs.SetInt("coins", (PlayerPrefs.GetInt("coins")+coins));
	}

	public void ShowButtonEnter()
	{
		buttonEnter.SetActive(true);
	}

	public void HideButtonEnter()
	{
		buttonEnter.SetActive(false);
	}

	public void GotoGhasr()
	{
		GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "ghasr");
		GameObject.Find("Canvas").SetActive(false);
	}

	/// <summary>
	/// Dispatches on currentRoom. Tab rooms open panels through CheckButton, special rooms record
	/// state or request a video, and any other name is loaded as a scene by NextLevel.
	/// </summary>
	public void EnterRoom()
	{
		if(currentRoom == "ghasr")
		{
			CheckButton(2);
		}
		else if(currentRoom == "m_chah")
		{
			// Saves the entry time before leaving, so Start on the return trip finds the chah
			// cooldown running.
			PlayerPrefs.SetString("lastUseChah", ""+ConvertDateTimeToSeconds(System.DateTime.Now));
			cameFromChah = true;
			NextLevel();
			GameAnalytics.NewDesignEvent("openScreen:well");
		}
		else if(currentRoom == "store")
		{
			CheckButton(0);

			GameAnalytics.NewDesignEvent("openScreen:shop");
		}
		else if(currentRoom == "lb")
		{
			popupDesc.SetActive(false);
			CheckButton(1);

			GameAnalytics.NewDesignEvent("openScreen:lb");
		}
		else if(currentRoom == "invite")
		{
			return;
		}
		else if(currentRoom == "spin")
		{
			// A saved spin time means the free spin is already used, so the respin offer opens
			// instead.
			if(PlayerPrefs.GetString("lastUseSpin") != string.Empty)
			{
				respinUI.SetActive(true);
			}
			else
			{
				FindObjectOfType<SpinWheel>().ZoomIn();
				// Stores now as the spin time and reads it straight back, so the remaining time
				// starts at about 86400 seconds.
				PlayerPrefs.SetString("lastUseSpin", ""+ConvertDateTimeToSeconds(System.DateTime.Now));
				double lastUSe = double.Parse(PlayerPrefs.GetString("lastUseSpin"));
				spinTimer.SetActive(true);
				remainigSecSpin = 86400 - Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUSe);
				EnableTimerSpin();
			}

			GameAnalytics.NewDesignEvent("openScreen:wheel");
		}
		else if(currentRoom == "tamasha")
		{
			// The myTapsell flags are static; setting them before ShowVideo marks this video as
			// one for coins.
			myTapsell.isVideoUnlockChah = false;
			myTapsell.isVideoUnlockGhar = false;
			myTapsell.isVideoForCoin = true;
			myTapsell.isVideoForDouble = false;
			FindObjectOfType<myTapsell>().ShowVideo("YOUR_TAPSELL_ZONE_ID");
			GameAnalytics.NewDesignEvent("openScreen:theatre");
		}
		else if(currentRoom == "m_vey")
		{
			cameFromVey = true;
			NextLevel();

			GameAnalytics.NewDesignEvent("openScreen:vey");
		}
		else if(currentRoom == "cup")
		{
			// Replaces the room with this week's scene name from levelNames, indexed by
			// weeklyGame.weekGameId, then loads that scene.
			currentRoom = levelNames[weeklyGame.weekGameId];
			NextLevel();
		}
		else
		{
			NextLevel();
		}
	}

	public void TryRespin()
	{
		// Only one video-backed respin is allowed per app run; after that, noRespinUI opens.
		if(!usedVideoForRespin)
		{
			myTapsell.isVideoUnlockChah = false;
			myTapsell.isVideoUnlockGhar = false;
			myTapsell.isVideoForCoin = false;
			myTapsell.isVideoForSpin = true;
			myTapsell.isVideoForDouble = false;
			FindObjectOfType<myTapsell>().ShowVideo("YOUR_TAPSELL_ZONE_ID");
		}
		else
		{
			noRespinUI.SetActive(true);
		}
	}

	public void RespinWithVideo()
	{
		usedVideoForRespin = true;
		FindObjectOfType<SpinWheel>().ZoomIn();
		PlayerPrefs.SetString("lastUseSpin", ""+ConvertDateTimeToSeconds(System.DateTime.Now));
	}

	void NextLevel()
	{
		// LoadingObject is told to load the scene named by currentRoom, then the Canvas is hidden.
		// GameObject.Find returns only active objects, so both objects must be active when this
		// runs.
		GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", currentRoom);
		GameObject.Find("Canvas").SetActive(false);
	}

	public void PlayAddVideo()
	{
		Debug.Log("mapManager > PlayAddVideo");
		// Same flag setup as the tamasha room, with isVideoForSpin also cleared.
		myTapsell.isVideoUnlockChah = false;
		myTapsell.isVideoUnlockGhar = false;
		myTapsell.isVideoForSpin = false;
		myTapsell.isVideoForCoin = true;
		myTapsell.isVideoForDouble = false;
		FindObjectOfType<myTapsell>().ShowVideo("YOUR_TAPSELL_ZONE_ID");
	}

	void EnableTimerChah()
	{
		chahTimerActive = true;

		chahTimer.gameObject.SetActive(true);

		StartCoroutine(ChahTimeCountdown());
	}

	System.Collections.IEnumerator ChahTimeCountdown()
	{
		// Each run waits one second, lowers the count, redraws the label, and then either starts a
		// fresh copy of itself or unlocks at zero. Fields are not zero-padded, so 3665 seconds
		// shows as "1 : 1 : 5".
		yield return new WaitForSeconds (1);

		remainigSecChah --;
		int remainingHours = remainigSecChah / 3600;
		int remainingMins = (remainigSecChah % 3600) / 60;
		int remainingSecs = remainigSecChah % 60;

		chahTimer.text = ""+remainingHours+ " : " + remainingMins+" : "+remainingSecs;


		if (remainigSecChah > 0)
		{
			StartCoroutine(ChahTimeCountdown());
		}
		else
		{
			UnlockChah();
		}
	}

	void UnlockChah()
	{
		chahCollider.enabled = true;
		chahDar.SetActive(false);
		chahTimer.gameObject.SetActive(false);
		unlockerChah.SetActive(false);
		unlockerChahBut.SetActive(false);
		// Clearing the key keeps Start from locking the chah again on the next load.
		PlayerPrefs.SetString("lastUseChah", string.Empty);
	}

	void EnableTimerAbr()
	{
		abrTimerActive = true;

		abrTimer.gameObject.SetActive(true);

		StartCoroutine(AbrTimeCountdown());
	}

	System.Collections.IEnumerator AbrTimeCountdown()
	{
		// Same ticking as ChahTimeCountdown, ending in UnlockGhar once the count reaches zero.
		yield return new WaitForSeconds (1);

		remainigSecAbr --;
		int remainingHours = remainigSecAbr / 3600;
		int remainingMins = (remainigSecAbr % 3600) / 60;
		int remainingSecs = remainigSecAbr % 60;

		abrTimer.text = ""+remainingHours+ " : " + remainingMins+" : "+remainingSecs;


		if (remainigSecAbr > 0)
		{
			StartCoroutine(AbrTimeCountdown());
		}
		else
		{
			UnlockGhar();
		}
	}

	void UnlockGhar()
	{
		abrTimer.gameObject.SetActive(false);
		ensanAvalie.SetActive(true);
		gharDar.SetActive(false);
		unlockerGhar.SetActive(false);
		unlockerGharBut.SetActive(false);
		PlayerPrefs.SetString("lastUseAbr", string.Empty);
	}

	void EnableTimerSpin()
	{
		StartCoroutine(SpinTimeCountdown());
	}

	System.Collections.IEnumerator SpinTimeCountdown()
	{
		yield return new WaitForSeconds (1);

		remainigSecSpin --;
		int remainingHours = remainigSecSpin / 3600;
		int remainingMins = (remainigSecSpin % 3600) / 60;
		int remainingSecs = remainigSecSpin % 60;

		spinTimerText.text = ""+remainingHours+ " : " + remainingMins+" : "+remainingSecs;


		if (remainigSecSpin > 0)
		{
			StartCoroutine(SpinTimeCountdown());
		}
		else
		{
			UnlockSpin();
		}
	}

	void UnlockSpin()
	{
		spinTimer.SetActive(false);
		// An empty key frees the wheel for EnterRoom and CheckButton.
		PlayerPrefs.SetString("lastUseSpin", string.Empty);
	}

	public void showTapsellAd()
	{
	}

	public void ExitApp()
	{
		Application.Quit();
	}


	void SavePlayData()
	{
		Backtory.Core.Public.BacktoryQuery query = new BacktoryQuery("games");
		query.GetInBackground("5a41ee7be5c9830001ba2e0a",response =>
			{
				if(response.Successful)
				{
					var game = response.Body;
					game["count"] = int.Parse(game["count"].ToString()) + 1;
					game.SaveInBackground(response2 =>
						{
							if(response2.Successful)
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
					Debug.Log("failed; "+response.Message);
				}
			});
	}

	public void ShowBanner()
	{
		// Rewards opening the banner with 2 coins added straight to the saved balance, then swaps
		// the gift button for the ad panel.
		PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins")+2);
		coinText.text = "" + PlayerPrefs.GetInt("coins");
		bannerGiftButton.SetActive(false);
		addUI.SetActive(true);
	}

	public void ShowNativeAdd(string titleText, string descText, string actionText, Texture2D banner)
	{
		bannerGiftButton.SetActive(true);
		title.text = titleText;
		desc.text = descText;
		button.text = actionText;
		// Wraps the whole texture in a sprite, with its pivot at the bottom-left corner
		// (Vector2.zero).
		image.sprite = Sprite.Create(banner, new Rect(0, 0, banner.width, banner.height), Vector2.zero);
	}

	public void BannerClick()
	{
		myTapsell.nativeAd.clicked();
	}

	public void CheckButton(int id)
	{
		// Resets every tab to 216x216 with the inactive sprite, then widens the chosen one to 260.
		// id must be a valid rightButtons index.
		for (int i = 0; i < rightButtons.Length; i++) {
			rightButtons [i].sizeDelta = new Vector2 (216, 216);
			rightButtons [i].GetComponent<Image> ().sprite = deactiveSprite;
		}
		rightButtons [id].sizeDelta = new Vector2 (260, 216);
		rightButtons [id].GetComponent<Image> ().sprite = activeSprite;

		// A zoomed wheel is exited before the panels switch.
		if (SpinWheel.isZoom) {
			FindObjectOfType<SpinWheel>().ExitZoom();
		}

		// Ids 0 to 3 each show one panel and hide the others. Id 4 hides all panels and runs the
		// same free spin or respin logic as the spin room.
		if (id == 0)
		{
			storeUI.SetActive(true);
			gamesUI.SetActive(false);
			lbUI.SetActive(false);
			charSelectUI.SetActive(false);

			GameAnalytics.NewDesignEvent("button:shop");
		}

		if (id == 1)
		{
			storeUI.SetActive(false);
			gamesUI.SetActive(false);
			lbUI.SetActive(true);
			charSelectUI.SetActive(false);

			GameAnalytics.NewDesignEvent("button:lb");
		}

		if (id == 2)
		{
			storeUI.SetActive(false);
			gamesUI.SetActive(true);
			lbUI.SetActive(false);
			charSelectUI.SetActive(false);

			GameAnalytics.NewDesignEvent("button:games");
		}
		if (id == 3)
		{
			storeUI.SetActive(false);
			gamesUI.SetActive(false);
			lbUI.SetActive(false);
			charSelectUI.SetActive(true);

			GameAnalytics.NewDesignEvent("button:charSelect");
		}
		if (id == 4)
		{
			storeUI.SetActive(false);
			gamesUI.SetActive(false);
			lbUI.SetActive(false);
			charSelectUI.SetActive(false);
			if(PlayerPrefs.GetString("lastUseSpin") != string.Empty)
			{
				respinUI.SetActive(true);
			}
			else
			{
				FindObjectOfType<SpinWheel>().ZoomIn();
				PlayerPrefs.SetString("lastUseSpin", ""+ConvertDateTimeToSeconds(System.DateTime.Now));
				double lastUSe = double.Parse(PlayerPrefs.GetString("lastUseSpin"));
				spinTimer.SetActive(true);
				remainigSecSpin = 86400 - Convert.ToInt32(ConvertDateTimeToSeconds(System.DateTime.Now) - lastUSe);
				EnableTimerSpin();
			}

			GameAnalytics.NewDesignEvent("button:wheel");
		}
	}

	public void DeactiveAllButtons()
	{
		// Same reset as the first loop of CheckButton, with no tab selected.
		for (int i = 0; i < rightButtons.Length; i++) {
			rightButtons [i].sizeDelta = new Vector2 (216, 216);
			rightButtons [i].GetComponent<Image> ().sprite = deactiveSprite;
		}
	}
}
