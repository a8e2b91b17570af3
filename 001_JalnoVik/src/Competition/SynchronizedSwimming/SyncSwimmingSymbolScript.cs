/*
 * Stores a symbol's sprite together with an integer value. SetSprite sets both at once, and Value
 * exposes the value read-only.
 */
using UnityEngine;

namespace JalnoVik.Competition.SynchronizedSwimming
{
    public class SyncSwimmingSymbolScript : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        private int value = 0;

        public int Value
        {
            get
            {
                return value;
            }
        }

        public void SetSprite(Sprite assignedSprite, int newValue)
        {
            value = newValue;
            spriteRenderer.sprite = assignedSprite;
        }
    }
}
