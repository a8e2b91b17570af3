/*
 * Runs the costume store tab. It sorts avatar-part goods into head, body and pants lists, shows
 * one list at a time through CostumeTabUIController, and keeps a preview Avatar, currAvatar, that
 * preview taps edit one slot at a time. A purchase goes through three steps that share
 * purchasedAvatar: the buy tap checks the balance and opens a confirmation popup, the confirm
 * callback posts the avatar ID to the server, and the reply either updates PlayerData and rebuilds
 * the tab or shows an error. currAvatarType links ShowMenu to ChangeAvatar and decides which slot
 * a preview changes.
 */
using CyroNix.UI;
using CyroNix.Utility;
using MongoDB.Bson;
using System;
using System.Collections.Generic;

namespace JalnoVik.UI.MainMenu.Store
{
    public class CostumeTabController : BaseTabController
    {
        /// <summary>
        /// Set in InitializeController by casting tabUIController with "as". If the tab UI is
        /// another type the result is null, and the Initialize call there throws.
        /// </summary>
        private CostumeTabUIController costumeTabUIController;

        [UnityEngine.SerializeField]
        private ScrollViewHandler costumeScrollView;


        private List<AvatarPartGoodsData> headGoodsData = new List<AvatarPartGoodsData>();
        private List<AvatarPartGoodsData> upperBodyGoodsData = new List<AvatarPartGoodsData>();
        private List<AvatarPartGoodsData> lowerBodyGoodsData = new List<AvatarPartGoodsData>();

        /// <summary>
        /// Held from the buy tap until the server reply, so BuyAvatarCallback and
        /// BuyAvatarDataCallback both act on the item the player confirmed.
        /// </summary>
        private AvatarPartGoodsData purchasedAvatar;

        private JalnoVik.Data.Avatar currAvatar;
        /// <summary>
        /// Category index: 0 is head, 1 body, 2 pants and 3 accessory.
        /// CostumeTabUIController.ChangeAvatarButton uses the same mapping.
        /// </summary>
        private int currAvatarType;

