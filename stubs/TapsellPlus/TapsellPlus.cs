// Stand-in for the TapsellPlus ad SDK (TapsellPlusSDK): an in-process ad service that answers on a later frame; not the vendor's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapsellPlusSDK
{
    public class TapsellError
    {
        public string message;
        public string zoneId;

        public TapsellError(string zoneId, string message)
        {
            this.zoneId = zoneId;
            this.message = message;
        }
    }

    public static class BannerType
    {
        public const int BANNER_320x50 = 1;
    }

    public static class Gravity
    {
        public const int TOP = 1;
        public const int BOTTOM = 2;
        public const int LEFT = 3;
        public const int RIGHT = 4;
        public const int CENTER = 5;
    }

    public class TapsellNativeBannerAd
    {
        readonly string title;
        readonly string description;
        readonly string callToAction;
        readonly Texture2D landscapeImage;
        readonly Texture2D portraitImage;

        // host side, not the SDK's API: the zone this ad was filled for and how often clicked() was called.
        public readonly string ZoneId;
        public int Clicks;

        internal TapsellNativeBannerAd(string zoneId, bool withLandscapeImage)
        {
            ZoneId = zoneId;
            title = "Ad title";
            description = "Ad description";
            callToAction = "Open";
            landscapeImage = withLandscapeImage ? new Texture2D(640, 360) : null;
            portraitImage = new Texture2D(360, 640);
        }

        public string getTitle() { return title; }
        public string getDescription() { return description; }
        public string getCallToAction() { return callToAction; }
        public Texture2D getLandscapeBannerImage() { return landscapeImage; }
        public Texture2D getPortraitBannerImage() { return portraitImage; }

        public void clicked()
        {
            Clicks++;
            TapsellPlus.Clicks.Add(ZoneId);
        }
    }

    /// <summary>
    /// The ad service. Every answer is queued with EngineHost.Later, so it comes on a later frame, never in the same call.
    /// A rewarded video must be requested (and filled) for a zone before showAd can show it.
    /// </summary>
    public static class TapsellPlus
    {
        // host side, not the SDK's API: when set, the next request or show answers onError with this message (then it clears).
        public static string NextError;
        // host side, not the SDK's API: false makes filled native ads carry no landscape image (only the portrait one).
        public static bool NativeLandscapeImage = true;
        // host side, not the SDK's API: records. Requests: "rewarded:<zone>", "native:<zone>", "banner:<zone>";
        // Shown: zones whose video was shown (opened); Clicks: zones of native ads clicked.
        public static string AppKey;
        public static readonly List<string> Requests = new List<string>();
        public static readonly List<string> Shown = new List<string>();
        public static readonly List<string> Clicks = new List<string>();

        // host side, not the SDK's API: forget everything (tests call it first).
        public static void ResetHost()
        {
            NextError = null;
            NativeLandscapeImage = true;
            AppKey = null;
            Requests.Clear();
            Shown.Clear();
            Clicks.Clear();
            filled.Clear();
        }

        static readonly HashSet<string> filled = new HashSet<string>();

        public static void initialize(string key)
        {
            AppKey = key;
        }

        public static void requestRewardedVideo(string zoneId, Action<string> onAvailable, Action<TapsellError> onError)
        {
            Requests.Add("rewarded:" + zoneId);
            string error = TakeError();
            EngineHost.Later(() =>
            {
                if (error != null) { Answer(() => onError(new TapsellError(zoneId, error))); return; }
                filled.Add(zoneId ?? "");
                Answer(() => onAvailable(zoneId));
            });
        }

        public static void showAd(string zoneId, Action<string> onOpen, Action<string> onClose, Action<string> onReward, Action<TapsellError> onError)
        {
            string error = TakeError();
            if (error == null && !filled.Contains(zoneId ?? ""))
                error = "No ad is ready for zone " + zoneId;
            if (error == null)
                filled.Remove(zoneId ?? "");
            EngineHost.Later(() =>
            {
                if (error != null) { Answer(() => onError(new TapsellError(zoneId, error))); return; }
                Shown.Add(zoneId);
                Answer(() => onOpen(zoneId));
                EngineHost.Later(() =>
                {
                    Answer(() => onReward(zoneId));
                    EngineHost.Later(() => Answer(() => onClose(zoneId)));
                });
            });
        }

        public static void showBannerAd(string zoneId, int bannerType, int horizontalGravity, int verticalGravity, Action<string> onResponse, Action<TapsellError> onError)
        {
            Requests.Add("banner:" + zoneId);
            string error = TakeError();
            EngineHost.Later(() =>
            {
                if (error != null) Answer(() => onError(new TapsellError(zoneId, error)));
                else Answer(() => onResponse(zoneId));
            });
        }

        public static void requestNativeBanner(MonoBehaviour host, string zoneId, Action<TapsellNativeBannerAd> onFilled, Action<TapsellError> onError)
        {
            Requests.Add("native:" + zoneId);
            string error = TakeError();
            bool landscape = NativeLandscapeImage;
            EngineHost.Later(() =>
            {
                if (error != null) Answer(() => onError(new TapsellError(zoneId, error)));
                else Answer(() => onFilled(new TapsellNativeBannerAd(zoneId, landscape)));
            });
        }

        static string TakeError()
        {
            string e = NextError;
            NextError = null;
            return e;
        }

        // A callback that throws is logged, as the engine does for script callbacks; the service goes on.
        static void Answer(Action callback)
        {
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
