/*
 * Signal types for placing buildings and a holder that groups the three placement signals, so a
 * consumer can take them through one injected object; ConstructionDestroy carries the building
 * being destroyed.
 */
using UnityEngine;
using Zenject;

namespace Construct.Model
{
    /// <summary>A building placed in the level.</summary>
    public class ConstructionInstance : MonoBehaviour { }
}

namespace Construct.Replace.Signals
{
    public class InitReplace : Signal<InitReplace> { }
    public class CraftBuilding : Signal<CraftBuilding> { }
    public class ResetReplace : Signal<ResetReplace> { }
    public class ConstructionDestroy : Signal<Construct.Model.ConstructionInstance, ConstructionDestroy> { }

    /// <summary>The signals of placing a building: from InitReplace or CraftBuilding until ResetReplace.</summary>
    public class ReplaceSignals
    {
        public readonly InitReplace InitReplace;
        public readonly CraftBuilding CraftBuilding;
        public readonly ResetReplace ResetReplace;

        /// <summary>
        /// Gets the signal instances from the container, so each field is the same signal that
        /// other injected users fire and listen to.
        /// </summary>
        public ReplaceSignals(InitReplace initReplace, CraftBuilding craftBuilding, ResetReplace resetReplace)
        {
            InitReplace = initReplace;
            CraftBuilding = craftBuilding;
            ResetReplace = resetReplace;
        }
    }
}
