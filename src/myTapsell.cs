/*
 * Wraps the TapsellPlus SDK for rewarded videos, a bottom banner and native banners, and the
 * object survives scene loads. Callers set one of the static isVideo flags, then call ShowVideo
 * with a zone. The request shows a loading overlay, and the fill callback stores the zone and
 * calls Show. The reward callback then grants whatever the set flags ask for and clears them.
 * Native banner results go to mapManager or ghasrManager, depending on which request method was
 * called.
 */
using System;
using UnityEngine;
using TapsellPlusSDK;

public class myTapsell : MonoBehaviour
{
    public static bool available;
    public static bool isVideoForCoin;
    public static bool isVideoUnlockGhar, isVideoUnlockChah;
    public static bool isVideoForSpin;
    public static bool isVideoForUnlockGame;
    public static bool isVideoForDouble;
    /// <summary>
    /// Holds the latest native banner from either request path.
    /// </summary>
    public static TapsellNativeBannerAd nativeAd;
    public static bool tapsellInited = false;

    string ZONE_ID;

    #region delegates
    /// <summary>
    /// Sends the landscape image when it tests true, and the portrait image otherwise.
    /// </summary>
    private static Action<TapsellNativeBannerAd> onNativeRequestFilled = delegate (TapsellNativeBannerAd result) {
        Debug.Log("Action: onNativeRequestFilled");
        nativeAd = result;
        Debug.Log("NativeBanner title: "+nativeAd.getTitle());
        Debug.Log("NativeBanner Description: " + nativeAd.getDescription());
        Debug.Log("NativeBanner CallToAction: " + nativeAd.getCallToAction());
        if (nativeAd.getLandscapeBannerImage())
        {
            FindObjectOfType<mapManager>().ShowNativeAdd(nativeAd.getTitle(), nativeAd.getDescription(), nativeAd.getCallToAction(), nativeAd.getLandscapeBannerImage());
        }
        else
        {
            FindObjectOfType<mapManager>().ShowNativeAdd(nativeAd.getTitle(), nativeAd.getDescription(), nativeAd.getCallToAction(), nativeAd.getPortraitBannerImage());
        }
    };

    private static Action<TapsellError> onNativeRequestError = delegate (TapsellError error) {
        Debug.Log("Error " + error.message);
    };

    /// <summary>
    /// Same as onNativeRequestFilled, but delivers the ad to ghasrManager.
    /// </summary>
    private static Action<TapsellNativeBannerAd> onNativeRequestFilledGhasr = delegate (TapsellNativeBannerAd result) {
        Debug.Log("Action: onNativeRequestFilled");
        nativeAd = result;
        Debug.Log("NativeBanner title: " + nativeAd.getTitle());
        Debug.Log("NativeBanner Description: " + nativeAd.getDescription());
        Debug.Log("NativeBanner CallToAction: " + nativeAd.getCallToAction());
        if (nativeAd.getLandscapeBannerImage())
        {
            FindObjectOfType<ghasrManager>().ShowNativeAdd(nativeAd.getTitle(), nativeAd.getDescription(), nativeAd.getCallToAction(), nativeAd.getLandscapeBannerImage());
        }
        else
        {
            FindObjectOfType<ghasrManager>().ShowNativeAdd(nativeAd.getTitle(), nativeAd.getDescription(), nativeAd.getCallToAction(), nativeAd.getPortraitBannerImage());
        }
    };

    private static Action<TapsellError> onNativeRequestErrorGhasr = delegate (TapsellError error) {
        Debug.Log("Error " + error.message);
    };

    #endregion



    void Start()
    {
        // Kept across scenes, so FindObjectOfType finds this instance from later scenes too.
        DontDestroyOnLoad(transform.gameObject);

        // The flag is static, so the SDK is set up once per run even if this component starts more
        // than once.
        if (tapsellInited == false)
        {
            //initialize tapsell
            TapsellPlus.initialize("YOUR_TAPSELL_APP_KEY");
            tapsellInited = true;
        }
    }

    public void ShowVideo(string zone)
    {
        Debug.Log("myTapsell > PlayAddVideo :"+zone);
        requestAd(zone, false);
        // The overlay is shown after the request is sent, and the fill or error callback hides it.
        FindObjectOfType<loading>().Show();
    }

