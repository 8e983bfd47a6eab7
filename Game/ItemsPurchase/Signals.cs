/*
 * Zenject signals that carry item and status purchase requests to ItemsPurchaseManager.
 */
using UnityEngine;
using Zenject;

namespace ItemsPurchase
{
    namespace Signals
    {
        public class TryRemoveItems : Signal<ItemsPurchaseManager.IngredientData, TryRemoveItems> { }
        public class TryRemoveStatus : Signal<ItemsPurchaseManager.StatusData, TryRemoveStatus> { }
    }
}
