/*
 * Receives rewarded-video results and times full-screen ads through Unity coroutines and Update.
 * Adunion4Unity creates this component's object and registers its name with the ad SDK, and Awake
 * sets the shared Instance and keeps the object across scenes. The game registers a one-shot
 * action with SetCallback, and handleResult runs it when a result of 1 arrives. showDelayFull and
 * showDelayOver wait before asking Adunion4Unity for a full ad. A pause timer started by
 * stratPauseTimer shows ad type "11" after five seconds without a touch.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AdVedioCallBack : MonoBehaviour
{
    private static AdVedioCallBack mInstance;
    public static AdVedioCallBack Instance
    {
        get { return mInstance; }
    }

    void Awake()
    {
        Debug.Log("+++AdVedioCallBack Awake: ");
        mInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Wait times in seconds before the delayed ads: 2.0 for showDelayFull and 0.2 for
    /// showDelayOver.
    /// </summary>
    private float normalDelay = 2.0f;
    private float overDelay = 0.2f;

    /// <summary>
    /// The result text must be an integer, and only 1 runs the pending action; the action is then
    /// cleared so it fires once per registration.
    /// </summary>
    public void handleResult(string result)
    {
        Debug.Log("+++AdVedioCallBack handleResult: " + result);
        if (!string.IsNullOrEmpty(result))
        {
            int type = int.Parse(result);

            if (type == 1)
            {
                Debug.Log("+++AdVedioCallBack");
                if (callback != null)
                {
                    callback();
                    callback = null;
                }
            }
        }
    }

    Action callback = null;

    IEnumerator delayNomal(string index)
    {
        Debug.Log("+++ Ready To Show Nomal Delay");
        yield return new WaitForSeconds(normalDelay);
        Adunion4Unity.Instance.AndroidFullAd(index);
    }
    IEnumerator delayOver()
    {
        Debug.Log("+++ Ready To Show Over Delay");
        yield return new WaitForSeconds(overDelay);
        Adunion4Unity.Instance.AndroidFullAd("12");
    }

    /// <summary>
    /// The coroutine is started by name, so the string must match the delayNomal method.
    /// </summary>
    public void showDelayFull(string index)
    {
        StartCoroutine("delayNomal", index);
    }
    public void showDelayOver()
    {
        StartCoroutine("delayOver");
    }
    /// <summary>
    /// With isDebug on, the action runs immediately, as if the video had finished, and stays
    /// registered.
    /// </summary>
    public void SetCallback(Action action)
    {
        callback = action;
        if (Adunion4Unity.Instance.isDebug)
        {
            Debug.Log("+++ [Debug]VideoAd callback");
            callback();
        }
    }

    bool isPause = false;
    float timeAtPauseStart;
    public void stratPauseTimer()
    {
        Debug.Log("+++ PauseAd Timer Started!");
        timeAtPauseStart = Time.realtimeSinceStartup;
        isPause = true;
    }
    public void stopPauseTimer()
    {
        Debug.Log("+++ PauseAd Timer Stoped!");
        isPause = false;
    }
    /// <summary>
    /// Real time keeps counting when Time.timeScale is 0. After more than 5 seconds without a
    /// touch, the timer stops and ad "11" is shown once. Each frame with a touch while the timer
    /// runs resets its start, and the video icon check is made every frame.
    /// </summary>
    void Update()
    {
        if (isPause)
        {
            if (Time.realtimeSinceStartup - timeAtPauseStart > 5.0f)
            {
                isPause = false;
                Adunion4Unity.Instance.AndroidFullAd("11");
            }
        }
        if (isPause && Input.touchCount > 0)
        {
            Debug.Log("+++ PauseAd Timer Restarted!");
            timeAtPauseStart = Time.realtimeSinceStartup;
        }
        Adunion4Unity.Instance.CheckInVideoIconArea();
    }

    public void extraVideoCallback()
    {
    }
}
