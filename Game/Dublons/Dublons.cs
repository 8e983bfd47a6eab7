/*
 * Coin spending through a signal: firing DublonDelayedSubtract makes the Wallet, subscribed in its
 * constructor, check the saved balance, take the cost and then pass the next action to the
 * caller's onEnough. DublonSignals only groups that signal for injection.
 */
using System;
using Dublons.Signals;
using UnityEngine;
using Zenject;

namespace Dublons.Signals
{
    /// <summary>Takes the cost when the balance covers it, then calls onEnough(next).</summary>
    public class DublonDelayedSubtract : Signal<int, Action<Action>, Action, string, DublonDelayedSubtract> { }

    public class DublonSignals
    {
        public readonly DublonDelayedSubtract DublonDelayedSubtract;

        public DublonSignals(DublonDelayedSubtract dublonDelayedSubtract)
        {
            DublonDelayedSubtract = dublonDelayedSubtract;
        }
    }
}

namespace Dublons
{
    /// <summary>The player's coins, a saved balance.</summary>
    public class Wallet
    {
        private const string Key = "Dublons";

        public Wallet(DublonSignals signals)
        {
            signals.DublonDelayedSubtract.Listen(OnSubtract);
        }

        /// <summary>
        /// Read from PlayerPrefs on each access, so it is 0 until something has been saved under
        /// the key.
        /// </summary>
        public int Balance => PlayerPrefs.GetInt(Key);

        /// <summary>
        /// When the balance falls short, only a line is logged and neither onEnough nor next runs.
        /// With balance 10 and cost 4, the saved balance becomes 6 and onEnough(next) is called
        /// after the save.
        /// </summary>
        private void OnSubtract(int cost, Action<Action> onEnough, Action next, string placement)
        {
            if (Balance < cost)
            {
                Debug.Log($"[Dublons] {placement}: {Balance} do not cover {cost}");
                return;
            }
            PlayerPrefs.SetInt(Key, Balance - cost);
            Debug.Log($"[Dublons] {placement}: -{cost}, balance {Balance}");
            onEnough(next);
        }
    }
}
