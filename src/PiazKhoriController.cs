/*
 * Runs a 45-second match between the player's character on the left and a bot character on the
 * right, with a king character in between and both scores held only as integers in two Text
 * labels. Start sets up the loading screen, the two characters and their avatars. startGame,
 * called from ReadyScript, unlocks input. Update then counts down, and when time runs out it calls
 * Stop once. Stop saves the local high score, picks the winner, plays EndingAnimation and
 * schedules EndWin or EndLose nine seconds later. The three power-up methods set flags and timers
 * that change how clicks score.
 */
using UnityEngine;
using Backtory;
using Backtory.Core.Public;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using Spine.Unity;
using Spine;
using GameAnalyticsSDK;


public class PiazKhoriController : MonoBehaviour {
	public King king;
	public PiazKhor player;
	public PiazKhorBot bot;
	public GameObject[] piaz;
	public Transform piazSpawnPointLeft;
	public Transform piazSpawnPointRight;
	public Text leftScore;
	public Text rightScore;
	public Text winStat;
	public Text timer;
	public Text highscore;
	public Text prizeText;
	[SerializeField] private float timeLeft = 45f;
	public AudioClip eatSound;

	public bool changeKingTurn = false;
	public bool blindKing = false;
	public bool doubleOnion = false;
	public float itemTime;

	public myBacktory mback;

	public bool leftSmoke = false;
	public bool rightSmoke = false;
	public Image progBarLeft;
	public Image progBarRight;
	public GameObject SmokeLeft;
    public SkeletonAnimator leftpSkeleton;
    public SkeletonAnimator rightpSkeleton;
	public GameObject Clock;

	public bool StartGame = false;

	public GameObject[] buttons;

	public GameObject LeftPlayers;
	public GameObject RightPlayers;

	public Image LeftAvatar;
	public Image RightAvatar;

	public Sprite[] Avatars;
	public Sprite[] AvatarsSad;
	public GameObject left2X;
	public GameObject right2X;
	[SerializeField] GameObject Item1,Item2,Item3;

	private void MatchMaking(){
		

		
	}

	/// <summary>
	/// Only after this do clicks score, because PlayEatAnimation checks player.canClick, and the
	/// item buttons become usable. Update also starts the countdown only once StartGame is true.
	/// </summary>
	public void startGame(){
		StartGame = true;
		player.canClick = true;
		foreach(GameObject each in buttons){
			each.GetComponent<Button>().interactable = true;
		}
	}



/// <summary>
/// Set once, in Update when the timer runs out. It keeps Stop from running twice and makes
/// SpawnPiaz, ScoreDown and the countdown do nothing afterwards.
/// </summary>
private bool matchEnded;
	[SerializeField] private GameObject loading;
	[SerializeField] private GameObject ready;
	[SerializeField] private GameObject UI;
	[SerializeField] private GameObject playerNameTXT;
	[SerializeField] private GameObject botNameTXT;
	[SerializeField] private GameObject popup2X;

	// Use this for initialization
	private void Start () {
		// When logged in, the loading screen stays up for a random whole number of seconds from 2
		// to 7, because int Random.Range excludes its upper bound. Otherwise it is removed at
		// once.
		loading.SetActive(true);
		if(myBacktory.isLogin){
			Invoke("DisableLoading",UnityEngine.Random.Range(2,8));
		}
		else{
			DisableLoading();
		}

		InitializePowerUps();

		timer.text = "45";




		highscore.text = "high: " + PlayerPrefs.GetInt("piaz_HighScore",0).ToString();
		LeftPlayers.transform.GetChild(myBacktory.myChar).gameObject.SetActive(true);


		// Picks the bot from children 0 to 3 of RightPlayers and redraws until it differs from the
		// player's character, so both sides never show the same one.
		int botChar = UnityEngine.Random.Range(0,4);

		while(botChar == myBacktory.myChar)
			botChar = UnityEngine.Random.Range(0,4);
		
		Debug.Log(myBacktory.isLogin);
		if(myBacktory.isLogin){
			playerNameTXT.GetComponent<Text>().text = BacktoryUser.CurrentUser.Username;
			botNameTXT.GetComponent<Text>().text = NameGenerator.GenerateName();
		}



		RightPlayers.transform.GetChild(botChar).gameObject.SetActive(true);
		
		// These references replace any set in the Inspector, so later calls reach the child
		// objects that were just activated.
		player = LeftPlayers.transform.GetChild(myBacktory.myChar).GetComponent<PiazKhor>();
		bot = RightPlayers.transform.GetChild(botChar).GetComponent<PiazKhorBot>();

        leftpSkeleton = player.GetComponent<SkeletonAnimator>();
        rightpSkeleton = bot.GetComponent<SkeletonAnimator>();

		LeftAvatar.sprite = Avatars[myBacktory.myChar];
		EndWindowAvatar.GetComponent<Image>().sprite = Avatars[myBacktory.myChar];
		RightAvatar.sprite = Avatars[botChar];
		

		GameAnalytics.NewDesignEvent("openScreen:piaz");

	}

