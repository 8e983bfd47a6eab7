/*
 * Wraps the native Android ad, payment and game-API classes behind a lazily created singleton. On
 * first access to Instance, Init looks up the Java classes and the current activity and creates
 * the callback objects for videos and payments. Unless isDebug is set, each public method forwards
 * to a static Java method. When a class is missing, the method does nothing, or returns false or
 * 0. Full-screen ads check the IS_ADS_FREE preference, which SetAdFree and a successful payment
 * both set. The video icon state is tracked here so CheckInVideoIconArea can skip the native call
 * while the icon is hidden.
 */
using System;

using UnityEngine;




public class Adunion4Unity
{
    private static Adunion4Unity mInstance;
    private AndroidJavaClass mAndroidAdClass;
    private AndroidJavaClass mAndroidPayClass;
    private AndroidJavaObject mActivity;
    private AndroidJavaObject mWindow;

    /// <summary>
    /// The first read creates the object and runs Init, so both callback game objects exist after
    /// any first use.
    /// </summary>
    public static Adunion4Unity Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new Adunion4Unity();
                mInstance.Init();
            }
            return mInstance;
        }
    }

    readonly string AdndroidAdPackageName = "obey.quiet.ShowApi";
    readonly string AdndroidGameApiPackageName = "com.page.biz.GameApi";

    readonly string UnityPlayerName = "com.unity3d.player.UnityPlayer";
    readonly string AndroidPayClassName = "obey.quiet.PayApi";
    /// <summary>
    /// When true before Init runs, the Java lookups are skipped, so the class fields stay null and
    /// the native calls do nothing.
    /// </summary>
    internal bool isDebug = false;
    internal string debugPayStr = "";
    private bool isShowVideoIcon;

    /// <summary>
    /// Each lookup runs only while its field is null, and the window is fetched only once an
    /// activity was found. The video callback's object name is sent to the ad SDK before the
    /// component is added. AddComponent runs the component's Awake at once, which sets its static
    /// Instance.
    /// </summary>
    void Init()
    {
        if (!isDebug)
        {
            if (mAndroidGameApiClass == null)
                mAndroidGameApiClass = new AndroidJavaClass(AdndroidGameApiPackageName);
            if (mAndroidAdClass == null)
                mAndroidAdClass = new AndroidJavaClass(AdndroidAdPackageName);
            if (mAndroidPayClass == null)
                mAndroidPayClass = new AndroidJavaClass(AndroidPayClassName);
            if (mActivity == null)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass(UnityPlayerName))
                {
                    mActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }
            if (mWindow == null && mActivity != null)
                mWindow = mActivity.Call<AndroidJavaObject>("getWindow");
        }
        GameObject obj = new GameObject();
        obj.name = "AdVedioCallBack";
        SetHandleName(obj.name);
        obj.AddComponent<AdVedioCallBack>();

        GameObject pay = new GameObject();
        pay.name = "PayCallback";
        pay.AddComponent<AdPayCallback>();
    }

    private void SetHandleName(string name)
    {
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("setHandleName", name);
    }
    public void ShowBanner(string position)
    {
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showBanner", position);
    }
    public void CloseBanner()
    {
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("closeBanner");
    }
    public void FbShare()
    {
        if (mAndroidGameApiClass != null)
            mAndroidGameApiClass.CallStatic("share");
    }
    /// <summary>
    /// Writes the same preference that AndroidFullAd checks, so later full ads return early.
    /// </summary>
    public void SetAdFree()
    {
        Debug.Log("+++ Ads is free now");
        PlayerPrefs.SetInt("IS_ADS_FREE", 1);
    }

    /// <summary>
    /// Returns early when the ad-free flag saved after a purchase is set; otherwise the ad SDK shows
    /// the ad.
    /// </summary>
    public void AndroidFullAd(string type)
    {
        if (PlayerPrefs.GetInt("IS_ADS_FREE", 0) == 1)
        {
            Debug.Log("+++ FullAd: " + type + " is Free");
            return;
        }
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showFullAd", type);
    }
    /// <summary>
    /// Goes through the video callback's coroutine, so the ad appears after its 2-second delay and
    /// still passes the ad-free check.
    /// </summary>
    public void ShowFullScreenAd(string type)
    {
        AdVedioCallBack.Instance.showDelayFull(type);
    }

    public void ShowVideoAd(string type)
    {
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showVideoAd", type);
    }


    public void ExitGame()
    {
        if (mAndroidGameApiClass != null)
            mAndroidGameApiClass.CallStatic("exitGame");
    }

    public void Pay(int payid)
    {
        if (mAndroidPayClass != null)
            mAndroidPayClass.CallStatic("pay", payid);
    }

    public void Pay(int payid, string payStr)
    {
        if (mAndroidPayClass != null)
            mAndroidPayClass.CallStatic("pay", payid, payStr);
    }

    public void ShowToast(string s)
    {
        Toast(s);
    }
    /// <summary>
    /// Counts ticks from 1970-01-01 to the local clock and divides by TicksPerSecond (10,000,000),
    /// so 25,000,000 ticks give 2 seconds. The result follows local time, not UTC.
    /// </summary>
    public long getFakeServerTime()
    {
        System.DateTime dtStart = new System.DateTime(1970, 1, 1);
        long dt = System.DateTime.Now.Ticks - dtStart.Ticks;
        return dt / TimeSpan.TicksPerSecond;
    }

    public void Toast(string msg)
    {
        if (mAndroidGameApiClass != null)
            mAndroidGameApiClass.CallStatic("showToast", msg);
    }

    public void ShowVideoRewardDlg(int gold)
    {
        var lcText = string.Format(@"Congratulations! Get a double rewards, Gold: {0}", gold);
        Toast(lcText);
    }
    /// <summary>
    /// The image name and the visible flag are recorded before the native call, so
    /// CheckInVideoIconArea can see them even when no ad class exists.
    /// </summary>
    public void ShowVideoIcon(string imgName, string position, int x, int y, int w, int h, bool animation)
    {
        curIconName = imgName;
        isShowVideoIcon = true;
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("showVideoIcon", imgName, position, x, y, w, h, animation);
    }

    public void HiddenVideoIcon()
    {
        isShowVideoIcon = false;
        if (mAndroidAdClass != null)
            mAndroidAdClass.CallStatic("hideVideoIcon");
    }
    /// <summary>
    /// Returns false without calling Java while the icon is hidden or the ad class is missing.
    /// </summary>
    public bool CheckInVideoIconArea()
    {
        if (!isShowVideoIcon || mAndroidAdClass == null)
            return false;
        return mAndroidAdClass.CallStatic<bool>("checkInVideoIconArea");
    }
    AndroidJavaClass mAndroidGameApiClass = null;
    public string curIconName = "";
 

    public bool IsVideoReadyPlay()
    {
        if (mAndroidAdClass == null)
            return false;
        return mAndroidAdClass.CallStatic<bool>("isVideoReady");
    }

    public void CloseWindow()
    {
        Debug.Log("+++ CloseWindow");
        if (mAndroidGameApiClass != null)
            mAndroidGameApiClass.CallStatic("removePage");
    }
    /// <summary>
    /// Returns 0 when the ad class is missing, for example in debug mode.
    /// </summary>
    public float GetBannerHeight()
    {
        if (mAndroidAdClass == null)
            return 0f;
        return mAndroidAdClass.CallStatic<float>("getBannerHeight");
    }
}
