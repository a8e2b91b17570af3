/*
 * Loads a sprite set from an asset bundle directory by base name and hands it to a TabComponent or
 * ButtonHandler on the same object. Variants are found by suffix: "Inactive" for tabs, and
 * "Pressed", "Over" and "Inactive" for buttons. Loading happens at Start once the application
 * manager is initialized, and again whenever UpdateObject is called while the object is active.
 */
using CyroNix.UI.Canvas;
using UnityEngine;

namespace CyroNix.UI
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteHandler : MonoBehaviour, IUpdateableObject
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
            // A TabComponent takes priority over a ButtonHandler. An object with neither gets
            // nothing.
            if (GetComponent<TabComponent>() != null)
            {
                TabComponent spriteHandler = GetComponent<TabComponent>();
                // SetTabSprite also switches the tab to its inactive look, so a reload resets the
                // tab's visual state.
                spriteHandler.SetTabSprite(AssetBundleManager.RequestAsset<Sprite>(spriteDirectory, spriteName), AssetBundleManager.RequestAsset<Sprite>(spriteDirectory, spriteName + "Inactive"));
            }
            else if (GetComponent<ButtonHandler>() != null)
            {
                ButtonHandler buttonSprite = GetComponent<ButtonHandler>();
                buttonSprite.SetButtonSprite(AssetBundleManager.RequestAsset<Sprite>(spriteDirectory, spriteName),
                    AssetBundleManager.RequestAsset<Sprite>(spriteDirectory, spriteName + "Pressed"),
                    AssetBundleManager.RequestAsset<Sprite>(spriteDirectory, spriteName + "Over"),
                    AssetBundleManager.RequestAsset<Sprite>(spriteDirectory, spriteName + "Inactive"));

            }
        }

        /// <summary>
        /// Inactive objects are skipped and keep their old sprites until a later refresh.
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
