/*
 * Shows a sliding window that lists items with quantities and localized names, and owns a set of
 * close buttons. Listen attaches one callback to every close button and Unlisten detaches them.
 * SetItems fills the slot views and the name labels, which are kept as parallel arrays.
 */
using System;
using Acme.Localization.Controllers;
using Survival.Widgets.UI.Button;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;
using Survival.Views.UIView;
using Zenject;

namespace DefaultNamespace.InteractionObjects.Windows.WindowNoHaveItem
{
    public class NoHaveItemView : SlidingWindowPrefab
    {
        [Inject] private LocalizationManager _localization;
        [SerializeField] UIUpgradableResultSlot[] _slots;
        [SerializeField] private Text[] _slotForNames;
        [SerializeField] UISimpleButton[] _onCloseButtons;

        
        public void Listen(Action onClose)
        {
            foreach (UISimpleButton button in _onCloseButtons)
            {
                button.Listen(onClose);
            }
        }
        
        /// <summary>
        /// Walks every slot rather than every item. A slot at or past items.Length is hidden along
        /// with its name label, and items past _slots.Length are not shown. For example, with 3
        /// slots and 2 items, slot 2 is hidden. _slotForNames must be at least as long as _slots,
        /// and quantity at least as long as items.
        /// </summary>
        public void SetItems(Item[] items, int[] quantity)
        {
            for (int i = 0; i < _slots.Length; i++)
            {
                if (i >= items.Length)
                {
                    _slots[i].gameObject.SetActive(false);
                    _slotForNames[i].gameObject.SetActive(false);
                    continue;
                }
                _slots[i].gameObject.SetActive(true);
               _slots[i].Set(items[i], quantity[i], true);
                _slotForNames[i].gameObject.SetActive(true);
                // The label text is looked up under the item's uid with the "Name" key.
                _slotForNames[i].text = _localization.Get(items[i].Uid.Uid, "Name");
            }
           
        }
        
        public override void Unlisten()
        {
            foreach (UISimpleButton button in _onCloseButtons)
            {
                button.Unlisten();
            }
        }
    }
}
