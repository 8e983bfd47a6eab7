/*
 * Holds the base of window views, whose subclasses must release their listeners, and an item slot
 * that shows an item's icon and, on request, its count.
 */
using Other.UISupport;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIView
{
    /// <summary>A window's view.</summary>
    public abstract class SlidingWindowPrefab : MonoBehaviour
    {
        public abstract void Unlisten();
    }

    /// <summary>An item slot: its icon and count.</summary>
    public class UIUpgradableResultSlot : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _count;

        public void Set(Item item, int count, bool showCount)
        {
            UISupport.SetSprite(_icon, item.Icon);
            // When showCount is false, the count text is emptied, so a slot reused for another
            // item keeps no old number.
            _count.text = showCount ? count.ToString() : string.Empty;
        }
    }
}
