/*
 * Shows a localized sprite on this object's SpriteRenderer. The sprite is fetched by name once the
 * application manager is initialized, and again whenever UpdateObject is called while the object
 * is active.
 */
using CyroNix.UI.Canvas;
using UnityEngine;

namespace CyroNix.UI
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class LocalizedSpriteHandler : MonoBehaviour, IUpdateableObject
    {
        [SerializeField]
        private string spriteDirectory;
        [SerializeField]
        private string spriteName;
        [SerializeField]
        private string spriteGUID;
        [SerializeField]
        private SpriteRenderer spriteRenderer;

        // Start is called before the first frame update
        void Start()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            // Before initialization nothing is loaded here; a later UpdateObject call is what
            // fills the sprite in.
            if (ApplicationManager.Initialized)
            {
                LoadSprite();
            }
        }

        private void Reset()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void LoadSprite()
        {
            // The request uses spriteName alone; the directory and GUID fields take no part.
            spriteRenderer.sprite = AssetBundleManager.RequestLocalizedAsset<Sprite>( spriteName);
        }

        /// <summary>
        /// Inactive objects are skipped, so they keep their old sprite until a later refresh.
        /// </summary>
        public void UpdateObject()
        {
            if (isActiveAndEnabled)
            {
                LoadSprite();
            }
        }
    }
}
