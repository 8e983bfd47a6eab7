/*
 * Window navigation driven by signals: WindowsController hands out open signals, and firing one
 * resolves the window from the container, pushes it on a stack and opens it, passing the parameter
 * for Window<TParam>. The OnBack signal, which the constructor subscribes to, pops the top window
 * and closes it. Windows only override Open and Close, and Window<TParam> stores its parameter
 * before Open runs.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Signals;
using Acme.Gui.Windows;
using UnityEngine;
using Zenject;

namespace Acme.Gui.Signals
{
    /// <summary>Opens its window with the fired parameter.</summary>
    public class OpenSignal<TWindow, TParam> : Signal<TParam, OpenSignal<TWindow, TParam>> { }

    public class OpenSignal<TWindow> : Signal<OpenSignal<TWindow>> { }

    /// <summary>Closes the top window.</summary>
    public class OnBack : Signal<OnBack> { }
}

namespace Acme.Gui.Interfaces
{
    public interface IPanel
    {
        string Uid { get; }
        void Attach(Transform parent);
        void Detach();
        void Listen();
        void Unlisten();
    }
}

namespace Acme.Gui.Windows
{
    public abstract class Window
    {
        public virtual void Open() { }
        public virtual void Close() { }
    }

    /// <summary>A window that holds what it was opened with.</summary>
    public abstract class Window<TParam> : Window
    {
        public TParam Param { get; private set; }

        /// <summary>
        /// Param is set before Open runs so an override of Open can read it, and it keeps the last
        /// value after Close.
        /// </summary>
        public void Open(TParam param)
        {
            Param = param;
            Open();
        }
    }
}

namespace Acme.Gui.Controllers
{
    /// <summary>Keeps the open windows: an open signal puts its window on top, OnBack closes the top one.</summary>
    public class WindowsController
    {
        private readonly DiContainer _container;
        private readonly Stack<Window> _open = new Stack<Window>();

        public WindowsController(DiContainer container, OnBack onBack)
        {
            _container = container;
            onBack.Listen(Back);
        }

        public Window Top => _open.Count > 0 ? _open.Peek() : null;

        /// <summary>
        /// Each call makes a new signal with its own listener, so two calls give two signals that
        /// open the same window independently.
        /// </summary>
        public OpenSignal<TWindow, TParam> Window<TWindow, TParam>() where TWindow : Window<TParam>
        {
            var signal = new OpenSignal<TWindow, TParam>();
            signal.Listen(param => Show<TWindow>(window => window.Open(param)));
            return signal;
        }

        public OpenSignal<TWindow> Window<TWindow>() where TWindow : Window
        {
            var signal = new OpenSignal<TWindow>();
            signal.Listen(() => Show<TWindow>(window => window.Open()));
            return signal;
        }

        /// <summary>
        /// The window is pushed before open runs, so Top already returns it inside its Open. The
        /// container decides the instance: a window bound as a single is the same object each time,
        /// so opening it twice puts it on the stack twice and takes two OnBack fires to remove.
        /// </summary>
        private void Show<TWindow>(Action<TWindow> open) where TWindow : Window
        {
            var window = _container.Resolve<TWindow>();
            Debug.Log("[Windows] open " + typeof(TWindow).Name);
            _open.Push(window);
            open(window);
        }

        private void Back()
        {
            // OnBack with no open window does nothing.
            if (_open.Count == 0) return;
            var window = _open.Pop();
            Debug.Log("[Windows] close " + window.GetType().Name);
            window.Close();
        }
    }
}
