/*
 * Base class for store goods boxes: it fills a box's icon, quantity and price from a goods ID and
 * two values. The icon is requested from the "ui/resources" asset bundle under the goods ID, so
 * each ID must match a sprite name in that bundle.
 */
using CyroNix.UI;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.ResourceStore
{
    public class StoreGoodsBox : MonoBehaviour
    {
        [SerializeField]
        protected SpriteRenderer goodsIcon;
        [SerializeField]
        protected TextMeshPro goodsQuantityText;
        [SerializeField]
        protected TextMeshPro goodsPriceText;

        /// <summary>
        /// The three overloads differ only in the value types. The numeric forms use ToString, and
        /// the string form shows the text as given, so callers can pass preformatted values.
        /// </summary>
        protected void SetStoreGoodsBox(string goodsID, int goodsQuantity, decimal goodsPrice)
        {
            goodsIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/resources", goodsID);
            goodsQuantityText.text = goodsQuantity.ToString();
            goodsPriceText.text = goodsPrice.ToString();
        }

        protected void SetStoreGoodsBox(string goodsID, int goodsQuantity, int goodsPrice)
        {
            goodsIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/resources", goodsID);
            goodsQuantityText.text = goodsQuantity.ToString();
            goodsPriceText.text = goodsPrice.ToString();
        }

        protected void SetStoreGoodsBox(string goodsID, string goodsQuantity, string goodsPrice)
        {
            goodsIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/resources", goodsID);
            goodsQuantityText.text = goodsQuantity;
            goodsPriceText.text = goodsPrice;
        }
    }
}
