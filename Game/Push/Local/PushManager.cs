/*
 * Builds a LocalPushController whose click handlers log and then forward to the static
 * OnLocalOpened and OnFirebaseOpened. Because those delegates are static, subscribers get clicks
 * from any instance, and clicks are dropped while they are null.
 */
using System;
using UnityEngine;

namespace Push.Local
{
    public class PushManager
    {
        public static Action<string> OnFirebaseOpened;
        public static Action<int> OnLocalOpened;
        public readonly IPushController Controller;

        public PushManager()
        {
            Controller = new LocalPushController(OnLocalPushClicked, OnFirebasePushClicked);
        }
        
        public void OnLocalPushClicked(int id)
        {
            Debug.Log("[PushManager]: OnLocalPushClicked = " + id);
            if (OnLocalOpened != null)
                OnLocalOpened(id);
        }
        
        public void OnFirebasePushClicked(string extra)
        {
            Debug.Log("[PushManager]: OnFirebasePushClicked = " + extra);
            if (OnFirebaseOpened != null)
                OnFirebaseOpened(extra);
        }
    }
}
