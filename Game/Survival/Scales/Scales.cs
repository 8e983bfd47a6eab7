/*
 * Applies a change to the player's hunger or thirst: CharacteristicManager adds a ChangesData's
 * amount to the characteristic that the name selects on the PlayerStatus it was built with.
 */
using Survival.Models;
using Survival.Scales.DataBase;
using Survival.Scales.Interfaces;

namespace Survival.Scales.DataBase
{
    public enum EffectType { increment }

    /// <summary>A change of a characteristic.</summary>
    public class ChangesData
    {
        public EffectType Type;
        public int Duration;
        public int Value;
        public string Source;

        public ChangesData(EffectType type, int duration, int value, string source)
        {
            Type = type;
            Duration = duration;
            Value = value;
            Source = source;
        }
    }
}

namespace Survival.Scales.Interfaces
{
    public interface ICharacteristicManager
    {
        void Change(string name, ChangesData data);
    }
}

namespace Survival.Scales
{
    /// <summary>Changes the player's hunger and thirst.</summary>
    public class CharacteristicManager : ICharacteristicManager
    {
        private readonly PlayerStatus _status;

        public CharacteristicManager(PlayerStatus status)
        {
            _status = status;
        }

        public void Change(string name, ChangesData data)
        {
            // Only the exact, case-sensitive names "Hunger" and "Thirst" select a characteristic;
            // any other name gives null, and the change is dropped without an error.
            var characteristic = name == "Hunger" ? _status.Hunger : name == "Thirst" ? _status.Thirst : null;
            // Increment adds Value as given, so a negative Value lowers the characteristic: hunger
            // 40 with Value -5 is set to 35.
            if (characteristic != null && data.Type == EffectType.increment)
                characteristic.Value += data.Value;
        }
    }
}