    void requestAd(string zone, bool cached)
    {
        Debug.Log("myTapsell > requestAd :" + zone);
        TapsellPlus.requestRewardedVideo(zone, zoneId =>
        {
            Debug.Log("myTapsell > requestRewardedVideo :" + zoneId);
            // Show reads ZONE_ID, so it has to be stored before that call.
            ZONE_ID = zoneId;
            Show();

            FindObjectOfType<loading>().Hide();

        }, error =>
        {
            Debug.Log("requestAd Error " + error.message);

            FindObjectOfType<loading>().Hide();
        });
    }

    public void Show()
    {

        TapsellPlus.showAd(ZONE_ID, zoneId =>
        {
            Debug.Log("onOpenAd " + zoneId);
            FindObjectOfType<loading>().Hide();
        }, zoneId =>
        {
            Debug.Log("onCloseAd " + zoneId);
            FindObjectOfType<loading>().Hide();
        }, zoneId =>
        {
            Debug.Log("onReward " + zoneId);

            // Each flag is checked separately, so every set flag pays out; callers clear the
            // others first.
            if (isVideoForCoin)
            {
                isVideoForCoin = false;

                // Adds 500 to the stored coins, refreshes CoinText, plays the score animation and
                // logs the gain to GameAnalytics.
                PlayerPrefs.SetInt("coins", PlayerPrefs.GetInt("coins") + 500);
                GameObject.Find("CoinText").GetComponent<UnityEngine.UI.Text>().text = "" + PlayerPrefs.GetInt("coins");

                GameObject.Find("coins").GetComponent<Spine.Unity.SkeletonGraphic>().enabled = true;
                GameObject.Find("coins").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "score", false);

                GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", 500, "reward", "videoAd");
            }
            if (isVideoUnlockGhar)
            {
                GameObject.Find("manager").SendMessage("UnlockGhar");
                isVideoUnlockGhar = false;

            }
            if (isVideoUnlockChah)
            {
                GameObject.Find("manager").SendMessage("UnlockChah");
                isVideoUnlockChah = false;
            }

            if (isVideoForSpin)
            {
                GameObject.Find("manager").SendMessage("RespinWithVideo");
                isVideoForSpin = false;
            }

            // This reward is granted only in the ghasr scene; in any other scene the flag stays
            // set.
            if (isVideoForUnlockGame && Application.loadedLevelName.Equals("ghasr"))
            {
                isVideoForUnlockGame = false;
                FindObjectOfType<ghasrManager>().UnlockGameWithVideo();
            }

            if (isVideoForDouble)
            {
                FindObjectOfType<popupDouble>().Make2X();
                isVideoForDouble = false;
            }

            // Hides the overlay and clears isL and isR on SidescrollControl2 after every reward.
            FindObjectOfType<loading>().Hide();
            FindObjectOfType<SidescrollControl2>().isL = false;
            FindObjectOfType<SidescrollControl2>().isR = false;
        }, error =>
        {
            Debug.Log("onError " + error.message);

            FindObjectOfType<loading>().Hide();
        });
    }

    public void ShowBanner()
    {
        // Shows a 320x50 banner at the bottom centre; both outcomes are only logged.
        TapsellPlus.showBannerAd("YOUR_TAPSELL_BANNER_ZONE_ID", BannerType.BANNER_320x50, Gravity.BOTTOM, Gravity.CENTER, zoneId => {
            Debug.Log("on response " + zoneId);
        }, error => {
            Debug.Log("Error " + error.message);
        });
    }

    public void RequestNativeBannerAd()
    {
        Debug.Log("RequestNativeBannerAd");
        // Passes this component to the SDK, and the static callbacks hand the result to
        // mapManager.
        TapsellPlus.requestNativeBanner(this,"YOUR_TAPSELL_NATIVE_ZONE_ID", onNativeRequestFilled,onNativeRequestError);
    }

    public void RequestNativeBannerAdGhasr()
    {
        Debug.Log("RequestNativeBannerAd");
        TapsellPlus.requestNativeBanner(this, "YOUR_TAPSELL_NATIVE_ZONE_ID", onNativeRequestFilledGhasr, onNativeRequestErrorGhasr);
    }


}
