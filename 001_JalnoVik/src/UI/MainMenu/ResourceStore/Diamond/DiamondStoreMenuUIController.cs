/*
 * Draws the diamond store: it makes a goods box under the parent for each goods entry and opens
 * the buy popup for a chosen item. The popup detail is either passed in ready-made or built from
 * confirm and cancel callbacks. Hiding the menu also broadcasts HidePopupMenuEvent.
 */
using System.Collections.Generic;
using UnityEngine;

using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu.ResourceStore.Diamond
{
    public class DiamondStoreMenuUIController : BaseMenuUIController
    {
        [Header("Diamond Store Component")]
        [SerializeField]
        GameObject goodsBoxParent;
        [SerializeField]
        DiamondStoreGoodsBox goodsBoxPrefab;
        [SerializeField]
        BuyResourcePopupPanel buyResourcePopupPanel;

        [SerializeField]
        List<DiamondStoreGoodsBox> goodsBoxList = new List<DiamondStoreGoodsBox>();

        /// <summary>
        /// Boxes are appended to goodsBoxList, so goodsBoxList[i] is the box just made only when
        /// the list starts empty.
        /// </summary>
        public void SetupStoreData(List<ResourceGoodsData> resourceGoods)
        {
            for (int i = 0; i < resourceGoods.Count; i++)
            {
                DiamondStoreGoodsBox goodsBox = Instantiate(goodsBoxPrefab, goodsBoxParent.transform);
                goodsBoxList.Add(goodsBox);
                goodsBoxList[i].SetDiamondStoreGoodsBox(resourceGoods[i]);
            }
        }

        public void ShowBuyDiamondPopup(PopupDetail popupDetail, ResourceGoodsData purchasedDiamond)
        {
            buyResourcePopupPanel.ShowPopup(popupDetail, purchasedDiamond);
        }

        /// <summary>
        /// Builds the popup detail with the goods ID as its text, the given callbacks and elastic
        /// show and hide effects.
        /// </summary>
        public void ShowBuyDiamondPopup(ResourceGoodsData purchasedDiamond, System.Action successCallback, System.Action cancelCallback)
        {
            PopupDetail popupDetail = new PopupDetail();
            popupDetail.SetPopupDetail(purchasedDiamond.goodsID, successCallback, cancelCallback, PopupEffect.Elastic, PopupEffect.Elastic);
            buyResourcePopupPanel.ShowPopup(popupDetail, purchasedDiamond);
        }

        public override void HideMenu()
        {
            base.HideMenu();

            Messenger.Broadcast("HidePopupMenuEvent");
        }

    }
}
