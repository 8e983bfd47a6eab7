/*
 * Schedules local notifications through a PushAndroidProvider built with the click callbacks.
 * Single, repeating and clock-hour pushes all reach one provider SendPush call that carries a
 * repeat delay and a repeat count.
 */
using System;

namespace Push.Local
{
    public class LocalPushController: IPushController
    {
        private readonly IPushProvider _provider;
        
        public LocalPushController(Action<int> onLocal, Action<string> onFirebase)
        {
            _provider = new PushAndroidProvider(onLocal, onFirebase);
        }
        
        public void SendPush(int id, string title, string message, long delay)
        {
            // A one-off push is a repeat call with repeatDelay 0 and count 1.
            _provider.SendPush(id, title, message, delay, 0, 1);
        }

        public void SendRepeatPush(int id, string title, string message, long startDelay, long repeatDelay, int repeatCount)
        {
            _provider.SendPush(id, title, message, startDelay, repeatDelay, repeatCount);
        }

        public void SendPushInHour(int id, string title, string message, int hour)
        {
            var now = DateTime.Now;
            // Seconds until the next hour:00:00 local time. For example, at 14:30:00 with hour 9,
            // (9 − 14)·3600 − 1800 = −19800, plus 86400 gives 66600 s, or 18.5 h. Exactly at the
            // target hour the delay is 0, not a day.
            var delay = (hour - now.Hour) * 60 * 60 - now.Minute * 60 - now.Second;
            if (delay < 0)
                delay += 24 * 60 * 60;
            _provider.SendPush(id, title, message, delay, 0, 1);
        }

        public void CancelPush(int id)
        {
            _provider.CancelPush(id);
        }

        public void CancelAllPush()
        {
            _provider.CancelAllPush();
        }
    }
}
