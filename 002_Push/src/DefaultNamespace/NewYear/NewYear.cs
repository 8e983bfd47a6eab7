using System;
using System.Collections.Generic;
using Acme.Gui.Windows;
using Things.Models;
using UnityEngine;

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
    public class NewYearItemPurchaseManager : Window<NewYearItemPurchaseManager.Data>
    {
        public class Data
        {
            public bool Android;
            public List<Ingredient> Items;
            public string[] Costs;
            public Action<int> OnButtons;
        }
    }
}
