/*
 * Runs the money store, where diamonds buy packs of money. InitializeController takes the server's
 * resource list, keeps the entries whose ItemType is Money, and hands them to the UI controller,
 * which builds one goods box per pack. Tapping a box sends its pack to BuyMoneyButtonEventHandler,
 * which checks diamonds, remembers the pack and opens a confirmation popup. Confirming posts the
 * item ID to the buy-money endpoint, and the response callback credits money, charges diamonds and
 * reports the outcome. Input stays off from the confirmation popup until a popup callback turns it
 * back on.
 */
using System.Collections.Generic;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using MongoDB.Bson;
using CyroNix.Networking;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.MainMenu.ResourceStore.Money
{
    public class MoneyStoreMenuController : BaseMenuController
    {
        private MoneyStoreMenuUIController moneyStoreMenuUIController;

        /// <summary>
        /// Money packs in the order they appear in ResourceData; entries of other item types are
        /// skipped.
        /// </summary>
        private List<ResourceGoodsData> listOfResourceGoods;

        /// <summary>
        /// The pack chosen by the last affordable buy tap. BuyMoneyCallback and
        /// BuyMoneyDataCallback both read it, so it must be set before the confirmation popup can
        /// trigger them.
        /// </summary>
        private ResourceGoodsData purchasedMoney;

        public MoneyStoreMenuController() { }

        /// <summary>
        /// Only the first call takes effect; later calls ignore data and don't register the
        /// listeners again.
        /// </summary>
        public void InitializeController(BsonDocument data)
        {
            if (!isInitialized)
            {
                base.InitializeController();

                moneyStoreMenuUIController = menuUIController as MoneyStoreMenuUIController;

                BsonArray resourceData = data["ResourceData"].AsBsonArray;
                listOfResourceGoods = new List<ResourceGoodsData>();
                for (int index = 0; index < resourceData.Count; index++)
                {
                    // Every entry needs an ItemType string. Matching entries also need ItemID,
                    // Value, Price and ProductID for SetGoodsData, whose Bson accessors throw if a
                    // field is missing or has another type.
                    if (resourceData[index]["ItemType"].AsString == "Money")
                    {
                        ResourceGoodsData goodsData = new ResourceGoodsData();
                        goodsData.SetGoodsData(resourceData[index].AsBsonDocument);
                        listOfResourceGoods.Add(goodsData);
                    }
                }
                moneyStoreMenuUIController.SetupStoreData(listOfResourceGoods);

                Messenger.AddListener<ButtonHandler, ButtonState>("MoneyStoreMenuButtonEvent", MoneyStoreMenuButtonEventHandler);
                // Registered with the three-argument signature that the goods box buttons
                // broadcast, which carries the tapped pack's data.
                Messenger.AddListener<ButtonHandler, ButtonState, ResourceGoodsData>("BuyMoneyButtonEvent", BuyMoneyButtonEventHandler);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("MoneyStoreMenuButtonEvent", MoneyStoreMenuButtonEventHandler);
            // Both listeners are removed so the messenger stops calling this controller once it is
            // destroyed.
            Messenger.RemoveListener<ButtonHandler, ButtonState, ResourceGoodsData>("BuyMoneyButtonEvent", BuyMoneyButtonEventHandler);
        }

        public override void HideMenu()
        {
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
            base.HideMenu();
        }

        private void MoneyStoreMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                if (buttonObject.name == "CloseButton")
                {
                    HideMenu();
                }
            }
        }

        private void BuyMoneyButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, ResourceGoodsData goodsData)
        {
            if (AcceptInput)
            {
                bool canAfford = false;
                // Equal amounts count as affordable; for example, 50 diamonds can buy a 50-diamond
                // pack.
                if (PlayerData.Diamond >= goodsData.price)
                {
                    canAfford = true;
                }

                if (canAfford)
                {
                    purchasedMoney = goodsData;
                    PopupDetail popupDetail = new PopupDetail();
                    // BuyMoneyCallback is passed to the popup, so no request is sent until the
                    // popup invokes it. The other callback turns input back on.
                    popupDetail.SetPopupDetail(purchasedMoney.goodsID, BuyMoneyCallback, () => { ActivateInput(); }, PopupEffect.Elastic, PopupEffect.Elastic);
                    moneyStoreMenuUIController.ShowBuyMoneyPopup(popupDetail, purchasedMoney);
                    // Input is switched off while the popup is open, which keeps further taps from
                    // replacing purchasedMoney.
                    DeactivateInput();
                }
                else
                {
                    PopupDetail popupDetail = new PopupDetail();
                    // Here HideMenu is the popup's first callback, so the store closes from the
                    // insufficient-diamond popup.
                    popupDetail.SetPopupDetail("Buy <color=red>Money</color>", HideMenu, null, PopupEffect.Elastic, PopupEffect.Elastic);
                    Messenger.Broadcast<string, PopupDetail>("ShowInsufficientResourcePopupEvent", "Diamond", popupDetail);
                }
            }
        }

        private void BuyMoneyCallback()
        {
            BsonDocument requestData = new BsonDocument();
            // Only the item ID is sent; the price and value come from the local pack data when the
            // response arrives.
            requestData["ItemID"] = purchasedMoney.goodsID;
            HttpNetwork.Post(ServerUrls.GetUrl("/api/store/buy-money"), requestData, BuyMoneyDataCallback);
            Messenger.Broadcast("ShowLoadingEvent", "Purchasing");
        }

        public void BuyMoneyDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                // Local totals are updated from purchasedMoney's value and price, not from fields
                // in the response.
                PlayerData.AddResources(ResourceType.Money, purchasedMoney.value);
                PlayerData.ExpendResources(ResourceType.Diamond, purchasedMoney.price);
                Messenger.Broadcast("HeaderEvent", "Reset");
                AudioManager.PlaySFX("BuyMoney");

                PopupDetail popupDetail = new PopupDetail();
                // Both result popups turn input back on through their callback, ending the lock
                // set when the confirmation was shown.
                popupDetail.SetPopupDetail("Purchase success", null, () => { ActivateInput(); }, PopupEffect.None, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            else
            {
                // A failed result that has no ErrorMessage field is reported as a network error.
                string message = string.Empty;
                if (data.Contains("ErrorMessage"))
                {
                    message = data["ErrorMessage"].AsString;
                }
                else
                {
                    message = "Network Error";
                }

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(message, null, () => { ActivateInput(); }, PopupEffect.None, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            // Closes the loading indicator that BuyMoneyCallback opened, after both outcomes.
            Messenger.Broadcast("HideLoadingEvent");
        }
    }
}
