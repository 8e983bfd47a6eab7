// The Android Java side (stand-in for the device and the SDKs): the Java classes that the game names. They
// answer as the native side does, by a message to a GameObject by name, delivered on the next frame.
// Queries answer false or 0.
using UnityEngine;

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();

        public static void UnitySendMessage(string gameObject, string method, string arg) => Player.SendMessageNextFrame(gameObject, method, arg);
    }

    public class Activity
    {
        public Window getWindow() => new Window();
    }

    public class Window { }
}

namespace obey.quiet
{
    /// <summary>The ad SDK. A rewarded video answers "1", watched, unless a test's own call set it skipped ("0").</summary>
    public static class ShowApi
    {
        private static string _handleName = "AdVedioCallBack";
        private static bool _watched = true;

        /// <summary>For tests only: the next videos are watched (true) or skipped (false).</summary>
        public static void SetWatched(bool watched) => _watched = watched;

        public static void setHandleName(string name) => _handleName = name;
        public static void showBanner(string position) { }
        public static void closeBanner() { }
        public static float getBannerHeight() => 0f;
        public static void showFullAd(string type) { }
        public static void showVideoAd(string type) => com.unity3d.player.UnityPlayer.UnitySendMessage(_handleName, "handleResult", _watched ? "1" : "0");
        public static void showVideoIcon(string imgName, string position, int x, int y, int w, int h, bool animation) { }
        public static void hideVideoIcon() { }
        public static bool checkInVideoIconArea() => false;
        public static bool isVideoReady() => false;
    }

    /// <summary>The pay SDK: every payment answers unpaid unless a test's own call set it paid.</summary>
    public static class PayApi
    {
        private static bool _paid;

        /// <summary>For tests only: the next payments succeed (true) or stay unpaid (false).</summary>
        public static void SetPaid(bool paid) => _paid = paid;

        public static void pay(int payid) => pay(payid, string.Empty);

        public static void pay(int payid, string payStr) =>
            com.unity3d.player.UnityPlayer.UnitySendMessage("PayCallback", "handleResult", _paid ? $"1,{payid},{payStr}" : $"0,{payid},");
    }
}

namespace com.page.biz
{
    public static class GameApi
    {
        public static void removePage() { }
        public static void share() { }
        public static void showToast(string message) { }
        public static void exitGame() { }
    }
}
