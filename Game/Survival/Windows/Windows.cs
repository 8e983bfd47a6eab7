/*
 * These are window classes for the survival screens, built on Window<T>, whose Param the opener
 * supplies. On Open, BackpackManager picks from its injected panels the one whose Uid equals
 * Param, attaches it under its own root object and starts its listeners; Close undoes both steps
 * in reverse. ItemsPurchaseWithVideoManager fires the injected OnBack signal before it runs the
 * callback the player chose from its Data, so it needs injection before either button is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Gui.Windows;
using Things.Models;
using DropContainers.Models;
using UnityEngine;
using Zenject;

namespace Survival.Windows
{
    public interface IBackpack : IPanel { }

    /// <summary>Shows the backpack panel whose Uid it was opened with.</summary>
    public class BackpackManager : Window<string>
    {
        private readonly List<IBackpack> _panels;
        private readonly Transform _root = new GameObject("Backpack").transform;
        private IBackpack _panel;

        public BackpackManager(List<IBackpack> panels)
        {
            _panels = panels;
        }

        public override void Open()
        {
            // First throws InvalidOperationException when no panel has this Uid, so Param must
            // match a registered panel; if two panels share a Uid, the first in list order wins.
            _panel = _panels.First(panel => panel.Uid == Param);
            _panel.Attach(_root);
            _panel.Listen();
        }

        public override void Close()
        {
            // Close needs an earlier Open, because _panel stays null until the first Open.
            _panel.Unlisten();
            _panel.Detach();
        }
    }

    /// <summary>Offers coins or a video; the window closes when the player picks one, then the purchase goes on.</summary>
    public class ItemsPurchaseWithVideoManager : Window<ItemsPurchaseWithVideoManager.Data>
    {
        [Inject] private OnBack _back;

        public void OnCoins() { _back.Fire(); Param.OnCoins(); }
        public void OnVideo() { _back.Fire(); Param.OnVideo(); }

        public class Data
        {
            public int Cost;
            public List<Ingredient> Items;
            public Action OnCoins;
            public Action OnVideo;
        }
    }

    public class AlertPopupManager : Window<string> { }

    public class PurchasePopupManager : Window<PurchasePopupManager.PurchasePopupValue>
    {
        public class PurchasePopupValue { }
    }

    public class ArmyBoxOpenManager : Window { }

    public class MainBoxOpenManager : Window<Container> { }
}
