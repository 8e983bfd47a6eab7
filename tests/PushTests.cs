/*
 * Checks the local push layer through what reaches the native bridge, read back from log lines
 * tagged [Bridge]. LocalPushManager picks texts and schedules pushes by id, LocalPushController
 * passes its values on with defaults, and LocalPushAndroidProvider uses its own call names and
 * argument order. Hour-bound sends depend on LocalPushManager.Settings, which SetWindow narrows to
 * a single hour. The last test sends native click messages to the PushListener object and checks
 * the static PushManager callbacks.
 */
using System;
using System.Linq;
using Push.Local;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PushTests : SceneTest
    {
        /// <summary>
        /// Random pushes must use one of these texts; checks split bridge lines on ", ", which
        /// works because no text contains that sequence.
        /// </summary>
        private static readonly string[] Texts =
            { "Your raft misses you! Come back and build.", "New loot is waiting on the shore.", "The island is calling: set sail!" };

        /// <summary>
        /// Keeps bridge calls in order and strips the 9-character "[Bridge] " prefix.
        /// </summary>
        private string[] Bridge() => Log.Where(l => l.StartsWith("[Bridge] ")).Select(l => l.Substring(9)).ToArray();

        private void SetWindow(bool inside)
        {
            var settings = Resolve<LocalPushManager.Settings>();
            // The window becomes one hour: the current one, or twelve hours away, e.g. 14 gives 2,
            // so it cannot include now.
            settings.MinHour = settings.MaxHour = inside ? DateTime.Now.Hour : (DateTime.Now.Hour + 12) % 24;
        }

        [Fact]
        public void PushByIndexCancelsThenSendsTheProductNameAndTheIndexText()
        {
            var manager = Resolve<LocalPushManager>();
            // Each create first stops any push with the same id; index 1 selects the second text,
            // and the title is the product name "Game".
            manager.CreatePushByIndex(101, 1, 600);
            manager.CreateRandomPush(102, 60);
            manager.CancelPush(5);
            manager.CancelAllPush();
            var calls = Bridge();
            Assert.Equal("StopPush(101)", calls[0]);
            Assert.Equal("StartPush(101, 600, 0, 1, \"Game\", \"New loot is waiting on the shore.\")", calls[1]);
            Assert.Equal("StopPush(102)", calls[2]);
            Assert.Contains(calls[3], Texts.Select(t => $"StartPush(102, 60, 0, 1, \"Game\", \"{t}\")"));
            Assert.Equal(new[] { "StopPush(5)", "StopAllPush()" }, calls.Skip(4));
        }

        [Fact]
        public void TimedPushesAreSentOnlyInsideTheHourWindow()
        {
            var manager = Resolve<LocalPushManager>();
            SetWindow(false);
            // Outside the window neither the daily push nor the hour-bound push reaches the
            // bridge.
            manager.SendPushOnceDay();
            manager.CreateRandomPushInHour(103, 9);
            Assert.Empty(Bridge());

            SetWindow(true);
            // Inside it, the daily push uses id 500 with a delay of 86400 seconds, one day, and a
            // random text; the hour push for 103 starts without a preceding stop.
            manager.SendPushOnceDay();
            manager.CreateRandomPushInHour(103, DateTime.Now.Hour);
            var calls = Bridge();
            Assert.Equal("StopPush(500)", calls[0]);
            Assert.Contains(calls[1], Texts.Select(t => $"StartPush(500, 86400, 0, 1, \"Game\", \"{t}\")"));
            Assert.Matches("^StartPush\\(103, \\d+, 0, 1, \"Game\", \"[^\"]+\"\\)$", calls[2]);
            Assert.Contains(calls[2].Split(", ")[5].Trim('"', ')'), Texts);
        }

        [Fact]
        public void ControllerSendsWithItsValuesAndTheDelayToTheNextFullHour()
        {
            var controller = Resolve<LocalPushController>();
            Assert.Same(Resolve<PushManager>().Controller, controller);
            // Plain sends default the repeat to 0 and the count to 1; SendRepeatPush passes both
            // through.
            controller.SendPush(1, "t", "m", 30);
            controller.SendRepeatPush(2, "t", "m", 10, 20, 3);
            var now = DateTime.Now;
            controller.SendPushInHour(3, "t", "m", (now.Hour + 1) % 24);
            var calls = Bridge();
            Assert.Equal("StartPush(1, 30, 0, 1, \"t\", \"m\")", calls[0]);
            Assert.Equal("StartPush(2, 10, 20, 3, \"t\", \"m\")", calls[1]);
            // The delay runs to the next full hour, so at 14:45:10 it is 3600 - 2700 - 10 = 890
            // seconds; the range allows two seconds of drift.
            var delay = int.Parse(calls[2].Split(", ")[1]);
            var expected = 3600 - now.Minute * 60 - now.Second;
            Assert.InRange(delay, expected - 2, expected);
        }

        [Fact]
        public void LocalPushAndroidProviderCallsTheBridgeInItsArgumentOrder()
        {
            // The Android provider writes directly to the bridge with its own call names and
            // argument order, without the manager's stop before each start.
            ILocalPush push = new LocalPushAndroidProvider();
            push.SendPush((LocalPushIDs)101, "t", "m", 5);
            push.SendRepeatPush((LocalPushIDs)102, "t", "m", 5, 6);
            push.SendPushInHour((LocalPushIDs)103, "t", "m", 9);
            push.CancelPush(104);
            push.CancelAllPush();
            var calls = Bridge();
            Assert.Equal(new[] { "StartPush(101, 5, \"t\", \"m\")", "StartRepeatPush(102, 5, 6, \"t\", \"m\")",
                "StartPushInTime(103, 9, \"t\", \"m\")", "StopPush(104)" }, calls.Take(4));
            // CancelAllPush stops each id from 100 to 125 one by one, 26 calls.
            Assert.Equal(Enumerable.Range(100, 26).Select(i => $"StopPush({i})"), calls.Skip(4));
        }

        [Fact]
        public void NativeClicksReachThePushManagerAndASecondListenerDestroysItself()
        {
            int local = 0;
            string firebase = null;
            PushManager.OnLocalOpened = id => local = id;
            PushManager.OnFirebaseOpened = extra => firebase = extra;
            // The local id arrives as a string and is parsed to an int, while the Firebase payload
            // is passed on as is; a frame lets both messages be handled.
            com.unity3d.player.UnityPlayer.UnitySendMessage("PushListener", "PUSHED_LOCAL", "7");
            com.unity3d.player.UnityPlayer.UnitySendMessage("PushListener", "PUSHED_FIREBASE", "x");
            Player.Frame();
            Assert.Equal(7, local);
            Assert.Equal("x", firebase);

            // A second listener destroys its own GameObject, which Unity's null comparison then
            // reports.
            var second = new GameObject().AddComponent<LocalPushListener>();
            Assert.True(second.gameObject == null);
        }
    }
}
