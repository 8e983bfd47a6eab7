/*
 * Shows a locked container and opens it in one of two ways. Attach takes the current container
 * from the shared manager, and Listen later reads its name and icon, so Attach must come first.
 * The video button fires a statistic and shows an ad, whose result goes to OnOpen. The lockpick
 * button asks TryRemoveItems to check for one Lockpick and reaches OnOpen only through
 * OnOpenForAxe. OnOpen breaks the container, closes this panel and opens the backpack on the
 * open-container panel.
 */
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using DropContainers;
using DropContainers.Models;
using ItemsPurchase;
using ItemsPurchase.Signals;
using Survival.Signals;
using Survival.Views.UIPanels;
using Things.Models;
using UnityEngine;
using DefaultNamespace;
using Advertising.Enums;
using Statistics.Signals;
using Zenject;

namespace Survival.Windows.Panels
{
    /// <summary>
    /// Panel for locked boxes, opened either by watching a video or by spending one Lockpick.
    /// </summary>
    public class DropContainerManagerClosed : IBackpack, IPanel
    {
        public class Transitions
        {
            public readonly OnBack Back;
            /// <summary>
            /// Opens a BackpackManager window with a string argument; OnOpen passes
            /// "DropContainer", the Uid of the open-container panel.
            /// </summary>
            public readonly OpenSignal<BackpackManager, string> Backpack;

            public Transitions(WindowsController windows, OnBack onBack)
            {
                Back = onBack;
                Backpack = windows.Window<BackpackManager, string>();
            }
        }

        private readonly UIDropContainerClosedPanel _view;
        private readonly DropContainers.DropContainerManager _containerManager;
        private readonly LocalizationManager _localization;
        private readonly StatisticsInc _statisticsInc;
        private readonly Transitions _transitions;
        private readonly AdvertiseShow _advertise;
        private readonly TryRemoveItems _tryRemoveItems;
        private readonly RemoveItem _removeItem;
        private readonly Items _items;
        /// <summary>
        /// Set on every Attach from the manager's Current, so both open paths act on the container
        /// that was current when the panel was attached.
        /// </summary>
        private Container _current;
        private bool _isEnoughToBreak;
        private bool _isAdvEnable;

        public DropContainerManagerClosed(
            UIDropContainerClosedPanel view,
            DropContainers.DropContainerManager containerManager,
            LocalizationManager localization,
            StatisticsInc statisticsInc,
            Transitions transitions,
            AdvertiseShow advertise,
            TryRemoveItems tryRemoveItems,
            RemoveItem removeItem,
            Items items
        )
        {
            _view = view;
            _containerManager = containerManager;
            _localization = localization;
            _statisticsInc = statisticsInc;
            _transitions = transitions;
            _advertise = advertise;
            _tryRemoveItems = tryRemoveItems;
            _removeItem = removeItem;
            _items = items;
        }

        public string Uid
        {
            get { return "DropContainerClosed"; }
        }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
            _current = _containerManager.Current;
            _isEnoughToBreak = true;
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            // The key is built from the container's name, for example a Name of "Crate" looks up
            // "Enemy.Crate".
            var name = _localization.Get("Enemy." + _current.Name);
            _view.Listen(name, Other.UISupport.UISupport.GetSprite(_current.Icon),OnBreakVideo, OnBreakAxe);
        }

        public void Unlisten()
        {
            _view.Unlisten();
        }

        private void OnBreakVideo()
        {
            // The statistic is counted when the video is requested, so a skipped or failed video
            // is still counted as a break.
            _statisticsInc.Fire("player.break." + _current.Uid);
            _advertise.ShowVideo("crack", OnOpen);
        }

        private void OnBreakAxe()
        {
            // Only one ingredient is checked, one Lockpick; if the check passes it calls OnEnough,
            // and only then does anything open.
            _tryRemoveItems.Fire(
                new ItemsPurchaseManager.IngredientData
                {
                    Ingredients = new[]
                    {
                        new Ingredient
                        {
                            // Must match the count removed in OnOpenForAxe, or the check and the
                            // removal would disagree.
                            Amount = 1,
                            Item = _items.Get("Lockpick"),
                            Thing = new ThingType("Lockpick")
                        }
                    },
                    Placement = "buy.axe.hack",
                    OnEnough = OnOpenForAxe
                });
        }

        /// <summary>
        /// Runs only once TryRemoveItems confirms a Lockpick is present, and then removes exactly
        /// one.
        /// </summary>
        private void OnOpenForAxe()
        {
            _removeItem.Fire("Lockpick",1);
            // The lockpick path reuses the video completion path with a forced Success result.
            OnOpen(Advertising.Enums.Result.Success);
        }

        private void OnOpen(Advertising.Enums.Result advertiseResult)
        {
            // A skipped or failed video leaves the box locked and the panel open.
            if (advertiseResult != Advertising.Enums.Result.Success) return;

            // Break must come before the backpack opens, because that panel reads the container
            // type to decide its buttons.
            _containerManager.Break(_current);
            // Back closes this panel before the backpack opens, and the backpack panel then reads
            // the same manager's Current, which Break has just changed.
            _transitions.Back.Fire();
            _transitions.Backpack.Fire("DropContainer");
        }
    }
}
