/*
 * A singleton MonoBehaviour that receives notification clicks through its upper-case methods and
 * forwards them to optional callbacks.
 */
using System;
using UnityEngine;

namespace Push.Local
{
    public class LocalPushListener : MonoBehaviour
    {
        private static LocalPushListener _instanceSdk;
        public Action<int> OnLocalPushClicked;
        public Action<string> OnFirebasePushClicked;

        /// <summary>
        /// The first instance keeps the fixed name "PushListener", is hidden in the hierarchy and
        /// survives scene loads. Any later instance destroys its own GameObject.
        /// </summary>
        public void Awake()
        {
            if (_instanceSdk == null)
            {
                _instanceSdk = this;
                gameObject.name = "PushListener";
                gameObject.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(gameObject);
            } else {
                Destroy(gameObject);
            }
        }

        // ReSharper disable once IdentifierTypo
        // ReSharper disable once InconsistentNaming
        public void PUSHED_LOCAL(string pushId)
        {
            // int.Parse throws on a non-numeric id string, so the callback would not run.
            var id = int.Parse(pushId);
            Debug.Log("[DTS] Info: onPushLocalRecieve: Notification with id [" + id + "]");
            if (OnLocalPushClicked != null)
            {
                OnLocalPushClicked(id);
            }
        }

        // ReSharper disable once IdentifierTypo
        // ReSharper disable once InconsistentNaming
        public void PUSHED_FIREBASE(string extra)
        {
            Debug.Log("[DTS] Info: onPushFirebaseRecieve: Notification with extra [" + extra + "]");
            if (OnFirebasePushClicked != null)
            {
                OnFirebasePushClicked(extra);
            }
        }
    }
}
