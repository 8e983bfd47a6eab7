/*
 * Schedules and cancels local pushes by invoking named methods on a bridge. It hands the two click
 * callbacks to a listener component, so clicks reach the caller's onLocal and onFirebase actions.
 */
using System;
using Extentons.Bridge;
using UnityEngine;

namespace Push.Local
{
    public class PushAndroidProvider : IPushProvider
    {
        private readonly LocalPushListener _listener;
        private readonly INativeBridge _bridge;

        /// <summary>
        /// Hosts the listener on a new GameObject so click messages from native code have a target
        /// to reach.
        /// </summary>
        public PushAndroidProvider(Action<int> onLocal, Action<string> onFirebase)
        {
            var listener = new GameObject();
            _listener = listener.AddComponent<LocalPushListener>();
            _listener.OnLocalPushClicked = onLocal;
            _listener.OnFirebasePushClicked = onFirebase;
            _bridge = new EditorBridge();
        }

        public void SendPush(int id, string title, string message, long startDelay, long repeatDelay, int repeatCount)
        {
            // The bridge gets the arguments in a different order than this method takes them, with
            // the timing values before title and message.
            _bridge.Invoke("StartPush", id, startDelay, repeatDelay, repeatCount, title, message);
        }

        public void CancelPush(int id)
        {
            // Cancels by the same id that SendPush scheduled under.
            _bridge.Invoke("StopPush", id);
        }

        public void CancelAllPush()
        {
            _bridge.Invoke("StopAllPush");
        }
    }
}
