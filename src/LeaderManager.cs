/*
 * Runs phone-number registration and an online leaderboard from Unity UI. Coroutines post
 * form-encoded requests with token headers through WWW, parse the JSON replies with SimpleJSON,
 * and report progress in txt_regMessage while switching the loading overlays on and off. The phone
 * number and the server-issued user id persist in PlayerPrefs under "num" and "user".
 * showLeaderboard needs "user" before it submits anything, and otherwise falls back to
 * checkRegister. A board view goes changeLeaderboard or showLeaderboard, then submit_Score, then
 * get_leaderboard, which fills leaderInfo and the static top-player texts; createBoard builds
 * scroll rows from leaderInfo, and loadIcons calls it once every icon request has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class LeaderManager : MonoBehaviour 
{
public GameObject registerWindow,submit_leaderWindow,leaderBoardWindow;
    public RectTransform scroll_content;
    public GameObject leaderboardSlot;
    /// <summary>
    /// Rows instantiated by createBoard; each rebuild destroys these and starts a new list.
    /// </summary>
    private List<GameObject> leaderboardSlotList = new List<GameObject>();
    public GameObject loading;
    public GameObject loadingIntro;
    public GameObject tryAgain;
    public int leaderboard_userCount = 10;
    public string mainURL = "http://api.scores.example";

    /// <summary>
    /// currentLeaderId is the id sent by submit_Score and get_leaderboard; changeLeaderboard copies
    /// one of the three leaderboard ids into it.
    /// </summary>
    public string RSA_Key, GameToken, leaderBoardID ,leaderBoardID2,leaderBoardID3, currentLeaderId ;
    /// <summary>
    /// Sent as Count in the top-scores request, so it sets how many rows are asked for.
    /// </summary>
    private int leaderCount = 10;
    public string phone;
    public InputField input_phone;
    public InputField input_score;
    public Text txt_regMessage;
    public Text txt_MyScore, txt_MyRank, txt_title;
    public Text[] txt_topPlayers, txt_topPlayersScore;
    public Image img_myIcon;
	/// <summary>
	/// Counts finished icon downloads; get_leaderboard resets it, and loadIcons compares it with
	/// leaderInfo.Count to decide when to build the board.
	/// </summary>
	private int iconLoaded = 0;
    /// <summary>
    /// Selects which PlayerPrefs score and title showLeaderboard uses; changeLeaderboard sets it,
    /// and it starts at 1.
    /// </summary>
    private int leaderboardIndex = 1;
    /// <summary>
    /// The value submit_Score posts; showLeaderboard reloads it from PlayerPrefs before each
    /// submit.
    /// </summary>
    public int myScore=0;
    /// <summary>
    /// Filtered rows from the last successful get_leaderboard, read by showStaticBoard, createBoard
    /// and loadIcons.
    /// </summary>
    private List<leaderSlotsClass> leaderInfo = new List<leaderSlotsClass>();
    private string myIconUrl;
    public string raygan_username = string.Empty;
    public string raygan_pass = string.Empty;

    public string PhoneNumber;
    public string UserId;
    void Start ()
    {
        
    }

    #region  vase

    void Awake()
    {
        
    }

    /// <summary>
    /// Acts only when a number is stored under "num" and no user id exists under "user";
    /// register_only then registers that number, and on success it also submits the score and
    /// fetches the board.
    /// </summary>
    public void checkRegister()
    {
        if(!PlayerPrefs.HasKey("user")&&PlayerPrefs.HasKey("num"))
        {
            StartCoroutine(register_only(PlayerPrefs.GetString("num")));
        }
    }

    public void register()
    {

        txt_regMessage.text=string.Empty;
        // Exactly 11 characters are required; any other length only sets an error message and
        // sends no request.
        if(input_phone.text.Length==11)
        {
            StartCoroutine(register_request(input_phone.text));
            loading.SetActive(true);
            loadingIntro.SetActive(true);
            txt_regMessage.text=string.Empty;
        }else{
            txt_regMessage.text="شماره موبایل صحیح نیست";
        }
        
    }

   /// <summary>
   /// Asks the server to send a one-time code to the number. On code 1 it stores only the number;
   /// the user id comes later from verify_request.
   /// </summary>
   public IEnumerator register_request(string number){
        
         loadingIntro.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded");
        headers.Add("DeveloperToken", RSA_Key);
        headers.Add("GameToken", GameToken);
        string url="https://api.bazibaaz.ir/api/v1/account/otp/game/login";
        WWWForm body = new WWWForm();
        body.AddField("MobileNumber",number);
        var www = new WWW(url,body.data,headers);
        yield return www;
        // Only a reply longer than four characters with no error is parsed; other successful
        // replies leave the UI untouched.
        if(www.text.Length>4 && www.error == null)
        {
            var J = JSON.Parse(www.text);
            if(int.Parse(J["code"])==1)
            {
                Debug.Log("reg Done:"+J["user"]["userId"]);
                PlayerPrefs.SetString("num",number);
                txt_regMessage.text="شماره با موفقیت ثبت شد";
                loading.SetActive(false);
            }
             loadingIntro.SetActive(false);
             loading.SetActive(false);
        }

        // The general failure message is set first and later checks overwrite it: an error
        // containing "resolve" gives the no-connection text, and a 400 with a JSON body whose code
        // is -1 gives the invalid-number text.
        if(www.error!=null)
        {
             loadingIntro.SetActive(false);
            Debug.Log(www.error.ToString());
            txt_regMessage.text="اتصال ناموفق بود";
            loading.SetActive(false);
            if(www.error.ToString().Contains("resolve"))
            {
                txt_regMessage.text="عدم اتصال به اینترنت";
            }
            if(www.error.ToString().Contains("400")&&www.text.Length>4)
            {
                var J = JSON.Parse(www.text);
                Debug.Log(J["message"].ToString()+"_"+J["code"].ToString());
                if(int.Parse(J["code"])==-1)
                {txt_regMessage.text="شماره موبایل صحیح را وارد کنید";}
            }
        
        }
   }
    /// <summary>
    /// Registers the stored number with the account endpoint. Codes 1 and 2 both count as success
    /// and store the user id, invitation code and number.
    /// </summary>
    public IEnumerator register_only(string number){
        
         loadingIntro.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded");
        headers.Add("DeveloperToken", RSA_Key);
        headers.Add("GameToken", GameToken);
        string url="https://api.bazibaaz.ir/api/account/registeruser";
        WWWForm body = new WWWForm();
        body.AddField("MobileNumber",number);
        var www = new WWW(url,body.data,headers);
        yield return www;
        if(www.text.Length>4 && www.error == null)
        {
            var J = JSON.Parse(www.text);
            if(int.Parse(J["code"])==1||int.Parse(J["code"])==2)
            {
                Debug.Log("reg Done:"+J["user"]["userId"]);
                PlayerPrefs.SetString("user",J["user"]["userId"]);
                PlayerPrefs.SetString("invitation",J["user"]["userInvitationCode"]);
                PlayerPrefs.SetString("num",number);
                txt_regMessage.text="شماره با موفقیت ثبت شد";
                loading.SetActive(false);

                // With showLeaderBoard true, a successful submit goes on to get_leaderboard.
                StartCoroutine(submit_Score(true));
            }
             loadingIntro.SetActive(false);
        }

        if(www.error!=null)
        {
             loadingIntro.SetActive(false);
            Debug.Log(www.error.ToString());
            txt_regMessage.text="اتصال ناموفق بود";
            loading.SetActive(false);
            if(www.error.ToString().Contains("resolve"))
            {
                txt_regMessage.text="عدم اتصال به اینترنت";
            }
            if(www.error.ToString().Contains("400")&&www.text.Length>4)
            {
                var J = JSON.Parse(www.text);
                Debug.Log(J["message"].ToString()+"_"+J["code"].ToString());
                if(int.Parse(J["code"])==-1)
                {txt_regMessage.text="شماره موبایل صحیح را وارد کنید";}
            }
        
        }
   }

    #endregion

    #region  RaygaSMS

     /// <summary>
     /// The code-sending service replies with a plain number, not JSON; a value of 2000 or more
     /// counts as sent and stores the number under "num".
     /// </summary>
     public IEnumerator register_request_rayganSMS(string number){
        
         loadingIntro.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        string url="https://raygansms.com/AutoSendCode.ashx";
        WWWForm body = new WWWForm();
        body.AddField("UserName",raygan_username);
        body.AddField("Password",raygan_pass);
        body.AddField("Mobile",number);
        body.AddField("Footer","ثبت نام در بازی گرادینو رایگان است");
        var www = new WWW(url,body.data);
        yield return www;

         if(www.text.Length>2 && www.error == null)
        {
             
         if(int.Parse(www.text)>=2000)
         {
          PlayerPrefs.SetString("num",number);
          txt_regMessage.text="کد ارسال شد";
          loading.SetActive(false);
         }
         loadingIntro.SetActive(false);
        }
        int sendResult;
        // TryParse handles replies that the length check above skips. For example, the reply "8"
        // is too short to pass "> 2", but here it still sets the failure message.
        if(int.TryParse(www.text,out sendResult)&&sendResult==8)
        {
          txt_regMessage.text="اتصال ناموفق بود";
        }

        if(www.error!=null)
        {
             Debug.Log(www.error.ToString());
             loadingIntro.SetActive(false);
            txt_regMessage.text="اتصال ناموفق بود";
            loading.SetActive(false);
            if(www.error.ToString().Contains("resolve"))
            {
                txt_regMessage.text="عدم اتصال به اینترنت";
            }
            if(www.error.ToString().Contains("400")&&www.text.Length>4)
            {
              txt_regMessage.text="شماره موبایل صحیح را وارد کنید";
            }
        
        }
       
   }

    /// <summary>
    /// The service replies with a Boolean. True stores the number and calls checkRegister, which
    /// registers it when no user id is stored yet; false sets the wrong-code message.
    /// </summary>
    public IEnumerator verify_request_rayganSMS(string number,string code){
        
         loadingIntro.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        string url="https://raygansms.com/CheckSendCode.ashx";
        WWWForm body = new WWWForm();
        body.AddField("UserName",raygan_username);
        body.AddField("Password",raygan_pass);
        body.AddField("Mobile",number);
        body.AddField("Code",code);

        var www = new WWW(url,body.data);
        yield return www;

        if(www.text.Length>2 && www.error == null)
        {
         if(Boolean.Parse(www.text))
         {
          PlayerPrefs.SetString("num",number);
          txt_regMessage.text="شماره تایید شد";
          loading.SetActive(false);
          loadingIntro.SetActive(false);
          checkRegister();
         }
         if(!(Boolean.Parse(www.text)))
         {txt_regMessage.text="کد اشتباه است";}

         loadingIntro.SetActive(false);
        }


        if(www.error!=null)
        {
             Debug.Log(www.error.ToString());
            txt_regMessage.text="اتصال ناموفق بود";
            loading.SetActive(false);
             loadingIntro.SetActive(false);
            if(www.error.ToString().Contains("resolve"))
            {
                txt_regMessage.text="عدم اتصال به اینترنت";
            }
        }
   }

#endregion

   /// <summary>
   /// Checks the one-time code. Code 1 stores the returned user id that showLeaderboard requires;
   /// -48 means a wrong code and -26 an unregistered number.
   /// </summary>
   public IEnumerator verify_request(string number,string code){
        
         loadingIntro.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded");
        headers.Add("DeveloperToken", RSA_Key);
        headers.Add("GameToken", GameToken);
        string url="https://api.bazibaaz.ir/api/v1/account/otp/game/verify";
        WWWForm body = new WWWForm();
        body.AddField("MobileNumber",number);
        body.AddField("VerificationCode",code);
        var www = new WWW(url,body.data,headers);
        yield return www;
        if(www.text.Length>4 && www.error == null)
        {
            var J = JSON.Parse(www.text);
            if(int.Parse(J["code"])==1)
            {
                PlayerPrefs.SetString("user",J["user"]["userId"]);
                PlayerPrefs.SetString("num",number);
                txt_regMessage.text="شماره تایید شد";
                loading.SetActive(false);
                loadingIntro.SetActive(false);
            }

            if(int.Parse(J["code"])==-48)
            {
                Debug.Log("error code:"+J["code"]);
                txt_regMessage.text=" کد اشتباه است";
            }
            if(int.Parse(J["code"])==-26)
            {
                txt_regMessage.text="کاربر ثبت نام نشده است";
            }
             loadingIntro.SetActive(false);
        }

        if(www.error!=null)
        {
            Debug.Log(www.error.ToString());
            txt_regMessage.text="اتصال ناموفق بود";
            loading.SetActive(false);
             loadingIntro.SetActive(false);
            if(www.error.ToString().Contains("resolve"))
            {
                txt_regMessage.text="عدم اتصال به اینترنت";
            }
        }
   }
   /// <summary>
   /// Posts myScore for currentLeaderId under the stored user id after a half-second wait; on code
   /// 1 it starts get_leaderboard when showLeaderBoard is true.
   /// </summary>
   IEnumerator submit_Score(bool showLeaderBoard){
        yield return new WaitForSeconds(0.5f);
        var headers = new Dictionary<string, string>();
        
        headers.Add("Content-Type", "application/x-www-form-urlencoded");
        headers.Add("DeveloperToken", RSA_Key);
        headers.Add("GameToken", GameToken);
        string url="https://lb.bazibaaz.ir/api/leaderboard/v1/game/score/submit";
        
        var form = new WWWForm();
        form.AddField("UserId",PlayerPrefs.GetString("user"));
        form.AddField("LeaderboardId",currentLeaderId);
        form.AddField("Score",myScore.ToString());

        var www = new WWW(url,form.data,headers);
         
        yield return www;
        if(www.text.Length>4 && www.error == null)
        {
            var J = JSON.Parse(www.text);
            if(int.Parse(J["code"])==1)
            {
                Debug.Log("submit Done:"+J["message"].ToString());
               txt_regMessage.text="امتیاز با موفقیت ثبت شد";
                if(showLeaderBoard){StartCoroutine(get_leaderboard());}
            }
            loading.SetActive(false);
        }

        if(www.error!=null)
        {
            Debug.Log(www.error.ToString());
            txt_regMessage.text="اتصال ناموفق بود";
            loading.SetActive(false);
            if(www.error.ToString().Contains("resolve"))
            {
                txt_regMessage.text="عدم اتصال به اینترنت";
            }
            // A 500 error replaces the general message; a 400 with code -1 can still overwrite it
            // afterwards.
            if(www.error.ToString().Contains("500"))
            {
                txt_regMessage.text="سرور پاسخگو نمی باشد";
            }
            if(www.error.ToString().Contains("400")&&www.text.Length>4)
            {
                var J = JSON.Parse(www.text);
                Debug.Log(J["message"].ToString()+"_"+J["code"].ToString());
                if(int.Parse(J["code"])==-1)
                {txt_regMessage.text="شماره موبایل صحیح را وارد کنید";}
            }
        }
    }
    #region LeaderBoard

    /// <summary>
    /// Indices other than 1 to 3 only change leaderboardIndex and neither switch the board nor
    /// refresh it.
    /// </summary>
    public void changeLeaderboard(int index)
    {
        leaderboardIndex=index;
        if(index==1)
        {
           currentLeaderId=leaderBoardID; 
           showLeaderboard();
        }
         else if(index==2)
         {
            currentLeaderId=leaderBoardID2;
            showLeaderboard();
         }
         else  if(index==3)
         {
            currentLeaderId=leaderBoardID3;
            showLeaderboard();
         }
    }
    public void showLeaderboard()
    {
        if(PlayerPrefs.HasKey("user"))
        {
            if(leaderboardIndex==1)
            {
                // Scores are stored as floats and go through ToString before int.Parse, so whole
                // values are expected: 120f becomes "120" and then 120.
                myScore=int.Parse(PlayerPrefs.GetFloat("GenScore").ToString());
                txt_title.text="برترین ها ( چهار گزینه ای ) ";
            }
            if(leaderboardIndex==2)
            {
                myScore=int.Parse(PlayerPrefs.GetFloat("Highscore").ToString());
                txt_title.text="برترین ها (مسابقه تصویری )";
            }
            if(leaderboardIndex==3)
            {
                myScore=int.Parse(PlayerPrefs.GetFloat("Highscoretf").ToString());
                txt_title.text="برترین ها (مسابقه صحیح یا غلط )";
            }
          tryAgain.SetActive(false);
          // The board is fetched only after a successful submit, so a failed submit leaves the
          // displayed board as it was.
          StartCoroutine(submit_Score(true));
          loading.SetActive(true);
          txt_regMessage.text=string.Empty;
        }else{
            checkRegister();
        }
         
    }

    /// <summary>
    /// Fetches the top scores for currentLeaderId and the player's own rank and score, then
    /// refreshes leaderInfo.
    /// </summary>
    IEnumerator get_leaderboard()
    {
        yield return new WaitForSeconds(0.1f);
        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded");
        headers.Add("DeveloperToken", RSA_Key);
        headers.Add("GameToken", GameToken);
        string url="https://lb.bazibaaz.ir/api/leaderboard/v1/game/score/get/top";
        var form = new WWWForm();
        form.AddField("UserId",PlayerPrefs.GetString("user"));
        form.AddField("LeaderboardId",currentLeaderId);
        form.AddField("Count",leaderCount);
        var www = new WWW(url,form.data,headers);
        yield return www;
        if(www.text.Length>4 && www.error == null)
        {
            var reply = www.text;
            reply.Replace("null",string.Empty);
            var J = JSON.Parse(reply);
            if(int.Parse(J["code"])==1)
            {
                Debug.Log("getBoard Done:"+J["message"].ToString());
                var scoreCount = J["data"]["scores"].Count;
                leaderInfo.Clear();
                iconLoaded=0;
                for(int i = 0 ; i<scoreCount; i++)
                {
                     var slot = new leaderSlotsClass();
                     slot.index=i;
                     slot.userid=J["data"]["scores"][i]["userName"];
                     slot.score=J["data"]["scores"][i]["score"];
                     slot.gamerTag=J["data"]["scores"][i]["gamerTag"];
                     slot.profileURL=J["data"]["scores"][i]["profileImage"];
                     // A row is kept only with a userName, a score and a profile URL longer than
                     // four characters. slot.index keeps the server position, so a dropped row
                     // does not shift ranks: if the row at index 1 is dropped, the row at index 2
                     // still shows rank 3.
                     if(slot.userid!=null&&slot.score!=null&&slot.profileURL!=null&&slot.profileURL.Length>4)
                     {leaderInfo.Add(slot);}
                }
                // The player's rank sits two levels deep under myPlace, and the score sits
                // directly under it.
                txt_MyRank.text=J["data"]["myPlace"]["rank"]["rank"];
                txt_MyScore.text=J["data"]["myPlace"]["score"];

                // The static texts refresh only when at least one row passed the filter.
                if(leaderInfo.Count>0)
                {
                    txt_regMessage.text="جدول بهترین ها بروز رسانی شد.";
                    showStaticBoard();
                }
            }
            loading.SetActive(false);
        }

        if(www.error!=null)
        {
            Debug.Log(www.error.ToString());
            txt_regMessage.text="اتصال ناموفق بود";
            loading.SetActive(false);
            if(www.error.ToString().Contains("resolve"))
            {
                txt_regMessage.text="عدم اتصال به اینترنت";
            }
            if(www.error.ToString().Contains("400")&&www.text.Length>4)
            {
                var J = JSON.Parse(www.text);
                Debug.Log(J["message"].ToString()+"_"+J["code"].ToString());
                if(int.Parse(J["code"])==-1)
                {txt_regMessage.text="شماره مبایل صحیح را وارد کنید";}
            }
            loading.SetActive(false);
        }

    }

    /// <summary>
    /// Writes at most nine entries in list order, so txt_topPlayers and txt_topPlayersScore need at
    /// least as many elements as entries written.
    /// </summary>
    public void showStaticBoard()
    {
        int i=0;
        foreach(leaderSlotsClass info in leaderInfo)
        {
            if(i>=9){break;}
            txt_topPlayersScore[i].text=info.score.ToString();
            txt_topPlayers[i].text=info.userid.ToString();
            i++;      
        }
    }

    public void createBoard()
    {
        txt_regMessage.text=string.Empty;
        leaderBoardWindow.SetActive(true);

        loading.SetActive(false);
        txt_regMessage.text=string.Empty;
        int slotCount = leaderInfo.Count;
        // Content height is 25 plus 100 per row; for example, 7 rows give 725.
        scroll_content.sizeDelta = new Vector2(scroll_content.sizeDelta.x,25+(slotCount*100));

        // Old rows are destroyed before the rebuild; the null check skips rows that were already
        // destroyed.
        foreach(GameObject oldSlot in leaderboardSlotList)
        { if(oldSlot)Destroy(oldSlot); }leaderboardSlotList=new List<GameObject>();
        int row=0;

        foreach( leaderSlotsClass leaderClass in leaderInfo)
        {
            
            GameObject slot = Instantiate(leaderboardSlot,scroll_content.transform.position,Quaternion.identity);
                slot.SetActive(true);
                slot.transform.SetParent(scroll_content.transform);
                slot.transform.localScale=new Vector2(1,1);
                // Row r sits at y = -50 - 100r, so the third row (r = 2) is at -250.
                slot.GetComponent<RectTransform>().anchoredPosition=new Vector2(0,-50-(row*100));
                // Relies on the prefab's child order: the first three Texts are score, name and
                // rank, and the second Image holds the avatar.
                Text[] texts = slot.GetComponentsInChildren<Text>();
                texts[0].text=leaderClass.score;
                texts[1].text=leaderClass.userid;
                texts[2].text=(leaderClass.index+1).ToString();
                Image[] images = slot.GetComponentsInChildren<Image>();
                images[1].sprite=leaderClass.icon;
                
                row++;
            leaderboardSlotList.Add(slot);
        }

    }

    /// <summary>
    /// Staggers downloads by 0.2 s per slot, so slot 5 waits 1 s. An icon is set only for a texture
    /// wider than 2 pixels, but every attempt is counted, failed or not.
    /// </summary>
    IEnumerator loadIcons(int slotIndex)
    {

			yield return new WaitForSeconds(slotIndex*0.2f);
            WWW www = new WWW(leaderInfo[slotIndex].profileURL);
            yield return www;
            if(www.texture!=null && www.error == null&&www.texture.width>2)
             {
                leaderInfo[slotIndex].icon = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
             }
        iconLoaded++;
        // The board is built exactly once, when the count reaches the number of rows.
        if(iconLoaded==leaderInfo.Count){createBoard();}
    }

    #endregion

    /// <summary>
    /// One leaderboard row; the score stays the string the server sent, and icon is filled by
    /// loadIcons.
    /// </summary>
    private class leaderSlotsClass
    {
        public int index;
        public string userid;
        public string score;
        public string gamerTag;
        public string profileURL;
        public Sprite icon;
    }

}
