/*
 * Bridges purchase results back into the game. The Adunion4Unity setup creates the "PayCallback"
 * object, and this component's Awake makes it the shared Instance and keeps it across scene loads.
 * The game registers a one-shot action through SetCallback. handleResult then parses the result
 * string and, on success, passes the purchase text to that action, clears it and saves the ad-free
 * flag.
 */
using System;


using UnityEngine;

public class AdPayCallback : MonoBehaviour
{
    private static AdPayCallback mInstance;
    public static AdPayCallback Instance
    {
        get { return mInstance; }
    }

    void Awake()
    {
        Debug.Log("+++AdPayCallback Awake: ");
        mInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    Action<string> callback = null;

    /// <summary>
    /// Takes a comma-separated result whose first field "1" means success; for "1,5,abc" it logs 5
    /// and passes "abc" to the pending action, and empty text does nothing. Clearing the action
    /// stops a repeated result from firing it twice, and IS_ADS_FREE is saved only when an action
    /// was pending.
    /// </summary>
    public void handleResult(string result)
    {
        Debug.Log("+++AdPayCallback handleResult: " + result);
        if (!string.IsNullOrEmpty(result))
        {
            string[] strs = result.Split(',');
            if (strs[0].Equals("1"))
            {
                Debug.Log("+++AdPayCallback payid : " + strs[1]);
                Debug.Log("+++AdPayCallback payStr : " + strs[2]);
                if (callback != null)
                {
                    callback(strs[2]);
                    callback = null;
                    PlayerPrefs.SetInt("IS_ADS_FREE", 1);
                }
            }
         }
    }

    /// <summary>
    /// With isDebug on, the action runs at once with debugPayStr and stays registered.
    /// </summary>
    public void SetCallback(Action<string> action)
    {
        callback = action;
        if (Adunion4Unity.Instance.isDebug)
            callback(Adunion4Unity.Instance.debugPayStr);
    }
}
