/*
 * Handles requests to spend ingredients or hunger and thirst. It works out what the player lacks
 * and calls the caller's OnEnough when nothing is missing. Otherwise it opens a window offering
 * the shortfall for dublons or a rewarded video, then adds the bought items, or raises the stats,
 * before OnEnough runs. Requests arrive on TryRemoveItems and TryRemoveStatus, subscribed in the
 * constructor and dropped on level unload. Both handlers write shared fields (_iData, _deltas,
 * _cost, _placement, _deltaH, _deltaT) that later window callbacks read, so a newer request
 * replaces what an open window will use. A missing New Year item switches to a separate offer
 * window.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Gui.Windows;
using Acme.Localization.Controllers;
using Acme.Market;
using Advertising.Enums;
using Adrvertise;
using Containers.Controllers;
using Containers.Models;
using Dublons;
using Dublons.Signals;
using DefaultNamespace;
using DefaultNamespace.NewYear;
using DefaultNamespace.NewYear.Popup;
using LoadLevelManager.Signals;
using Survival.Models;
using Survival.Scales;
using Survival.Scales.DataBase;
using Survival.Scales.Interfaces;
using Things.Models;
using UnityEngine;

namespace ItemsPurchase
{
    public class ItemsPurchaseManager
    {
        private readonly Signals.TryRemoveItems _tryRemove;
        private readonly Signals.TryRemoveStatus _tryRemoveStatus;
        private readonly UnloadLevel _unloadLevel;
        private readonly AdvertiseShow _advertiseShow;
        private readonly NewYearSettings _newYearSettings;
        private readonly MarketController _marketController;
        private readonly Other.Loading _loading;
        private readonly AnalyticsRaft _analyticsRaft;
        
        private readonly StackContainer _container;
        private readonly DublonSignals _dublonSignals;
        private readonly Transitions _transitions;
        private readonly Survival.Signals.AddItemGroup _addItemGroup;
        private readonly PlayerStatus _playerStatus;
        private readonly Items _itemsDb;
        private readonly ICharacteristicManager _characteristicsManager;
        
        private string _placement;
        
        /// <summary>
        /// Per-ingredient shortfall, parallel to _iData.Ingredients, with 0 where stock covers the
        /// need. For a status request it holds {hunger delta, thirst delta}.
        /// </summary>
        private int[] _deltas;
        private IngredientData _iData;
        /// <summary>
        /// Total dublon price of the current shortfall, shown in the purchase window and charged by
        /// OnBuyForCoins.
        /// </summary>
        private int _cost;
        /// <summary>
        /// Hunger and thirst shortfalls from the last status request, clamped to at least 0. They
        /// are read later when a status purchase completes.
        /// </summary>
        private int _deltaH;
        private int _deltaT;
        /// <summary>
        /// Item amount of the New Year offer picked last, stored by OnNewYearButton for CheckSpace.
        /// </summary>
        private int _amountBalls;

        public ItemsPurchaseManager(Signals.TryRemoveItems tryRemove, Signals.TryRemoveStatus tryRemoveStatus, 
            StackContainer container, DublonSignals dublonSignals, Transitions transitions,
            Survival.Signals.AddItemGroup addItemGroup,PlayerStatus playerStatus, Items itemsDb,
            UnloadLevel unloadLevel, AdvertiseShow advertiseShow, NewYearSettings newYearSettings,
            MarketController marketController, Other.Loading loading, AnalyticsRaft analyticsRaft
            , ICharacteristicManager characteristicsManager)
        {
            _tryRemove = tryRemove;
            _tryRemoveStatus = tryRemoveStatus;
            _unloadLevel = unloadLevel;
            _advertiseShow = advertiseShow;
            _newYearSettings = newYearSettings;
            _marketController = marketController;
            _loading = loading;
            _analyticsRaft = analyticsRaft;
            _container = container;
            _dublonSignals = dublonSignals;
            _transitions = transitions;
            _addItemGroup = addItemGroup;
            _playerStatus = playerStatus;
            _itemsDb = itemsDb;
            _characteristicsManager = characteristicsManager;
            
            // These subscriptions stay active until UnloadLevel fires.
            _tryRemove.Listen(OnTryRemove);
            _tryRemoveStatus.Listen(OnTryRemoveStatus);
            _unloadLevel.Listen(OnUnloadLevel);
        }

        private void OnUnloadLevel()
        {
            _tryRemove.Unlisten(OnTryRemove);
            _tryRemoveStatus.Unlisten(OnTryRemoveStatus);
            _unloadLevel.Unlisten(OnUnloadLevel);
        }

        /// <summary>
        /// For each ingredient, the shortfall is the required amount minus the count in the
        /// container. For example, needing 5 and holding 2 at Cost 10 gives a delta of 3 and adds
        /// 30 to _cost. If a short ingredient has Cost 0, the "NotEnoughProducts" popup opens and
        /// the method returns without calling onEnough, leaving _deltas only partly filled. If
        /// _cost ends at 0, onEnough runs at once.
        /// </summary>
        private void OnTryRemove(IngredientData iData)
        {
            _iData = iData;
            var ingredients = iData.Ingredients;
            var onEnough = iData.OnEnough;
            _placement = iData.Placement;
            _cost = 0;
            // A fresh array per request keeps the deltas aligned with this request's ingredient
            // list.
            _deltas = new int[ingredients.Length];
            
            for (var i = 0; i < ingredients.Length; i++)
            {
                int amountInMainInventory = _container.Count(ingredients[i].Thing.Uid);
                int deltaAmount = ingredients[i].Amount - amountInMainInventory;
                if (deltaAmount > 0)
                {
                    if (ingredients[i].Item.Cost == 0)
                    {
                        _transitions.Popup.Fire("NotEnoughProducts");
                        return;
                    }
                   
                    _cost += deltaAmount * ingredients[i].Item.Cost;
                    _deltas[i] = deltaAmount;
                }
                else
                    _deltas[i] = 0;
            }
            
            
            if (_cost == 0)
                onEnough();
            else
            {
                OpenWindowItemPurchase(false);
            }
        }

        /// <summary>
        /// Collects an Ingredient carrying only the missing amount for each short entry. If any of
        /// them is the New Year item, the New Year window opens instead and the list is discarded.
        /// forStatus is carried through so the chosen payment later takes the stat route or the
        /// item route.
        /// </summary>
        private void OpenWindowItemPurchase(bool forStatus)
        {
            List<Ingredient> items = new List<Ingredient>(); 
            bool isNewYear = false;
            Item newYearItem = null;
            for (var i = 0; i < _iData.Ingredients.Length; i++)
            {
                if (_deltas[i] > 0)
                {
                    Ingredient ingredient = new Ingredient()
                    {
                        Amount = _deltas[i],
                        Item = _iData.Ingredients[i].Item,
                        Thing = _iData.Ingredients[i].Thing
                    };
                    
                    if (_iData.Ingredients[i].Item.Uid.Uid == _newYearSettings.UidItem)
                    {
                        isNewYear = true;
                        newYearItem = _iData.Ingredients[i].Item;
                    }
                    
                    items.Add(ingredient);
                }
            }

            if (isNewYear)
            {
                StartNewYearWindow(newYearItem);
                return;
            }
            StartItemPurchaseWindow(items, forStatus);
        }

        /// <summary>
        /// Builds one offer per entry of PurchaseNewYearCurrency, each giving that entry's
        /// AmountItem of the given item with its AndroidCost as the price text. The pressed offer's
        /// index comes back through OnNewYearButton.
        /// </summary>
        private void StartNewYearWindow(Item item)
        {
             
            NewYearItemPurchaseManager.Data data = new NewYearItemPurchaseManager.Data()
            {
                Android = true
            };
            
            var value = _newYearSettings.PurchaseNewYearCurrency;
            data.Items = new List<Ingredient>();
            data.Costs = new string[value.Length];
            for (var i = 0; i < value.Length; i++)
            {
                data.Items.Add(new Ingredient()
                {
                    Amount = value[i].AmountItem,
                    Item = item
                });
                data.OnButtons = OnNewYearButton;
                data.Costs[i] = value[i].AndroidCost.ToString();
            }
            _transitions.NewYearPurchase.Fire(data);
        }

        /// <summary>
        /// Returns the store price string that MarketController reports for an in-app product uid.
        /// </summary>
        private string GetRealMoneyCost(string iapUid)
        {
            return _marketController.Price(iapUid);
        }

        /// <summary>
        /// The index selects an offer and its amount is remembered in _amountBalls. A cost of 0
        /// means a rewarded video, whose result goes to OnNewYearEnough. Any other cost is charged
        /// in dublons with CheckSpace as the continuation and an empty action as the other
        /// callback.
        /// </summary>
        private void OnNewYearButton(int buttonIndex)
        {
            Debug.Log("click " + buttonIndex);
            
            var value = _newYearSettings.PurchaseNewYearCurrency[buttonIndex];
            int cost = value.AndroidCost;
            _amountBalls = value.AmountItem;
            if (cost == 0)
            {
                _advertiseShow.ShowVideo("newyear_balls", OnNewYearEnough);
            }
            else
            {
                _dublonSignals.DublonDelayedSubtract.Fire(cost, CheckSpace, () => {}, "newyear_balls");
            }
        }

        /// <summary>
        /// Puts _amountBalls of "NewYearBall" into one cell and fires AddItemGroup, with onYes run
        /// when space is confirmed. The analytics event is chosen by matching the amount against
        /// the first three offers, so at least three offers must exist. If two offers share an
        /// amount, both events fire.
        /// </summary>
        private void CheckSpace(Action onYes)
        {
            Cell cell = new Cell();
            var item = _itemsDb.Get("NewYearBall");
            cell.Put(item, _amountBalls);

            var cells = new[]
            {
                cell
            };
            
                
            var data = new Survival.Controllers.InventoryObserver.Data()
            {
                Cells = cells,
                OnSpaceEnough = onYes,
                Placement = "NewYearBalls"
            };
            
            _addItemGroup.Fire(data);
            
            if (_amountBalls == _newYearSettings.PurchaseNewYearCurrency[0].AmountItem)
                _analyticsRaft.NewYearBallsPurchases(Adrvertise.AnalyticsRaft.TypeNewYearPurchases.Video);
            if (_amountBalls == _newYearSettings.PurchaseNewYearCurrency[1].AmountItem)
                _analyticsRaft.NewYearBallsPurchases(Adrvertise.AnalyticsRaft.TypeNewYearPurchases.Small);
            if (_amountBalls == _newYearSettings.PurchaseNewYearCurrency[2].AmountItem)
                _analyticsRaft.NewYearBallsPurchases(Adrvertise.AnalyticsRaft.TypeNewYearPurchases.Big);
        }

        /// <summary>
        /// On any non-success response this only stops the loading indicator. On success it also
        /// grants balls, but only when the first reward's product uid is the New Year item.
        /// </summary>
        private void OnCompleteBuyNewYear(Goods goods, Response response)
        {
            if (response != Response.Success)
            {
                
                OnFail();
                return;
            }

            if (_loading != null)
                _loading.Stop();

            if (goods.Reward[0].Product.Uid != _newYearSettings.UidItem)
                return;
            
            OnNewYearEnough(Result.Success);
        }

        private void OnFail()
        {
            if (_loading != null)
                _loading.Stop();
        }

        /// <summary>
        /// A failed or skipped video grants nothing. On success the balls are added with a no-op
        /// continuation.
        /// </summary>
        private void OnNewYearEnough(Result res)
        {
            if (res != Result.Success)
                return;
            CheckSpace(()=> { });
        }
        /// <summary>
        /// The price shown is the _cost from the most recent request.
        /// </summary>
        private void StartItemPurchaseWindow(List<Ingredient> items, bool forStatus)
        {
            // The lambdas capture forStatus so that either payment choice finishes down the same
            // route the request came from.
            var data = new Survival.Windows.ItemsPurchaseWithVideoManager.Data()
            {
                Cost = _cost,
                Items = items,
                OnCoins = () => OnBuyForCoins(forStatus),
                OnVideo = () => OnBuyForVideo(forStatus)
            };
            
            _transitions.ItemPurchase.Fire(data);
        }

        private void OnBuyForVideo(bool forStatus)
        {
            // The callback reads the shared fields when the video finishes, not when the window
            // opened. The status route raises hunger and thirst, and the item route adds the
            // missing items.
            _advertiseShow.ShowVideo(_placement, result =>
            {
                if (result != Result.Success)
                    return;

                if (forStatus)
                {
                    OnEnoughDublonsForStatus(_deltaH, _deltaT, _iData.OnEnough);
                    return;
                }
                OnEnough(_iData.OnEnough, _deltas, _iData.Ingredients);
            });
        }

        /// <summary>
        /// The dublon signal receives the price, a continuation and _iData.OnEnough. In the item
        /// route, the Action x it passes back becomes the callback OnEnough runs once space is
        /// confirmed. The status route ignores x and calls _iData.OnEnough itself.
        /// </summary>
        private void OnBuyForCoins(bool forStatus)
        {
            if (forStatus)
            {
                _dublonSignals.DublonDelayedSubtract.Fire(_cost, 
                    x => OnEnoughDublonsForStatus(_deltaH, _deltaT, _iData.OnEnough), _iData.OnEnough, _placement);
                return;
            }
            _dublonSignals.DublonDelayedSubtract.Fire(_cost, 
                x => OnEnough(x, _deltas, _iData.Ingredients), _iData.OnEnough, _placement);
        }

        /// <summary>
        /// Makes one cell per nonzero delta, skipping ingredients the player already had. Unlike
        /// CheckSpace, it sets IfNotEnoughPlaceThenSendToMail on the inventory request.
        /// </summary>
        private void OnEnough(Action onEnoughYes, int[] deltas, Ingredient[] ingredients)
        {
            var cells = new List<Cell>();
            for (var i = 0; i < deltas.Length; i++)
            {
                if (deltas[i] == 0)
                    continue;
                var cell = new Cell();
                cell.Put(ingredients[i].Item, deltas[i]);
                cells.Add(cell);
            }
            
            var data = new Survival.Controllers.InventoryObserver.Data()
            {
                Cells = cells.ToArray(),
                OnSpaceEnough = onEnoughYes,
                Placement = _placement,
                IfNotEnoughPlaceThenSendToMail = true
            };
            
            
            _addItemGroup.Fire(data);
        }

        /// <summary>
        /// If both current values meet the required ones, onEnough runs at once. Otherwise each
        /// shortfall is priced with a fixed item. For example, hunger 50 required with 30 held, and
        /// canned Cost 2, gives _deltaH 20; thirst 20 required with 25 held gives _deltaT 0; the
        /// cost is 40. It then builds a two-ingredient _iData whose order matches _deltas and opens
        /// the window with forStatus true.
        /// </summary>
        private void OnTryRemoveStatus(StatusData sData)
        {
            int hValue = sData.HValue;
            int tValue = sData.TValue;
            Action onEnough = sData.OnEnough;
            _placement = sData.Placement;
            if (_playerStatus.Hunger.Value >= hValue && _playerStatus.Thirst.Value >= tValue)
            {
                onEnough();
                return;
            }
            
            var cost = 0;
            _deltaH = hValue - _playerStatus.Hunger.Value;
            if (_deltaH > 0)
                cost += _deltaH * _itemsDb.Get("QuestCanned").Cost;
            else
                _deltaH = 0;
            
            _deltaT = tValue - _playerStatus.Thirst.Value;
            if (_deltaT > 0)
                cost += _deltaT * _itemsDb.Get("QuestBottle").Cost;
            else
                _deltaT = 0;
            
            // Reached with a real shortfall only when the pricing item has Cost 0, in which case
            // the request passes free.
            if (cost == 0)
                onEnough();
            else
            {
                _cost = cost;
                _deltas = new[] { _deltaH, _deltaT };
                _iData = new IngredientData
                {
                    Ingredients = new[]
                    {
                        new Ingredient { Item = _itemsDb.Get("QuestCanned"), Thing = _itemsDb.Get("QuestCanned").Uid },
                        new Ingredient { Item = _itemsDb.Get("QuestBottle"), Thing = _itemsDb.Get("QuestBottle").Uid }
                    },
                    OnEnough = onEnough,
                    Placement = _placement
                };
                OpenWindowItemPurchase(true);
            }
        }

        /// <summary>
        /// One ChangesData is used for both calls, with Value switched from deltaH to deltaT
        /// between them, so Hunger must be changed before the value is overwritten. Both increments
        /// are applied even when a delta is 0.
        /// </summary>
        private void OnEnoughDublonsForStatus(int deltaH, int deltaT, Action onEnough)
        {
            var changesData = new ChangesData(EffectType.increment, 0, deltaH, string.Empty);
            
            _characteristicsManager.Change("Hunger", changesData);
            changesData.Value = deltaT;
            
            _characteristicsManager.Change("Thirst", changesData);

            onEnough();
        }
        
        /// <summary>
        /// Signals that open the purchase, New Year offer, alert and purchase popup windows, each
        /// obtained from WindowsController.
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<Survival.Windows.ItemsPurchaseWithVideoManager, Survival.Windows.ItemsPurchaseWithVideoManager.Data> ItemPurchase;
            public readonly OpenSignal<NewYearItemPurchaseManager, NewYearItemPurchaseManager.Data> NewYearPurchase;
            public readonly OpenSignal<Survival.Windows.AlertPopupManager, string> Popup;
            public readonly OpenSignal<Survival.Windows.PurchasePopupManager, Survival.Windows.PurchasePopupManager.PurchasePopupValue> PurchasePopup;

            public Transitions(WindowsController windows)
            {
                ItemPurchase = windows.Window<Survival.Windows.ItemsPurchaseWithVideoManager, Survival.Windows.ItemsPurchaseWithVideoManager.Data>();
                NewYearPurchase = windows.Window<NewYearItemPurchaseManager, NewYearItemPurchaseManager.Data>();
                Popup = windows.Window<Survival.Windows.AlertPopupManager, string>();
                PurchasePopup = windows.Window<Survival.Windows.PurchasePopupManager, Survival.Windows.PurchasePopupManager.PurchasePopupValue>();
                
            }
        }

        /// <summary>
        /// Payload of an item request. Placement is forwarded to the ad, dublon and inventory
        /// calls.
        /// </summary>
        public class IngredientData
        {
            public Ingredient[] Ingredients;
            public Action OnEnough;
            public string Placement;
        }

        /// <summary>
        /// Payload of a status request: the hunger and thirst values that must be met before
        /// OnEnough runs.
        /// </summary>
        public class StatusData
        {
            public int HValue;
            public int TValue;
            public Action OnEnough;
            public string Placement;
        }
    }
}
