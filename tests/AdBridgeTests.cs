/*
 * Tests the ad and payment bridge reached through its static Instance: each test calls it,
 * advances play with Player.Frame or Player.RunFor, and then checks the calls that Calls records
 * under an SDK class name, the IS_ADS_FREE preference and whether the registered callbacks ran.
 * Callback results are asserted only after at least one frame has run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AdBridgeTests : SceneTest
    {
        private static Adunion4Unity Ads => Adunion4Unity.Instance;

        [Fact]
        public void PaidPaymentRunsTheCallbackOnceAndFreesAds()
        {
            // Makes the next payment report success; without it the payment counts as unpaid, as
            // the next test expects.
            obey.quiet.PayApi.SetPaid(true);
            var results = new List<string>();
            Ads.Pay(7, "noads");
            // The callback is set after Pay yet still gets the result on the following frame; the
            // second frame shows it is not delivered twice.
            AdPayCallback.Instance.SetCallback(results.Add);
            Player.Frame();
            Player.Frame();
            Assert.Contains("pay(7, \"noads\")", Calls("obey.quiet.PayApi"));
            Assert.Equal(new[] { "noads" }, results);
            // A paid purchase stores 1 under IS_ADS_FREE, while an unpaid one leaves it reading 0.
            Assert.Equal(1, PlayerPrefs.GetInt("IS_ADS_FREE"));
        }

        [Fact]
        public void UnpaidPaymentRunsNothing()
        {
            var results = new List<string>();
            Ads.Pay(3);
            AdPayCallback.Instance.SetCallback(results.Add);
            Player.Frame();
            Assert.Contains("pay(3)", Calls("obey.quiet.PayApi"));
            Assert.Empty(results);
            Assert.Equal(0, PlayerPrefs.GetInt("IS_ADS_FREE"));
        }

        [Fact]
        public void WatchedVideoRunsTheCallbackOnceAndZeroRunsNothing()
        {
            var rewards = 0;
            AdVedioCallBack.Instance.SetCallback(() => rewards++);
            // A result of "0" sent straight to the callback object's handleResult gives no reward.
            GameObject.Find("AdVedioCallBack").SendMessage("handleResult", "0");
            Assert.Equal(0, rewards);
            Ads.ShowVideoAd("double");
            Player.Frame();
            // This second watched video adds no reward, so the callback runs once in total rather
            // than once per video.
            Ads.ShowVideoAd("double");
            Player.Frame();
            Assert.Equal(new[] { "showVideoAd(\"double\")", "showVideoAd(\"double\")" }, Calls("obey.quiet.ShowApi").FindAll(c => c.StartsWith("showVideoAd")));
            Assert.Equal(1, rewards);
        }

        [Fact]
        public void FullScreenAdShowsAfterTwoSecondsUntilAdsAreFree()
        {
            Ads.ShowFullScreenAd("3");
            // At 1.8 s no full-screen ad has shown and at 2.2 s it has, so the delay lies between
            // the two.
            Player.RunFor(1.8f);
            Assert.DoesNotContain("showFullAd(\"3\")", Calls("obey.quiet.ShowApi"));
            Player.RunFor(0.4f);
            Assert.Contains("showFullAd(\"3\")", Calls("obey.quiet.ShowApi"));

            // After SetAdFree the same request shows nothing, even after three seconds.
            Ads.SetAdFree();
            Ads.ShowFullScreenAd("4");
            Player.RunFor(3f);
            Assert.DoesNotContain("showFullAd(\"4\")", Calls("obey.quiet.ShowApi"));
        }

        [Fact]
        public void PauseAdShowsAfterFiveSecondsAndATouchRestartsTheWait()
        {
            // The pause ad needs five unbroken seconds: stopping after 4 s shows nothing, and once
            // a touch frame restarts the wait, 4 s gives nothing while 5.5 s does.
            AdVedioCallBack.Instance.stratPauseTimer();
            Player.RunFor(4f);
            AdVedioCallBack.Instance.stopPauseTimer();
            Player.RunFor(2f);
            Assert.DoesNotContain("showFullAd(\"11\")", Calls("obey.quiet.ShowApi"));

            AdVedioCallBack.Instance.stratPauseTimer();
            Player.RunFor(4f);
            Input.touchCount = 1;
            Player.Frame();
            Input.touchCount = 0;
            Player.RunFor(4f);
            Assert.DoesNotContain("showFullAd(\"11\")", Calls("obey.quiet.ShowApi"));
            Player.RunFor(1.5f);
            Assert.Contains("showFullAd(\"11\")", Calls("obey.quiet.ShowApi"));
        }

        [Fact]
        public void OtherCallsReachTheirSdkClass()
        {
            Ads.ShowBanner("bottom");
            Ads.CloseBanner();
            Assert.Equal(0f, Ads.GetBannerHeight());
            Ads.FbShare();
            Ads.ShowToast("hi");
            Ads.ShowVideoRewardDlg(5);
            Ads.ExitGame();
            Ads.ShowVideoIcon("icon", "left", 1, 2, 3, 4, true);
            // This frame, while the icon is shown, adds the checkInVideoIconArea call expected
            // between showVideoIcon and hideVideoIcon.
            Player.Frame();
            Ads.HiddenVideoIcon();
            Assert.False(Ads.IsVideoReadyPlay());
            Ads.CloseWindow();
            Player.Frame();

            // setHandleName calls are dropped before comparing, so only the listed calls and their
            // order matter.
            Assert.Equal(new[] { "showBanner(\"bottom\")", "closeBanner()", "getBannerHeight()",
                "showVideoIcon(\"icon\", \"left\", 1, 2, 3, 4, True)", "checkInVideoIconArea()", "hideVideoIcon()", "isVideoReady()" },
                Calls("obey.quiet.ShowApi").FindAll(c => !c.StartsWith("setHandleName")));
            // ShowVideoRewardDlg(5) surfaces as a toast naming the gold amount, and CloseWindow as
            // removePage.
            Assert.Equal(new[] { "share()", "showToast(\"hi\")", "showToast(\"Congratulations! Get a double rewards, Gold: 5\")",
                "exitGame()", "removePage()" }, Calls("com.page.biz.GameApi"));
        }
    }
}