        public override void InitializeController()
        {
            // The isInitialized guard keeps the three listeners from being registered twice.
            // OnDestroy removes them.
            if (!isInitialized) {
                base.InitializeController();
                costumeTabUIController = tabUIController as CostumeTabUIController;
                costumeTabUIController.Initialize();

                Messenger.AddListener<ButtonHandler, ButtonState>("CostumeMenuButtonEvent", CostumeButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, AvatarPartGoodsData>("AvatarPreviewButtonEvent", AvatarPreviewEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, AvatarPartGoodsData>("AvatarBuyButtonEvent", AvatarBuyEventHandler);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("CostumeMenuButtonEvent", CostumeButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, AvatarPartGoodsData>("AvatarPreviewButtonEvent", AvatarPreviewEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, AvatarPartGoodsData>("AvatarBuyButtonEvent", AvatarBuyEventHandler);
        }

        public void SetupStoreData(AvatarPartGoodsData[] _avatarGoodsData)
        {
            // The lists are only appended to and never cleared, so each call adds to what earlier
            // calls stored. An avatarType other than Head, Body or Pants is dropped.
            for (int i = 0; i < _avatarGoodsData.Length; i++) {

                if (_avatarGoodsData[i].avatarDetail.avatarType == "Head") {
                    headGoodsData.Add(_avatarGoodsData[i]);
                }
                else if (_avatarGoodsData[i].avatarDetail.avatarType == "Body") {
                    upperBodyGoodsData.Add(_avatarGoodsData[i]);
                }
                else if (_avatarGoodsData[i].avatarDetail.avatarType == "Pants") {
                    lowerBodyGoodsData.Add(_avatarGoodsData[i]);
                }
            }
        }

        public void ShowMenu(int index = -1)
        {
            if (currAvatar == null) {
                currAvatar = new JalnoVik.Data.Avatar();
            }
            // Each call reloads the preview from the player's current avatar, so slot changes from
            // earlier previews are discarded whenever a category opens.
            currAvatar.SetAvatar(JalnoVik.Data.PlayerData.PlayerAvatar);

            currAvatarType = index;
            switch (currAvatarType) {
                // Both -1 (the default) and 0 open the head list and store 0. An index above 2
                // leaves the previous list in the boxes and keeps currAvatarType as given.
                case -1:
                case 0:
                    currAvatarType = 0;
                    costumeTabUIController.SetupStore(headGoodsData);
                    break;
                case 1:
                    costumeTabUIController.SetupStore(upperBodyGoodsData);
                    break;
                case 2:
                    costumeTabUIController.SetupStore(lowerBodyGoodsData);
                    break;
                default:
                    break;
            }

            // Only the default call shows PlayerAvatar itself. An explicit index shows the
            // just-reloaded preview instead.
            if (index == -1) {
                costumeTabUIController.ShowMenu(JalnoVik.Data.PlayerData.PlayerAvatar);
            }
            else {
                costumeTabUIController.ShowMenu(currAvatar);
            }
        }

        public void ChangeAvatar(string avatarID)
        {
            // For example, with currAvatarType 1 the ID goes to BodyAvatar. A value outside 0 to 3
            // changes no slot, but it is still passed to the UI, whose ChangeAvatarButton also
            // ignores it.
            if (currAvatarType == 0) {
                currAvatar.HeadAvatar = avatarID;
            }
            else if (currAvatarType == 1) {
                currAvatar.BodyAvatar = avatarID;
            }
            else if (currAvatarType == 2) {
                currAvatar.PantsAvatar = avatarID;
            }
            else if (currAvatarType == 3) {
                currAvatar.AccessoryAvatar = avatarID;
            }

            costumeTabUIController.ChangeAvatarButton(currAvatarType, avatarID);
            costumeTabUIController.SetAvatar(currAvatar);
        }

        public override void ActivateInput()
        {
            base.ActivateInput();
            // Scroll-view input is switched on and off together with the tab's own input.
            costumeScrollView.ActivateObject();
        }

        public override void DeactivateInput()
        {
            base.DeactivateInput();
            costumeScrollView.DeactivateObject();
        }

        void CostumeButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // AcceptInput gates every handler in this class, so taps that arrive while the tab is
            // not accepting input are ignored.
            if (AcceptInput) {
                // Category buttons are told apart by GameObject name, so a renamed button no
                // longer opens its category.
                if (buttonObject.name == "HeadButton") {
                    ShowMenu(0);
                }
                else if (buttonObject.name == "BodyButton") {
                    ShowMenu(1);
                }
                else if (buttonObject.name == "PantsButton") {
                    ShowMenu(2);
                }
                else if (buttonObject.name == "AccessoriesButton") {
                }
            }
        }

        void AvatarPreviewEventHandler(ButtonHandler buttonObject, ButtonState buttonState, AvatarPartGoodsData goodsData)
        {
            if (AcceptInput) {
                // A preview edits only currAvatar and writes nothing to PlayerData.
                ChangeAvatar(goodsData.goodsID);
            }
        }

        void AvatarBuyEventHandler(ButtonHandler buttonObject, ButtonState buttonState, AvatarPartGoodsData goodsData)
        {
            if (AcceptInput) {
                bool enoughResourceToBuy = false;
                // priceType 0 is checked against Money and 1 against Diamond. Any other value
                // leaves enoughResourceToBuy false and takes the insufficient path. Example: with
                // Money 120, a price of 150 fails and a price of 120 passes, since the test is >=.
                if (goodsData.priceType == 0) {     //Money
                    if (JalnoVik.Data.PlayerData.Money >= goodsData.price) {
                        enoughResourceToBuy = true;
                    }
                }
                else if (goodsData.priceType == 1) {    //Diamond
                    if (JalnoVik.Data.PlayerData.Diamond >= goodsData.price) {
                        enoughResourceToBuy = true;
                    }
                }

                if (enoughResourceToBuy) {
                    purchasedAvatar = goodsData;
                    PopupDetail buyPopup = new PopupDetail();
                    // Confirming calls BuyAvatarCallback. Cancelling only re-enables main menu
                    // input, which the broadcast below disables while the popup is open.
                    buyPopup.SetPopupDetail(purchasedAvatar.avatarDetail.avatarName, BuyAvatarCallback, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                    costumeTabUIController.ShowBuyAvatarPopup(buyPopup, purchasedAvatar);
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
                    popupDetail.SetPopupDetail("Buy <color=red>" + goodsData.avatarDetail.avatarName + "</color>", null, null, PopupEffect.Elastic, PopupEffect.Elastic);
                    // The resource name tells the listener which currency is short. The popup
                    // title shows the item name in red.
                    Messenger.Broadcast<string, PopupDetail>("ShowInsufficientResourcePopupEvent", resourceType, popupDetail);
                }
            }
        }

        private void BuyAvatarCallback()
        {
            BsonDocument sendData = new BsonDocument();
            sendData["AvatarID"] = purchasedAvatar.goodsID;
            // The reply arrives later in BuyAvatarDataCallback. The loading overlay shown next
            // stays up until that callback hides it.
            CyroNix.Networking.HttpNetwork.Post(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/store/buy-avatar"), sendData, BuyAvatarDataCallback);
            Messenger.Broadcast<string>("ShowLoadingEvent", "Purchasing");
        }

        private void BuyAvatarDataCallback(BsonDocument data)
        {
            // Local player state changes only after the server reports success, so a rejected
            // purchase leaves money, diamonds and owned avatars unchanged here.
            if (data["Result"].AsBoolean) {
                JalnoVik.Data.PlayerData.AddAvatar(purchasedAvatar.goodsID);
                if (purchasedAvatar.priceType == 0) {
                    JalnoVik.Data.PlayerData.ExpendResources(ResourceType.Money, purchasedAvatar.price);
                }
                else if (purchasedAvatar.priceType == 1) {  //Diamond
                    JalnoVik.Data.PlayerData.ExpendResources(ResourceType.Diamond, purchasedAvatar.price);
                }

                //Add achievment condition "ObtainAvatar"
                JalnoVik.Data.PlayerData.Achievement.AddConditionValue("ObtainAvatar", 1);

                // Rebuilds the current category and reloads the preview from the updated player
                // avatar. HeaderEvent Reset is sent after the balance has changed.
                ShowMenu(currAvatarType);
                Messenger.Broadcast<string>("HeaderEvent", "Reset");
                AudioManager.PlaySFX("BuyItemSuccess");

                PopupDetail buySuccessPopup = new PopupDetail();
                buySuccessPopup.SetPopupDetail("Transaction Success", null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.None, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", buySuccessPopup);
            }
            else {
                string errorMessage = string.Empty;
                // A server-supplied ErrorMessage is shown when present, and "Network Error"
                // otherwise.
                if (data.Contains("ErrorMessage")) {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                else {
                    errorMessage = "Network Error";
                }

                PopupDetail buyFailedPopup = new PopupDetail();
                buyFailedPopup.SetPopupDetail(errorMessage, null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.None, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", buyFailedPopup);
            }
            // Runs on both outcomes, pairing with the ShowLoadingEvent from BuyAvatarCallback.
            Messenger.Broadcast("HideLoadingEvent");
        }
    }
}
