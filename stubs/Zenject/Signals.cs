// Zenject (replacement, not served): signals with Listen, Unlisten and Fire, in the arities the game's
// signals need, and ModestTree's IsEmpty.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public abstract class SignalBase<TAction> where TAction : Delegate
    {
        private readonly List<TAction> _listeners = new List<TAction>();
        /// <summary>
        /// This stub accepts the same listener twice and then runs it twice per Fire, unlike
        /// Zenject, which asserts against a duplicate.
        /// </summary>
        public void Listen(TAction listener) => _listeners.Add(listener);
        public void Unlisten(TAction listener) => _listeners.Remove(listener);
        protected IEnumerable<TAction> Listeners => _listeners.ToArray();
    }

    public abstract class Signal<TDerived> : SignalBase<Action>
    {
        public void Fire() { foreach (var listener in Listeners) listener(); }
    }

    public abstract class Signal<TParam1, TDerived> : SignalBase<Action<TParam1>>
    {
        public void Fire(TParam1 p1) { foreach (var listener in Listeners) listener(p1); }
    }

    public abstract class Signal<TParam1, TParam2, TDerived> : SignalBase<Action<TParam1, TParam2>>
    {
        public void Fire(TParam1 p1, TParam2 p2) { foreach (var listener in Listeners) listener(p1, p2); }
    }

    public abstract class Signal<TParam1, TParam2, TParam3, TParam4, TDerived> : SignalBase<Action<TParam1, TParam2, TParam3, TParam4>>
    {
        public void Fire(TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4) { foreach (var listener in Listeners) listener(p1, p2, p3, p4); }
    }
}

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static bool IsEmpty<T>(this IEnumerable<T> enumerable) => !enumerable.Any();
    }
}
