/*
 * Returns the sprite at an index from an inspector-set array, or the fallback sprite when the
 * array is null, the index is out of range or that slot is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelSelectImages : MonoBehaviour
{
        public Sprite fallback;
        public Sprite[] sprites;

        private MenuLevelSelectImages()
        {
        }

        public Sprite GetSprite(int index)
        {
                if (sprites == null)
                {
                        return GetFallback();
                }
                if (index < 0 || index >= sprites.Length)
                {
                        return GetFallback();
                }
                return sprites[index] == null ? GetFallback() : sprites[index];
        }

        private Sprite GetFallback()
        {
                return fallback;
        }
}
