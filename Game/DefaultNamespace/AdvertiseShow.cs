using System;
using Advertising.Enums;
using UnityEngine;

namespace Advertising.Enums
{
    public enum Result { Success, Failed }
}

namespace DefaultNamespace
{
    /// <summary>Shows a rewarded video through the ad SDK; the callback gets Success once it was watched.</summary>
    public class AdvertiseShow
    {
        public void ShowVideo(string placement, Action<Result> onComplete)
        {
            Adunion4Unity.Instance.ShowVideoAd(placement);
            AdVedioCallBack.Instance.SetCallback(() => onComplete(Result.Success));
        }
    }
}

namespace Adrvertise
{
    /// <summary>Game analytics; the service's side is a log line.</summary>
    public class AnalyticsRaft
    {
        public enum TypeNewYearPurchases { Video, Small, Big }

        public void OnTutorialEvent(string name) => Debug.Log("[Analytics] tutorial " + name);

        public void NewYearBallsPurchases(TypeNewYearPurchases type) => Debug.Log("[Analytics] newyear_balls " + type);
    }
}
