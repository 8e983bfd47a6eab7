using UnityEngine;

namespace DropContainers
{
    public enum TypeDropContainers { Open, Close, Close2, Main, Enemy, ChristmasGiftbox1, ChristmasGiftbox2, ChristmasGiftbox3, ChristmasGiftbox4 }

    /// <summary>Marks a level object as a drop container of the containers asset.</summary>
    public class DropContainerComponent : MonoBehaviour
    {
        public string Uid;
        public TypeDropContainers TypeDropContainers;
    }
}
