/*
 * Schedules notifications whose title is the app's product name and whose text is a localized
 * "LocalPush" entry keyed by a random index below PushCount. Some entry points schedule only while
 * the current hour lies inside the Settings window.
 */
using System;
using Acme.Localization.Controllers;
using UnityEngine;
using Random = System.Random;

namespace Push.Local
{
    public class LocalPushManager
    {
        private readonly LocalPushController _controller;
        private readonly LocalizationManager _localizationManager;
        private readonly Settings _settings;
        
        public LocalPushManager(Settings settings, LocalPushController controller, LocalizationManager localizationManager)
        {
            _controller = controller;
            _localizationManager = localizationManager;
            _settings = settings;
        }
        
        public void CreatePushByIndex(int id, int pushIndex, long delay)
        {
            // Cancelling the id first makes re-scheduling replace any pending push with that id.
            _controller.CancelPush(id);
            _controller.SendPush(id, 
                                Application.productName, 
                                _localizationManager.Get("LocalPush",
                                    pushIndex.ToString()),
                                    delay);
        }

        public void CreateRandomPush(int id, long delay)
        {
            Random random = new Random();
            // Random.Next(PushCount) yields 0 through PushCount − 1, or 0 when PushCount is 0.
            var pushIndex = random.Next(_settings.PushCount);
            CreatePushByIndex(id, pushIndex, delay);
        }
        
        /// <summary>
        /// Schedules only when the current hour is inside the window, with the product name and the
        /// drawn index's text.
        /// </summary>
        public void CreateRandomPushInHour(int id, int hour)
        {
            if(CheckPrimeTimeInHour())
            {
                Random random = new Random();
                var pushIndex = random.Next(_settings.PushCount);
            
                // Unlike CreatePushByIndex, this does not cancel an existing push with the same id
                // first.
                _controller.SendPushInHour(id,
                    Application.productName,
                    _localizationManager.Get("LocalPush", pushIndex.ToString()),
                    hour);
            }
        }

        /// <summary>
        /// Uses the fixed id 500 and an 86400-second delay. Because CreatePushByIndex cancels id
        /// 500 first, repeated calls leave a single pending push.
        /// </summary>
        public void SendPushOnceDay()
        {
            if (!CheckPrimeTimeInHour())
                return;
            Random random = new Random();
            var pushIndex = random.Next(_settings.PushCount);
            
            Debug.Log("[Raft] create push " + pushIndex);
            CreatePushByIndex(500, pushIndex, 86400);
        }
        
        public void CancelPush(int id)
        {
            _controller.CancelPush(id);
        }

        public void CancelAllPush()
        {
            _controller.CancelAllPush();
        }
        
        private bool CheckPrimeTime(long delay)
        {
            // The delay is added as minutes, and both bounds are inclusive.
            var time = DateTime.Now.AddMinutes(delay);
            
            return time.Hour <= _settings.MaxHour & time.Hour >= _settings.MinHour;
        }
        
        private bool CheckPrimeTimeInHour()
        {
            // Both bounds are inclusive and the window does not wrap past midnight. For example,
            // with MinHour 10 and MaxHour 21, 21:59 passes and 22:00 fails. If MinHour is greater
            // than MaxHour, no hour passes.
            var time = DateTime.Now.Hour;
            
            return time <= _settings.MaxHour & time >= _settings.MinHour;
        }

        /// <summary>
        /// Serialized in the LocalPushSettings asset and bound by LocalPushSettingsInstaller.
        /// </summary>
        [Serializable]
        public class Settings
        {
            [Header("Прайм-тайм")]
            [SerializeField] public int MaxHour;
            [SerializeField] public int MinHour;
            [Header("Количество случайных пушей")]
            [SerializeField] public int PushCount;
            [Header("Индекс пуша для путешествия на остров")]
            [SerializeField] public int JourneyPushIndex;
        }
    }
}
