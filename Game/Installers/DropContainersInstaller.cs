/*
 * Zenject bindings for a scene: they declare every signal the bound classes use, register the
 * scene's assets and views as instances, and bind the windows, container managers, inventory,
 * selection, player status, wallet, ads and analytics. Most bindings are single, so every
 * constructor that asks for a type shares one object. The NonLazy ones are built at startup
 * because they act only through signal subscriptions made in their constructors. WindowsController
 * resolves windows from this container, which is why the windows are bound here too.
 */
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Adrvertise;
using Construct.Replace.Signals;
using Containers.Controllers;
using DefaultNamespace;
using DefaultNamespace.InteractionObjects.Windows.WindowNoHaveItem;
using DefaultNamespace.NewYear;
using DefaultNamespace.NewYear.Popup;
using Dublons;
using Dublons.Signals;
using LoadLevelManager.Signals;
using Markers.Signals;
using Other;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Models;
using Survival.Scales;
using Survival.Signals;
using Survival.Views.UIPanels;
using Survival.Widgets;
using Survival.Windows;
using Survival.Windows.Panels;
using Things.Models;
using UnityEngine;
using Zenject;

namespace Installers
{
    /// <summary>
    /// Binds the drop containers of a level, the backpack with its two panels, the windows, the inventory and
    /// what buying missing items answers to: the wallet, hunger and thirst, the video.
    /// </summary>
    public class DropContainersInstaller : MonoInstaller
    {
        [SerializeField] private Items _items;
        [SerializeField] private DropContainers.Resource.DropContainers _dropContainers;
        [SerializeField] private NewYearSettings _newYearSettings;
        [SerializeField] private UIDropContainerPanel _dropContainerPanel;
        [SerializeField] private UIDropContainerClosedPanel _dropContainerClosedPanel;
        [SerializeField] private UIDragItem _dragItem;
        [SerializeField] private NoHaveItemView _noHaveItemView;
        [SerializeField] private Movement _movement;
        [SerializeField] private Opening _opening;
        [SerializeField] private Loading _loading;

        public override void InstallBindings()
        {
            // Signals are declared before anything subscribes, since each listener receives its
            // signal by injection from this container.
            Container.DeclareSignal<OnBack>();
            Container.DeclareSignal<AddItemGroup>();
            Container.DeclareSignal<OnPickupDropContainer>();
            Container.DeclareSignal<DestroyDropContainer>();
            Container.DeclareSignal<RemoveDropContainer>();
            Container.DeclareSignal<RemoveItem>();
            Container.DeclareSignal<ScreenStateChange>();
            Container.DeclareSignal<UnloadLevel>();
            Container.DeclareSignal<StatisticsInc>();
            Container.DeclareSignal<ListenMarker>();
            Container.DeclareSignal<UnlistenMarker>();
            Container.DeclareSignal<InitReplace>();
            Container.DeclareSignal<CraftBuilding>();
            Container.DeclareSignal<ResetReplace>();
            Container.DeclareSignal<ConstructionDestroy>();
            Container.DeclareSignal<DublonDelayedSubtract>();
            Container.DeclareSignal<AutoMove>();
            // These holders take their signals in their constructors, so they come after the
            // declarations.
            Container.Bind<ReplaceSignals>().AsSingle();
            Container.Bind<DublonSignals>().AsSingle();

            // The inspector references are bound as their own types so the classes below can take
            // them by injection.
            Container.BindInstance(_items);
            Container.BindInstance(_dropContainers);
            Container.BindInstance(_newYearSettings);
            Container.BindInstance(_dropContainerPanel);
            Container.BindInstance(_dropContainerClosedPanel);
            Container.BindInstance(_dragItem);
            Container.BindInstance(_noHaveItemView);
            Container.BindInstance(_movement);
            Container.BindInstance(_opening);
            Container.BindInstance(_loading);

            // Bound as singles, so the window that WindowsController resolves on each open is one
            // shared object per window type.
            Container.Bind<WindowsController>().AsSingle();
            Container.Bind<BackpackManager>().AsSingle();
            Container.Bind<ArmyBoxOpenManager>().AsSingle();
            Container.Bind<MainBoxOpenManager>().AsSingle();
            Container.Bind<ItemsPurchaseWithVideoManager>().AsSingle();
            Container.Bind<NewYearItemPurchaseManager>().AsSingle();
            Container.Bind<AlertPopupManager>().AsSingle();
            Container.Bind<PurchasePopupManager>().AsSingle();

            // BindInterfacesAndSelfTo makes each manager resolvable by its class and by every
            // interface it implements, all from one instance; its Transitions are bound separately
            // as singles.
            Container.BindInterfacesAndSelfTo<DropContainerManager>().AsSingle();
            Container.Bind<DropContainerManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<DropContainerManagerClosed>().AsSingle();
            Container.Bind<DropContainerManagerClosed.Transitions>().AsSingle();
            // Built at startup rather than on the first request.
            Container.Bind<DropContainers.DropContainerManager>().AsSingle().NonLazy();
            Container.Bind<DropContainers.DropContainerManager.Transitions>().AsSingle();

            Container.Bind<StackContainer>().AsSingle();
            // NonLazy so its AddItemGroup subscription exists before the first group is fired; it
            // shares the single StackContainer with SelectionManager.
            Container.Bind<InventoryObserver>().AsSingle().NonLazy();
            Container.Bind<SelectionManager>().AsSingle();
            Container.Bind<PlayerStatus>().AsSingle();
            // Only the interfaces are bound, so CharacteristicManager cannot be requested by its
            // class.
            Container.BindInterfacesTo<CharacteristicManager>().AsSingle();
            // NonLazy for the same reason as the observer: the wallet acts only when
            // DublonDelayedSubtract fires.
            Container.Bind<Wallet>().AsSingle().NonLazy();
            Container.Bind<AdvertiseShow>().AsSingle();
            Container.Bind<AnalyticsRaft>().AsSingle();
        }
    }
}
