/*
 * Loads a sprite from a Resources folder by path and can assign it to an Image; a path that is not
 * found gives null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Other.UISupport
{
    public static class UISupport
    {
        public static Sprite GetSprite(string name) => Resources.Load<Sprite>(name);

        public static void SetSprite(Image image, string name) => image.sprite = GetSprite(name);
    }
}
