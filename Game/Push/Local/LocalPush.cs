/*
 * Defines a local notification interface and two implementations. The Android provider forwards
 * each call to a native bridge as a method name plus arguments, using an EditorBridge as that
 * bridge. The iOS provider has empty method bodies, so its scheduling and cancelling calls do
 * nothing.
 */
using UnityEngine;

namespace Push.Local
{
    public interface ILocalPush
    {
        void SendPush(LocalPushIDs id, string title, string message, long delay);
        void SendPush(int id, string title, string message, long delay);
        void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay);
        void SendPushInHour(LocalPushIDs id, string title, string message, int hour);
        void CancelPush(LocalPushIDs id);
        void CancelPush(int id);
        void CancelAllPush();
    }

    public class LocalPushAndroidProvider : ILocalPush
    {
        /// <summary>
        /// CancelAllPush stops ids 100 through 100 + ID_COUNT inclusive, which is 26 ids.
        /// </summary>
        private const int ID_COUNT = 25;
        private readonly Extentons.Bridge.INativeBridge _bridge;
        public LocalPushAndroidProvider()
        {
            _bridge = new Extentons.Bridge.EditorBridge();
        }
        
        public void SendPush(LocalPushIDs id, string title, string message, long delay)
        {
            // Enum ids are sent as their int value, so this overload and the int overload reach
            // the same native ids.
            _bridge.Invoke("StartPush", (int)id, delay, title, message);
        }

        public void SendPush(int id, string title, string message, long delay)
        {
            _bridge.Invoke("StartPush", id, delay, title, message);
        }

        public void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay)
        {
            // The start delay is passed before the repeat delay, followed by the texts.
            _bridge.Invoke("StartRepeatPush", (int)id, startDelay, repeatDelay, title, message);
        }

        public void SendPushInHour(LocalPushIDs id, string title, string message, int hour)
        {
            // The clock hour is passed as is, unlike LocalPushController, which turns an hour into
            // a delay.
            _bridge.Invoke("StartPushInTime", (int)id, hour, title, message);
        }

        public void CancelPush(LocalPushIDs id)
        {
            _bridge.Invoke("StopPush", (int)id);
        }
        
        public void CancelPush(int id)
        {
            _bridge.Invoke("StopPush", id);
        }

        public void CancelAllPush()
        {
            // Any id outside 100 to 125 is not cancelled by this loop.
            for (var i = 100; i <= 100 + ID_COUNT; i++)
                _bridge.Invoke("StopPush", i);
        }
    }

    public class LocalPushIOSPovider : ILocalPush
    {
        public LocalPushIOSPovider()
        {
            Initialize();
        }
        
        public void SendPush(LocalPushIDs id, string title, string message, long delay)
        {
        }
        
        public void SendPush(int id, string title, string message, long delay)
        {
            // Casts to the enum and delegates to the empty enum overload.
            SendPush((LocalPushIDs)id, title, message, delay);
        }

        public void SendRepeatPush(LocalPushIDs id, string title, string message, long startDelay, long repeatDelay)
        {
        }

        public void SendPushInHour(LocalPushIDs id, string title, string message, int hour)
        {
           
        }

        public void CancelPush(LocalPushIDs id)
        {
        }
        
        public void CancelPush(int id)
        {
        }

        public void CancelAllPush()
        {
           
        }

        /// <summary>
        /// Called from the constructor.
        /// </summary>
        public void Initialize()
        {
           
        }
    }
}
