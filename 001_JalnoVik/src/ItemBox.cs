/*
 * Base for item tiles. Each SetItemBox overload first hides every optional part through
 * DeactivateSprite, then shows only what that kind of content needs, so a reused box keeps nothing
 * from what it showed last. Resource and item icons load from asset bundles and may carry a count
 * badge. Avatar parts go to one of three body-part icons and show no count. The sorting layer and
 * order calls keep all parts drawn together.
 */
using UnityEngine;
using JalnoVik.Data;
using TMPro;

namespace JalnoVik
{
	public class ItemBox : MonoBehaviour {

        [SerializeField]
        protected SpriteRenderer itemBox;

        [SerializeField]
        protected SpriteRenderer itemIcon;

        [SerializeField]
        protected SpriteRenderer quantityBox;

        [SerializeField]
        protected TextMeshPro quantityText;

        [SerializeField]
        protected HeadIcon headSprite;

        [SerializeField]
        protected UpperBodyIcon upperBodySprite;

        [SerializeField]
        protected LowerBodyIcon lowerBodySprite;

        protected bool isSpriteOrderCorrected;

        /// <summary>
        /// Loads the sprite named resourceName plus "Icon" from "ui/resources"; a resourceName of
        /// "Money" asks for "MoneyIcon".
        /// </summary>
        protected void SetItemBox(string resourceName, int quantity)
        {
            DeactivateSprite();

            if (itemIcon != null)
            {
                itemIcon.gameObject.SetActive(true);
                itemIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/resources", resourceName + "Icon");
            }

            // -1 means no count; the badge stays hidden as DeactivateSprite left it.
            if (quantityText != null && quantity != -1)
            {
                if (quantityBox != null)
                {
                    quantityBox.gameObject.SetActive(true);
                }
                quantityText.gameObject.SetActive(true);
                quantityText.text = quantity.ToString();
            }
        }

        /// <summary>
        /// Same as the resource overload, but the sprite is looked up in "ui/item" by
        /// itemDetail.itemID, so itemDetail must be non-null when itemIcon is set.
        /// </summary>
        protected void SetItemBox(ItemDetail itemDetail, int quantity)
        {
            DeactivateSprite();

            if (itemIcon != null)
            {
                itemIcon.gameObject.SetActive(true);
                itemIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/item", itemDetail.itemID);
            }

            if (quantityText != null && quantity != -1)
            {
                if (quantityBox != null)
                {
                    quantityBox.gameObject.SetActive(true);
                }
                quantityText.gameObject.SetActive(true);
                quantityText.text = quantity.ToString();
            }
        }

        /// <summary>
        /// avatarType picks one of three icons by an exact, case-sensitive match on "Head", "Body"
        /// or "Pants"; any other value leaves all three hidden.
        /// </summary>
        protected void SetItemBox(AvatarDetail avatarDetail)
        {
            DeactivateSprite();

            if(avatarDetail.avatarType == "Head")
            {
                headSprite.SetAvatarIcon(avatarDetail.avatarID);
                headSprite.gameObject.SetActive(true);
            }
            else if(avatarDetail.avatarType == "Body")
            {
                upperBodySprite.SetAvatarIcon(avatarDetail.avatarID);
                upperBodySprite.gameObject.SetActive(true);
            }
            else if(avatarDetail.avatarType == "Pants")
            {
                lowerBodySprite.SetAvatarIcon(avatarDetail.avatarID);
                lowerBodySprite.gameObject.SetActive(true);
            }

            // Avatars show no count, so the badge and its text are hidden again.
            if (quantityText != null)
            {
                quantityBox.gameObject.SetActive(false);
                quantityText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Every part is null-checked here, so boxes that lack some parts can still be reset.
        /// </summary>
        private void DeactivateSprite()
        {
            if (itemIcon != null)
            {
                itemIcon.gameObject.SetActive(false);
            }
            if (quantityBox != null)
            {
                quantityBox.gameObject.SetActive(false);
            }
            if (quantityText != null)
            {
                quantityText.gameObject.SetActive(false);
            }
            if(headSprite != null)
	        {
                headSprite.gameObject.SetActive(false);
	        }
            if(upperBodySprite != null)
	        {
                upperBodySprite.gameObject.SetActive(false);
	        }
            if(lowerBodySprite != null)
	        {
                lowerBodySprite.gameObject.SetActive(false);
	        }
        }

        /// <summary>
        /// Needs a CanvasComponent on the same object, which does the sprite order work.
        /// </summary>
        public virtual void SetSortingOrder()
        {
            gameObject.GetComponent<CyroNix.UI.Canvas.CanvasComponent>().UpdateSpriteOrderIncursive();
        }

        /// <summary>
        /// Sprite renderers take the layer by name, and TextMeshPro text takes it by ID from
        /// SortingLayer.NameToID; quantityBox is the only part here that may be missing.
        /// </summary>
        public virtual void SetSortingLayer(string sortingLayer)
        {
            itemBox.sortingLayerName = sortingLayer;
            itemIcon.sortingLayerName = sortingLayer;

            if (quantityBox != null)
            {
                quantityBox.sortingLayerName = sortingLayer;
            }
            
            quantityText.sortingLayerID = SortingLayer.NameToID(sortingLayer);

            headSprite.SetSortingLayer(sortingLayer);
            upperBodySprite.SetSortingLayer(sortingLayer);
            lowerBodySprite.SetSortingLayer(sortingLayer);
        }
    }
}