	private void DisableLoading(){
		king.GetComponent<Animator>().CrossFade("idle",0);
		loading.SetActive(false);
		ready.SetActive(true);
		UI.SetActive(true);
	}

	public void reset(){
		SceneManager.LoadScene("PiazKhori");
	}

	// Update is called once per frame
	private void Update () {

				// The timeLeft <= 0 test holds on every frame after expiry, so matchEnded is what
				// limits Stop to a single call. The timer is clamped to 0 so it never shows a
				// negative value.
				if (timeLeft <= 0 && !matchEnded && StartGame){
					matchEnded = true;
					Stop();
					timeLeft = 0f;
					timer.text = timeLeft.ToString("F2");
					foreach(GameObject each in buttons){
						each.GetComponent<Button>().interactable = false;
			
					}
				}
				// This check does not depend on StartGame, but timeLeft only drops below 10 while
				// the countdown below is running.
				if(timeLeft < 10)
				{

					// dangerShown makes the clock's danger trigger fire only once.
					if(!dangerShown){
						dangerShown = true;
						Clock.GetComponent<Animator>().SetTrigger("danger");
						
					}
				}
				if (!matchEnded && StartGame) {


					timeLeft -= Time.deltaTime;
					timer.text = timeLeft.ToString("F2");
					// Both progress bars lose 3 units of width per second of match time.
					progBarLeft.rectTransform.sizeDelta += 3 * Vector2.left * Time.deltaTime;
					progBarRight.rectTransform.sizeDelta += 3 * Vector2.left * Time.deltaTime;

				}

				// Every mouse release tries to score. PlayEatAnimation ignores it unless
				// player.canClick is true.
				if(Input.GetMouseButtonUp(0)){
					PlayEatAnimation();
				}
	}

	public void SpawnPiaz(bool left) {



		// Only the right side reacts here, by playing the bot's eat animation.
		if(matchEnded)
			return;

		if(!left)
			bot.GetComponent<Animator>().SetTrigger("eat");
	}


	public void playEatSound(){
		GetComponent<AudioSource>().PlayOneShot(eatSound);
	}

	/// <summary>
	/// The score is read back from the label text each time, so the label must always hold an
	/// integer. Unlike ScoreDown, this does not check matchEnded.
	/// </summary>
	public void ScoreUp(bool left) {
		
			
		if(left){
				leftScore.text = (int.Parse(leftScore.text) + 1).ToString();
			 
		}
			
		else
				rightScore.text = (int.Parse(rightScore.text) + 1).ToString();
			
		
		


	}

	public void ScoreDown(bool left) {

		if(matchEnded)
			return;

		if(left){
			// A hit costs 10 points and the total is floored at zero. For example, 7 becomes -3,
			// which is then rewritten as "0".
			leftScore.text = (int.Parse(leftScore.text) - 10).ToString();
			player.HitSound();
			player.idle();
			if(int.Parse(leftScore.text) < 0)
				leftScore.text = "0";
		}
			
		else
		{	rightScore.text = (int.Parse(rightScore.text) - 10).ToString();
			bot.HitSound();
			bot.idle();
			if(int.Parse(rightScore.text) < 0){
				
				rightScore.text = "0";
			}

		
		}
			
	}

	GameObject target;

	bool dangerShown = false;

	

	int plusScore = 0;

