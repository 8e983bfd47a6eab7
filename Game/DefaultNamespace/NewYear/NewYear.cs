using System;
using System.Collections.Generic;
using Acme.Gui.Signals;
using Acme.Gui.Windows;
using Things.Models;
using UnityEngine;
using Zenject;

namespace DefaultNamespace.NewYear
{
    /// <summary>The New Year item and the packs of it that can be had.</summary>
    public class NewYearSettings : ScriptableObject
    {
        public string UidItem;
        public PurchaseNewYearCurrency[] PurchaseNewYearCurrency;
    }

    [Serializable]
    public class PurchaseNewYearCurrency
    {
        public int AmountItem;
        public int AndroidCost;
    }
}

namespace DefaultNamespace.NewYear.Popup
{
    /// <summary>Offers the packs; the window closes when the player picks one, then the purchase goes on.</summary>
    public class NewYearItemPurchaseManager : Window<NewYearItemPurchaseManager.Data>
    {
        [Inject] private OnBack _back;

        public void OnButtons(int index) { _back.Fire(); Param.OnButtons(index); }

        public class Data
        {
            public bool Android;
            public List<Ingredient> Items;
            public string[] Costs;
            public Action<int> OnButtons;
        }
    }
}
