/*
 * Builds the money store's goods boxes from the controller's pack list and passes purchase
 * confirmations to the buy popup panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.ResourceStore.Money
{
    public class MoneyStoreMenuUIController : BaseMenuUIController
    {
        [Header("Money Store Component")]
        [SerializeField] private GameObject goodsBoxParent;
        [SerializeField] private MoneyStoreGoodsBox goodsBoxPrefab;
        [SerializeField] private BuyResourcePopupPanel buyResourcePopupPanel;

        [SerializeField]
        private List<MoneyStoreGoodsBox> goodsBoxList = new List<MoneyStoreGoodsBox>();

        public MoneyStoreMenuUIController() { }

        /// <summary>
        /// Creates one box per pack under goodsBoxParent, in list order. Indexing goodsBoxList by
        /// the loop index reaches the box just added only while the list starts empty, so this is
        /// meant to run once.
        /// </summary>
        public void SetupStoreData(List<ResourceGoodsData> resourceGoods)
        {
            for (int index = 0; index < resourceGoods.Count; index++)
            {
                MoneyStoreGoodsBox goodsBox = Instantiate(goodsBoxPrefab, goodsBoxParent.transform);
                goodsBoxList.Add(goodsBox);
                goodsBoxList[index].SetMoneyStoreGoodsBox(resourceGoods[index]);
            }
        }

        public void ShowBuyMoneyPopup(PopupDetail popupDetail, ResourceGoodsData purchasedMoney)
        {
            buyResourcePopupPanel.ShowPopup(popupDetail, purchasedMoney);
        }

        public override void HideMenu()
        {
            base.HideMenu();
            CyroNix.Utility.Messenger.Broadcast("HidePopupMenuEvent");
        }
    }
}
