/*
 * Runs the avatar-set store tab. It holds the array of set goods, redraws it through
 * MainTabUIController, and handles a set purchase from tap to server reply. It listens for
 * AvatarSetButtonEvent, whose payload matches what AvatarSetButtonHandler broadcasts. The handler
 * checks the balance, stores the set in purchasedAvatarSet and opens a confirmation popup, and
 * confirming posts the purchase to the server. On success every avatar in the set is granted, the
 * price is spent and the tab is redrawn, which marks the bought set as owned.
 */
using CyroNix.UI;
using CyroNix.Utility;
using MongoDB.Bson;
using System;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Store
{
    public class MainTabController : BaseTabController
    {
        private MainTabUIController mainTabUIController;

        [SerializeField]
        private AvatarSetGoodsData[] avatarGoodsData;

        private AvatarSetGoodsData purchasedAvatarSet;

        public override void InitializeController()
        {
            // The guard keeps the listener from being added twice. OnDestroy removes it.
            if (!isInitialized) {
                base.InitializeController();
                mainTabUIController = tabUIController as MainTabUIController;

                Messenger.AddListener<ButtonHandler, ButtonState, AvatarSetGoodsData>("AvatarSetButtonEvent", MainButtonEventHandler);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState, AvatarSetGoodsData>("AvatarSetButtonEvent", MainButtonEventHandler);
        }

        public void SetupStoreData(AvatarSetGoodsData[] _avatarGoodsData)
        {
            // Replaces the array reference instead of adding to it, unlike the costume tab's
            // lists. The new data appears at the next ShowMenu.
            avatarGoodsData = _avatarGoodsData;
        }

        public override void ShowMenu()
        {
            // SetupStore also recomputes ownership, so calling ShowMenu after a purchase refreshes
            // each box's owned state.
            mainTabUIController.SetupStore(avatarGoodsData);
            mainTabUIController.ShowMenu();
        }

        void MainButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, AvatarSetGoodsData goodsData)
        {
            if (AcceptInput) {
                bool enoughResourceToBuy = false;
                // priceType 0 means Money and 1 means Diamond, and other values fall to the
                // insufficient branch. Example: with Diamond 30, a price of 30 passes, since the
                // test is >=.
                if (goodsData.priceType == 0) { //Money
                    if (JalnoVik.Data.PlayerData.Money >= goodsData.price) {
                        enoughResourceToBuy = true;
                    }
                }
                else if (goodsData.priceType == 1) { //Diamond
                    if (JalnoVik.Data.PlayerData.Diamond >= goodsData.price) {
                        enoughResourceToBuy = true;
                    }
                }

                if(enoughResourceToBuy) {
                    purchasedAvatarSet = goodsData;
                    // The UI controller builds the popup. Confirming leads to BuyAvatarCallback,
                    // and cancelling only re-enables the main menu input that the next line
                    // disables.
                    mainTabUIController.ShowBuyAvatarPopup(purchasedAvatarSet, BuyAvatarCallback, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); });
                    Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                }
                else {
                    string resourceType = string.Empty;
                    if (goodsData.priceType == 0) {     //Money
                        resourceType = "Money";
                    }
                    else if (goodsData.priceType == 1) {    //Diamond
                        resourceType = "Diamond";
                    }

                    PopupDetail popupDetail = new PopupDetail();
                    popupDetail.SetPopupDetail("Buy <color=red>" + goodsData.avatarSetDetail.avatarSetName + "</color>", null, null, PopupEffect.Elastic, PopupEffect.Elastic);
                    Messenger.Broadcast<string, PopupDetail>("ShowInsufficientResourcePopupEvent", resourceType, popupDetail);
                }
            }
        }

        private void BuyAvatarCallback()
        {
            BsonDocument sendData = new BsonDocument();
            sendData["AvatarSetID"] = purchasedAvatarSet.goodsID;
            CyroNix.Networking.HttpNetwork.Post(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/store/buy-avatar-set"), sendData, BuyAvatarDataCallback);
            Messenger.Broadcast<string>("ShowLoadingEvent", "Purchasing");
        }

        private void BuyAvatarDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean) {
                // The set's contents are looked up locally by goodsID so that each contained
                // avatar is granted, and the set ID is recorded too. Example: a set with three
                // entries adds three avatars plus the set itself.
                JalnoVik.Data.AvatarSetDetail avatarSet =  JalnoVik.Data.AvatarData.GetAvatarSetData(purchasedAvatarSet.goodsID);
                JalnoVik.Data.PlayerData.AddAvatarSet(purchasedAvatarSet.goodsID);
                for (int i = 0; i < avatarSet.avatarSetContent.Length; i++) {
                    JalnoVik.Data.PlayerData.AddAvatar(avatarSet.avatarSetContent[i].avatarID);
                }
                // Balances change only after the server reports success.
                if (purchasedAvatarSet.priceType == 0) {
                    JalnoVik.Data.PlayerData.ExpendResources(ResourceType.Money, purchasedAvatarSet.price);
                }
                else if (purchasedAvatarSet.priceType == 1) {  //Diamond
                    JalnoVik.Data.PlayerData.ExpendResources(ResourceType.Diamond, purchasedAvatarSet.price);
                }

                // Redraws the boxes so the bought set shows as owned. HeaderEvent Reset is sent
                // after the balance has changed.
                ShowMenu();
                Messenger.Broadcast<string>("HeaderEvent", "Reset");

                PopupDetail buySuccessPopup = new PopupDetail();
                buySuccessPopup.SetPopupDetail("Transaction Success", null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", buySuccessPopup);
            }
            else {
                string errorMessage = string.Empty;
                // The server's ErrorMessage is used when present, and "Network Error" otherwise.
                if (data.Contains("ErrorMessage")) {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                else {
                    errorMessage = "Network Error";
                }

                PopupDetail buyFailedPopup = new PopupDetail();
                buyFailedPopup.SetPopupDetail(errorMessage, null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", buyFailedPopup);
            }
            // Hides the loading overlay on both outcomes, pairing with the ShowLoadingEvent from
            // BuyAvatarCallback.
            Messenger.Broadcast("HideLoadingEvent");
        }
    }
}
