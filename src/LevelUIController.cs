/*
 * Drives a character-selection carousel and a boost shop shown before a level. On the main screen
 * (isMain), Start hides lock overlays for the "HasChar" flags saved in PlayerPrefs. Update then
 * eases the page toward the slot of currentChar and shrinks each character by its distance from a
 * reference point. NextChar and PrevChar move the index, switch Spine animations, and either apply
 * an owned character or show the buy button; TryBuyChar unlocks a character for 5000 coins.
 * Elsewhere, Open resets three boost toggles, ButtonPowerN stages a choice in currentSelect, and
 * ConfirmPruchase deducts coins and sets flags mirrored in myBacktory.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using GameAnalyticsSDK;

public class LevelUIController : MonoBehaviour {
    /// <summary>
    /// Update eases this rect's anchoredPosition toward targetPos each frame, but only when isMain.
    /// </summary>
    public RectTransform charsPageRect;
    public Transform char1Transform;
    public Transform char2Transform;
    public Transform char3Transform;
    public Transform char4Transform;

    /// <summary>
    /// Indexed the same way as currentChar; NextChar and PrevChar loop over four entries, so this
    /// needs at least four.
    /// </summary>
    public SkeletonGraphic[] chars;

    /// <summary>
    /// Page positions indexed by currentChar, so there must be one entry for each index from 0 to
    /// 3.
    /// </summary>
    public Vector2[] charPoses;
    private Vector2 targetPos;
    /// <summary>
    /// World position of char2Transform, captured in Start; a character standing exactly here is
    /// drawn at full baseScale.
    /// </summary>
    private Vector2 basePos;

    /// <summary>
    /// Zero-based index into chars and charPoses, and also the numeric suffix of the "HasChar"
    /// PlayerPrefs keys.
    /// </summary>
    public int currentChar;

    public bool power1active = false;
    public bool power2active = false;
    public bool power3active = false;

    public Image power1Image;
    public Image power2Image;
    public Image power3Image;
    public Image titleImage;

    public GameObject tik1;
    public GameObject tik2;
    public GameObject tik3;

    public GameObject confirmUI;
    public GameObject confirmUIGame;
    public GameObject noCoinUI;

    public GameObject exitButton;

    public Sprite[] titleSprites;
    public exitGhasr exit;

    public bool isMain;

    public Text descText;


    public ghasrManager GhasrManager;

    public GameObject lbUi;
    public lbManager lb;

    public GameObject lock1;
    public GameObject lock2;
    public GameObject lock3;
    public GameObject lock4;

    public GameObject buyPage;
    public GameObject store;

    public GameObject demo;
    public GameObject demoDialog;

    public SkeletonGraphic jalladAnim;
    public SkeletonGraphic mardAnim;
    public SkeletonGraphic lightAnim;

    public AudioSource zanNemikham;
    private Vector3 baseScale = new Vector3(.35f, .35f, .35f);

    public GameObject buyButton;

    bool isForBuy1;
    bool isForBuy2;
    bool isForBuy3;

    /// <summary>
    /// Set to 1, 2 or 3 by ButtonPowerN and read by ConfirmPruchase; any other value only closes
    /// confirmUI and exitButton there.
    /// </summary>
    int currentSelect;

	void Start () {
        if(isMain){
            currentChar = 1;
            myBacktory.myChar = currentChar;

            // Character 1 is marked owned before the lock checks, so lock2 is always hidden on the
            // main screen.
            PlayerPrefs.SetInt("HasChar1" , 1);
            
            if (PlayerPrefs.GetInt("HasChar0") == 1)   {
                lock1.SetActive(false);
            }
            
            if (PlayerPrefs.GetInt("HasChar1") == 1)   {
                lock2.SetActive(false);
            }
            
            if (PlayerPrefs.GetInt("HasChar2") == 1)   {
                lock3.SetActive(false);
            }
            
            if (PlayerPrefs.GetInt("HasChar3") == 1)   {
                lock4.SetActive(false);
            }
        }
        else   {
            // Screens other than main keep the selection already stored in myBacktory.myChar.
            currentChar = myBacktory.myChar;
        }

        targetPos = charPoses[currentChar];

        if (isMain)
        {
            // basePos is captured only here and is read only inside the isMain branch of Update.
            basePos = char2Transform.position;
        }
	}

    public void GotoMain()
    {
        Debug.Log("mychar" + myBacktory.myChar);

        // On session 1, character 1 starts the demo, whose dialog appears 2.1 seconds later
        // through ChangeDemoAnim; any other character opens the buy page.
        if (PlayerPrefs.GetInt("session") == 1)
        {
            if(myBacktory.myChar == 1)
            {
                demo.SetActive(true);

                Invoke("ChangeDemoAnim", 2.1f);
            }
            else
            {
                coinText.text = "" + PlayerPrefs.GetInt("coins");
                buyPage.SetActive(true);
            }
        }
        else
        {
            // In later sessions, an owned character hides the Canvas and asks LoadingObject to
            // load "M_Map"; an unowned one opens the buy page with a fresh coin count.
            if(PlayerPrefs.GetInt("HasChar" + myBacktory.myChar) == 1)
            {
                GameObject.Find("Canvas").SetActive(false);
                GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");                
            }
            else
            {
                coinText.text = "" + PlayerPrefs.GetInt("coins");

                buyPage.SetActive(true);
            }
        }

        // This design event is sent on every call, whichever branch ran.
        GameAnalytics.NewDesignEvent("NewStart:Step_03");
    }

    void ChangeDemoAnim()
    {
        jalladAnim.AnimationState.SetAnimation(1 , "talk" , true);
        demoDialog.SetActive(true);
    }

    void FirstGame()
    {
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "m_nado");
    }

    /// <summary>
    /// Both delays count from this call: the audio plays at 2 seconds and the "m_nado" scene load
    /// starts at 7.6 seconds.
    /// </summary>
    public void ContinueDemo()
    {
        jalladAnim.AnimationState.SetAnimation(1, "2_demo" , false);
        mardAnim.AnimationState.SetAnimation(1, "2_demo", false);
        lightAnim.AnimationState.SetAnimation(1, "2_demo", false);

        demoDialog.SetActive(false);

        Invoke("playZanNemikhamAudio" , 2f);

        Invoke("FirstGame" , 7.6f);

        GameAnalytics.NewDesignEvent("NewStart:Step_04");
    }

    void playZanNemikhamAudio()
    {
        zanNemikham.Play();
    }

    /// <summary>
    /// The unlock happens only when mapManager.CanBuy(5000) returns true; otherwise nothing on this
    /// screen changes.
    /// </summary>
    public void TryBuyChar()
    {
        if (FindObjectOfType<mapManager>().CanBuy(5000))
        {
            PlayerPrefs.SetInt("HasChar" + currentChar, 1);
            buyButton.SetActive(false);
            // All four locks are checked again, so the lock of the character just bought is hidden
            // along with those already owned.
            if (PlayerPrefs.GetInt("HasChar0") == 1)
            {
                lock1.SetActive(false);
            }

            if (PlayerPrefs.GetInt("HasChar1") == 1)
            {
                lock2.SetActive(false);
            }

            if (PlayerPrefs.GetInt("HasChar2") == 1)
            {
                lock3.SetActive(false);
            }

            if (PlayerPrefs.GetInt("HasChar3") == 1)
            {
                lock4.SetActive(false);
            }

            // Applies the bought character straight away, as NextChar and PrevChar do for owned
            // ones.
            FindObjectOfType<SidescrollControl2>().ChangeChar(currentChar);

            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", 5000, "skin", "char" + myBacktory.myChar);
        }
    }

    public void Open()
    {
        Debug.Log("open");
        // On the "m_main" scene, the panel is only shown, and any boosts chosen earlier stay as
        // they are.
        if (Application.loadedLevelName == "m_main")
        {
            this.gameObject.SetActive(true);
            return;
        }

        // Each boost is cleared both here and in myBacktory, with its tick hidden, so every
        // opening starts with no boosts.
        power1active = false;
        myBacktory.power1Active = false;
        tik1.SetActive(false);
        power2active = false;
        myBacktory.power2Active = false;
        tik2.SetActive(false);
        power3active = false;
        myBacktory.power3Active = false;
        tik3.SetActive(false);

        this.gameObject.SetActive(true);

        exit.levelUIIsopen = true;

        // descText is optional; the Unity null check skips clearing it when it is not assigned.
        if (descText)
        {
            descText.text = "";
        }
    }


    public void NextChar()
    {
        // At index 3 the animations and index stay the same, but targetPos is still reassigned
        // below. Example: from 2, the index becomes 3 and the page eases to charPoses[3].
        if (currentChar < 3)
        {
            for(int i = 0 ; i < 4 ; i++)
            {
                chars[i].AnimationState.SetAnimation(0,"idel" , true);
            }

            currentChar++;

            // All four characters are set to "idel" first, so only the new selection loops "lose".
            chars[currentChar].AnimationState.SetAnimation(0, "lose", true);

            // An owned character is applied at once; an unowned one only shows the buy button and
            // is not applied.
            if(PlayerPrefs.GetInt("HasChar" + currentChar) == 1)
            {
                buyButton.SetActive(false);
                FindObjectOfType<SidescrollControl2>().ChangeChar(currentChar);
            }
            else
            {

                buyButton.SetActive(true);
            }
        }

        targetPos = charPoses[currentChar];
    }

    public void PrevChar()
    {
        // Mirrors NextChar, stopping at index 0 instead of 3.
        if(currentChar > 0)
        {
            for(int i = 0 ; i < 4 ; i++)
            {
                chars[i].AnimationState.SetAnimation(0,"idel" , true);
            }
            currentChar--;

            chars[currentChar].AnimationState.SetAnimation(0, "lose", true);

            if(PlayerPrefs.GetInt("HasChar" + currentChar) == 1)
            {
                buyButton.SetActive(false);
                FindObjectOfType<SidescrollControl2>().ChangeChar(currentChar);
            }
            else
            {
                buyButton.SetActive(true);
            }
        }


        targetPos = charPoses[currentChar];
    }

    
    /// <summary>
    /// The thresholds 30, 50 and 70 are fixed in these methods. No coins are spent here: a choice
    /// is only staged for ConfirmPruchase. Example: with 40 coins, power 1 opens confirmUI, while
    /// power 2 shows noCoinUI.
    /// </summary>
    public void ButtonPower1(int price)
    {
        if (!power1active)
        {
            if (PlayerPrefs.GetInt("coins") >= 30)
            {
                confirmUI.SetActive(true);


                currentSelect = 1;
            }
            else
            {
                noCoinUI.SetActive(true);
            }
        }

    }
    public void ButtonPower2(int price)
    {
        if (!power2active)
        {
            if (PlayerPrefs.GetInt("coins") >= 50)
            {
                confirmUI.SetActive(true);

                currentSelect = 2;
            }
            else
            {
                noCoinUI.SetActive(true);
            }
        }

    }
    public void ButtonPower3(int price)
    {
        if (!power3active)
        {
            if (PlayerPrefs.GetInt("coins") >= 70)
            {
                confirmUI.SetActive(true);
                currentSelect = 3;

            }
            else
            {
                noCoinUI.SetActive(true);
            }
        }

    }
    /// <summary>
    /// Deducts from the "coins" PlayerPrefs value the same amounts that ButtonPowerN checked. It
    /// also hides exitButton after any confirmation.
    /// </summary>
    public void ConfirmPruchase()
    {
		Debug.Log ("ConfirmPruchase");
        confirmUI.SetActive(false);

        exitButton.SetActive(false);

        if (currentSelect == 1)
        {
            power1active = true;
            myBacktory.power1Active = true;
            tik1.SetActive(true);
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - 30);
            RefreshCoinUI();

            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", 30, "boost", "type1");
        }
        else if (currentSelect == 2)
        {
            power2active = true;
            myBacktory.power2Active = true;
            tik2.SetActive(true);
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - 50);
            RefreshCoinUI();

            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", 50, "boost", "type2");
        }
        else if (currentSelect == 3)
        {
            power3active = true;
            myBacktory.power3Active = true;
            tik3.SetActive(true);
            PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") - 70);
            RefreshCoinUI();

            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coin", 70, "boost", "type3");
        }
    }

    public void SetDescText(string desc)
    {
        descText.text = desc;
    }

    public void RefreshCoinUI()
    {
        coinText.text = "" + PlayerPrefs.GetInt("coins");
    }

    /// <summary>
    /// Shows the given count and stores it in coins. It then forwards to the ButtonPowerN of the
    /// first isForBuy flag that is set, checked in order 1, 2, 3.
    /// </summary>
    void GetYourCoin(int currentCoins)
    {
        coinText.text = "" + currentCoins;
        coins = currentCoins;
        
        if(isForBuy1)
        {
            ButtonPower1(currentCoins);
        }
        else if(isForBuy2)
        {
            ButtonPower2(currentCoins);
        }
        else if(isForBuy3)
        {
            ButtonPower3(currentCoins);
        }
    }

    public Text coinText;
    int coins;

	void Update () {

        if(isMain)
        {
            // A factor of 0.1 moves the page one tenth of the remaining distance each frame, so
            // the speed depends on frame rate.
            charsPageRect.anchoredPosition = Vector2.Lerp(charsPageRect.anchoredPosition , targetPos , 0.1f);

            // The scale is baseScale times (1 − 0.001·distance). Example: at 300 units the factor
            // is 0.7, giving 0.35·0.7 = 0.245; at 1000 units the scale reaches zero.
            float distance = Vector2.Distance(char1Transform.position, basePos) * 0.001f;
            char1Transform.localScale = baseScale - new Vector3(baseScale.x * distance , baseScale.y * distance,baseScale.z * distance);

            float distance2 = Vector2.Distance(char2Transform.position, basePos) * 0.001f;
            char2Transform.localScale = baseScale - new Vector3(baseScale.x * distance2 , baseScale.y * distance2,baseScale.z * distance2);

            float distance3 = Vector2.Distance(char3Transform.position, basePos) * 0.001f;
            char3Transform.localScale = baseScale - new Vector3(baseScale.x * distance3 , baseScale.y * distance3,baseScale.z * distance3);

            float distance4 = Vector2.Distance(char4Transform.position, basePos) * 0.001f;
            char4Transform.localScale = baseScale - new Vector3(baseScale.x * distance4 , baseScale.y * distance4,baseScale.z * distance4);
        }

	}
}