	public Text trophyText;
	public Text xpText;
	public Text endText;
	public GameObject endEffect;
	public GameObject prizeUI;




	public string lbID;
	bool win = false;

	public GameObject[] leftAvatars;
	public GameObject[] rightAvatars;



	public GameObject EndWindow;
	public GameObject SekkeImage;
	public GameObject EndWindowAvatar;
	public Text Win;


	private void EndWin(){
		ghasrManager.wonGame = true;


		// The difference is divided as integers before FloorToInt, so the division truncates. A
		// lead of 120 gives 120/50 = 2, so plusScore is 8 + 2 = 10.
		int scoreDif = int.Parse(leftScore.text) - int.Parse(rightScore.text);

		
		 plusScore = 8 + UnityEngine.Mathf.FloorToInt(scoreDif/50);

		
		
		trophyText.text = "+" + plusScore;
		// Rewards are added straight into PlayerPrefs: 10 xp, 1000 coins and plusScore trophies.
		PlayerPrefs.SetInt("xp",PlayerPrefs.GetInt("xp") + 10);
		xpText.text = "+ 10";
		PlayerPrefs.SetInt("coins",PlayerPrefs.GetInt("coins") + 1000);
		prizeText.text = "+1000";

		// EndWin itself runs 9 seconds after Stop, so the 2x popup appears 11 seconds after the
		// match ends.
		Invoke("Open2X",2f);
		EndWindowAvatar.GetComponent<Image>().sprite = Avatars[myBacktory.myChar];
		EndWindow.gameObject.SetActive(true);
		endEffect.SetActive(true);
		prizeUI.SetActive(true);
		endText.text = "!ﻯﺩﺮﺑ";
		
		player.PlayWinSound();

		PlayerPrefs.SetInt("trophy",PlayerPrefs.GetInt("trophy") + plusScore);
		
		
		
		FindObjectOfType<api>().TrySubmitScore();

		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source,"coin",1000,"win","piaz");

