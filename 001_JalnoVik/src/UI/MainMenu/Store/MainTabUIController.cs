/*
 * Fills the main store tab's fixed set of goods boxes and opens the avatar-set buy popup with
 * callbacks supplied by MainTabController.
 */
using CyroNix.UI;
using JalnoVik.Data;
using System;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Store
{
    public class MainTabUIController : BaseTabUIController
    {
        [SerializeField]
        private AvatarSetGoodsBox[] goodsBoxes;

        [SerializeField]
        private BuyAvatarPopupPanel buyAvatarPopupPanel;

        public void SetupStore(AvatarSetGoodsData[] _avatarGoodsData)
        {
            // Box i shows set i. goodsBoxes must be at least as long as the data or indexing
            // throws, and boxes beyond the data keep their earlier content. SetOwnership reads the
            // goodsData that SetGoodsBox has just assigned, and ownership is read from PlayerData
            // on every redraw.
            for (int i = 0; i < _avatarGoodsData.Length; i++) {
                goodsBoxes[i].SetGoodsBox(_avatarGoodsData[i]);
                goodsBoxes[i].SetOwnership(PlayerData.IsAvatarSetOwned(goodsBoxes[i].goodsData.avatarSetDetail));
            }
        }

        public void ShowMenu()
        {
        }

        public void ShowBuyAvatarPopup(AvatarSetGoodsData purchasedAvatarSet, Action buyAvatarSuccessCallback, Action buyAvatarCancelCallback)
        {
            PopupDetail popupDetail = new PopupDetail();
            // The popup title is the set name, and confirm and cancel run the given callbacks.
            popupDetail.SetPopupDetail(purchasedAvatarSet.avatarSetDetail.avatarSetName, buyAvatarSuccessCallback, buyAvatarCancelCallback, PopupEffect.Elastic, PopupEffect.Elastic);
            buyAvatarPopupPanel.ShowPopup(popupDetail, purchasedAvatarSet);
        }
    }
}
