/*
 * Declares the game's signal types; the last type argument is always the signal class itself, and
 * any arguments before it are the values Fire passes to listeners, such as AddItemGroup's
 * InventoryObserver.Data.
 */
using DropContainers;
using Survival.Controllers;
using Zenject;

namespace Survival.Signals
{
    public enum ScreenState { None, Backpack }

    /// <summary>
    /// InventoryObserver listens to this in its constructor and answers through the payload's
    /// OnSpaceEnough or BufferedAction.
    /// </summary>
    public class AddItemGroup : Signal<InventoryObserver.Data, AddItemGroup> { }
    public class OnPickupDropContainer : Signal<DropContainerComponent, OnPickupDropContainer> { }
    public class DestroyDropContainer : Signal<DestroyDropContainer> { }
    public class RemoveDropContainer : Signal<RemoveDropContainer> { }
    public class RemoveItem : Signal<string, int, RemoveItem> { }
    public class ScreenStateChange : Signal<ScreenState, ScreenStateChange> { }
}

namespace LoadLevelManager.Signals
{
    public class UnloadLevel : Signal<UnloadLevel> { }
}

namespace Statistics.Signals
{
    public class StatisticsInc : Signal<string, StatisticsInc> { }
}