		GameAnalytics.NewDesignEvent("result:win:piaz");
	}

	private void Open2X(){
		popup2X.SetActive(true);
	}

	private void EndLose(){
		int scoreDif = int.Parse(leftScore.text) - int.Parse(rightScore.text);

		
		 // A loss starts from -4. For example, a deficit of 60 gives -60/50 = -1 with integer
		 // truncation, so plusScore is -5. The trophy label still shows 0.
		 plusScore = -4 + UnityEngine.Mathf.FloorToInt(scoreDif/50);
		
		trophyText.text = "0" ;
		player.PlayLoseSound();
			EndWindowAvatar.GetComponent<Image>().sprite = AvatarsSad[myBacktory.myChar];
		EndWindow.gameObject.SetActive(true);
		endText.text = "!ﻰﺘﺧﺎﺑ";
		prizeText.text = "0";
		GameAnalytics.NewDesignEvent("result:lose:piaz");

	}

	private void RecieveCurrentScore(int currentScore){

		Debug.Log("RecieveCurrentScore :"+ currentScore);
		// The submitted total is floored at zero. With currentScore 3 and plusScore -5 the sum is
		// -2, so 0 is sent instead.
		if(currentScore + plusScore > 0)
			(FindObjectOfType<myBacktory>()).SendScore("piazkhori","score",currentScore + plusScore);
		else
			(FindObjectOfType<myBacktory>()).SendScore("piazkhori","score",0);


	}

	void Stop(){

		int HighScore = PlayerPrefs.GetInt("piaz_HighScore",0);
			
		if(int.Parse(leftScore.text) > HighScore){
			HighScore = int.Parse(leftScore.text);
			PlayerPrefs.SetInt("piaz_HighScore",HighScore);
		}
		player.GetComponent<Animator>().CrossFade("idle",0);
		bot.GetComponent<Animator>().CrossFade("idle",0);
		
		// A tie counts as a win because the comparison uses >=. The else-if branch handles every
		// remaining case.
		if(int.Parse(leftScore.text) >= int.Parse(rightScore.text)){
			
			StartCoroutine(EndingAnimation(true));
			win = true;
			// The 9-second delay leaves time for EndingAnimation, whose fixed waits alone add up
			// to 4 seconds before the walking loops.
			Invoke("EndWin",9f);
			winStat.text = "you WON!!";
			
		}
		else if(int.Parse(leftScore.text) < int.Parse(rightScore.text)){
			Invoke("EndLose",9f);
			StartCoroutine(EndingAnimation(false));
			winStat.text = "you LOST!!";
		}
		
		king.Stop();
		player.Stop();
		bot.Stop();
		
		
		
		
	}


	void WinMenu(){
		EndWindow.SetActive(true);
		if(win)
			SekkeImage.SetActive(true);
		else
		{	SekkeImage.SetActive(false);

			Win.text = Fa.faConvert("باختی!");	}


	}
			
    /// <summary>
    /// The parameter is true when the left player won. The winner walks toward the king, talks, and
    /// the king dies. Then both characters flip and run apart until the winner passes x = -12 on
    /// the left or x = 12 on the right.
    /// </summary>
    IEnumerator EndingAnimation(bool left){

		player.canClick = false;

		// Stops the king's coroutine held in king.CT before the scripted sequence takes over the
		// king's animator.
		StopCoroutine(king.CT);
		float edge = 0f;

		if(left){


			Vector3 endPoint = new Vector3(-1.5f,player.transform.position.y,player.transform.position.z);
			edge = -2f;

			king.finishingAnimationSound();

			king.GetComponent<Animator>().CrossFade("idle",0);

			king.turnLeft();


			yield return new WaitForSeconds(2);

			king.GetComponent<Animator>().CrossFade("tajob",0);


			yield return new WaitForSeconds(1);
			
			player.GetComponent<Animator>().SetTrigger("startWalking");
			king.GetComponent<Animator>().CrossFade("tajob",0);
		}
		else{
			Vector3 endPoint = new Vector3(1.5f,player.transform.position.y,player.transform.position.z);
			
			edge = 2f;


			king.finishingAnimationSound();
			king.GetComponent<Animator>().CrossFade("idle",0);
			king.turnRight();

			yield return new WaitForSeconds(2);

			king.GetComponent<Animator>().CrossFade("tajob",0);


			yield return new WaitForSeconds(1);
			bot.GetComponent<Animator>().SetTrigger("startWalking");

			}

		
		
			// Kise never ends on its own, so the attachment is set again every frame for the rest
			// of the scene.
			StartCoroutine(Kise());
			
		if(left)
			while(player.transform.position.x < edge){
				player.transform.position = new Vector3(player.transform.position.x + 0.025f, player.transform.position.y,player.transform.position.z);
				yield return null;
			}
		else
		while(bot.transform.position.x > edge){
			bot.transform.position = new Vector3(bot.transform.position.x - 0.025f, bot.transform.position.y,bot.transform.position.z);
				yield return null;
		}

		if(left)
		{
			player.GetComponent<Animator>().SetTrigger("talk");
			
			player.Play();
			
		}
		else
     	{
		bot.GetComponent<Animator>().SetTrigger("talk");
		bot.Play();
		}
		yield return new WaitForSeconds(1);

		king.GetComponent<Animator>().SetTrigger("die");

		king.dieAnimationSound();

		if(left)
		{	edge = -12f;
			player.GetComponent<Animator>().SetTrigger("runAway");
						bot.GetComponent<Animator>().SetTrigger("lose");
						
						// The scale on x is negated so both characters face the other way before
						// running off in opposite directions.
						bot.transform.localScale = new Vector3(-bot.transform.localScale.x,bot.transform.localScale.y,bot.transform.localScale.z);
						player.transform.localScale = new Vector3(-player.transform.localScale.x,player.transform.localScale.y,player.transform.localScale.z);
						
							while(player.transform.position.x > edge){
									player.transform.position = new Vector3(player.transform.position.x - 0.03f, player.transform.position.y,player.transform.position.z);
									bot.transform.position = new Vector3(bot.transform.position.x + 0.03f, bot.transform.position.y,bot.transform.position.z);
									yield return null;
							}



									
		}
		else{
			edge = 12f;

			bot.GetComponent<Animator>().SetTrigger("runAway");
						player.GetComponent<Animator>().SetTrigger("lose");
						bot.transform.localScale = new Vector3(-bot.transform.localScale.x,bot.transform.localScale.y,bot.transform.localScale.z);
						player.transform.localScale = new Vector3(-player.transform.localScale.x,player.transform.localScale.y,player.transform.localScale.z);
						
							while(bot.transform.position.x < edge){
									player.transform.position = new Vector3(player.transform.position.x - 0.03f, player.transform.position.y,player.transform.position.z);
									bot.transform.position = new Vector3(bot.transform.position.x + 0.03f, bot.transform.position.y,bot.transform.position.z);
									yield return null;
							}



		}
		

	}


	IEnumerator Kise(){

		while(true){
			// Runs every frame because the animators may replace the attachment.
			leftpSkeleton.skeleton.SetAttachment("Kise","Kise");
			rightpSkeleton.skeleton.SetAttachment("Kise","Kise");
				
				yield return null;


		}

		

	}


	public King.KingTurn kingStatus(){
		return king.kingTurn;
	}

	public PiazKhor.playerState playerStatus(){
		return player.ps;
	}

	public PiazKhorBot.playerState botStatus(){
		return bot.ps;
	}

	public void ChangeTurnItem(){
		Debug.Log("clicked");
		// Each item blocks clicks for a short moment, 0.5 seconds here, so the button press is not
		// also counted as an eat click.
		Invoke("CanClick",0.5f);
		player.canClick = false;
		changeKingTurn = true;
		
	}


	void CanClick(){
		player.canClick = true;
	}


	public void BlindItem(){
		blindKing = true;
		SmokeLeft.SetActive(true);
		Invoke("CanClick",0.5f);
		player.canClick = false;
		king.blindKing();
		// The blind effect lasts a fixed 5 seconds, while the double effect lasts itemTime
		// seconds.
		StartCoroutine(BlindTimer());

	}	

	public void DoubleItem(){
		Invoke("CanClick",0.3f);
		player.canClick = false;
		doubleOnion = true;
		left2X.SetActive(true);
		 StartCoroutine(DoubleOnionTimer());
	}

	IEnumerator DoubleOnionTimer(){
		yield return new WaitForSeconds(itemTime);
		doubleOnion = false;
		left2X.SetActive(false);
	}

	IEnumerator BlindTimer(){
		yield return new WaitForSeconds(5f);
		blindKing = false;
		SmokeLeft.SetActive(false);
	}





	public void PlayEatAnimation(){

	
		if(player.canClick)
		{
			// While doubleOnion is set, each click adds 2 points instead of 1.
			if(doubleOnion){
				ScoreUp(true);
				ScoreUp(true);
			}
			else
			{
				ScoreUp(true);
				
			}

			if(doubleOnion){
				player.GetComponent<Animator>().SetTrigger("double");

			}
			else
				player.GetComponent<Animator>().SetTrigger("eat");
		}


		
	}

	public void BlindAnimationStart(){
		player.blindItem();
		
	}

	


	/// <summary>
	/// Loads the "games" record with id dbId, adds 1 to the integer field named by data, and saves
	/// it. Failures of either step are only logged.
	/// </summary>
	private void SaveWinLoseData(string data){
		BacktoryQuery query = new BacktoryQuery("games");
            query.GetInBackground(dbId, response =>
            {
                if (response.Successful)
                {
                    BacktoryObject game = response.Body;

                    // Assumes the field already exists and its string form parses as an integer.
                    game[data] = int.Parse((game[data].ToString())) + 1;
                    game.SaveInBackground(response2 => 
                    {
                        if(response2.Successful)
                           Debug.Log( response2.Successful);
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

	public string dbId;

	public void Exit(){

		// Hides the canvas and asks LoadingObject to load the "ghasr" scene via SendMessage.
		GameObject.Find("Canvas").SetActive(false);
		GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName","ghasr");
		
		

	}


	private void InitializePowerUps(){

		// Hides each item button whose power is not active, so only the player's active power-ups
		// can be used.
		if(myBacktory.power1Active == false ){
			Item1.SetActive(false);
		}
		if(myBacktory.power2Active == false ){
			Item2.SetActive(false);
		}	
		if(myBacktory.power3Active == false ){
			Item3.SetActive(false);
		}

		

	}



}
