using System;

using UnityEngine;
using UnityEngine.SceneManagement;




/// <summary>
/// Lazy singleton; the first access to Instance also creates both callback GameObjects, so it must
/// happen on the main thread.
/// </summary>
public class Adunion4Unity
{
    private static Adunion4Unity mInstance;
    private AndroidJavaClass mAndroidAdClass;
    private AndroidJavaClass mAndroidPayClass;
    private AndroidJavaObject mActivity;
    private AndroidJavaObject mWindow;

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
    internal bool isDebug = false;
    internal string debugPayStr = "";
    private bool isShowVideoIcon;

    /// <summary>
    /// In debug mode no Java classes are bound, so Android calls stay inactive and results are
    /// simulated by the callback classes.
    /// </summary>
    void Init()
    {
        if (!isDebug)
        {
            if (mAndroidGameApiClass == null)
                mAndroidGameApiClass = new AndroidJavaClass(AdndroidGameApiPackageName);
            if (mActivity == null)
            {
                // The using block disposes the UnityPlayer class handle; the activity reference
                // obtained from it is kept.
                using (AndroidJavaClass jc = new AndroidJavaClass(UnityPlayerName))
                {
                    mActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
                }
            }
            if (mWindow == null && mActivity != null)
                mWindow = mActivity.Call<AndroidJavaObject>("getWindow");
        }
        // These GameObject names are the targets that native code sends messages to, so they must
        // not be renamed.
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

    }
    public void ShowBanner(string position)
    { }
    public void CloseBanner()
    { }
    public void FbShare()
    { }
    public void SetAdFree()
    {
        Debug.Log("+++ Ads is free now");
        PlayerPrefs.SetInt("IS_ADS_FREE", 1);
    }

    /// <summary>
    /// Returns early when the ad-free flag saved after a purchase is set; otherwise nothing is done
    /// yet.
    /// </summary>
    public void AndroidFullAd(string type)
    {
        if (PlayerPrefs.GetInt("IS_ADS_FREE", 0) == 1)
        {
            Debug.Log("+++ FullAd: " + type + " is Free");
            return;
        }
    }
    public void ShowFullScreenAd(string type)
    {
        AdVedioCallBack.Instance.showDelayFull(type);
    }

    public void ShowVideoAd(string type)
    {
    }


    public void ExitGame()
    { }

    public void Pay(int payid)
    {

    }

    public void Pay(int payid, string payStr)
    { }

    public void ShowToast(string s)
    {
        
    }
    /// <summary>
    /// Seconds since 1970-01-01 by local clock, not UTC, so the value shifts with time zone; e.g.
    /// 10,000,000 ticks is one second.
    /// </summary>
    public long getFakeServerTime()
    {
        System.DateTime dtStart = new System.DateTime(1970, 1, 1);
        long dt = System.DateTime.Now.Ticks - dtStart.Ticks;
        long fakeServerTime = dt / 10000000;
        return fakeServerTime;
    }

    public void Toast(string msg)
    {
    }

    public void ShowVideoRewardDlg(int gold)
    {
        var lcText = string.Format(@"Congratulations! Get a double rewards, Gold: {0}", gold);
        Toast(lcText);
    }
    public void ShowVideoIcon(string imgName, string position, int x, int y, int w, int h, bool animation)
    {
    }

    public void HiddenVideoIcon()
    {
    }
    public bool CheckInVideoIconArea()
    {
        return false;
    }
    AndroidJavaClass mAndroidGameApiClass = null;
    public string curIconName = "";
 

    public bool IsVideoReadyPlay()
    {
        return false;
    }

    /// <summary>
    /// Does nothing when the game API class was not bound, as in debug mode.
    /// </summary>
    public void CloseWindow()
    {
        Debug.Log("+++ CloseWindow");
        if (mAndroidGameApiClass != null)
            mAndroidGameApiClass.CallStatic("removePage");
    }
    public float GetBannerHeight()
    {
        return 0f;
    }
}
