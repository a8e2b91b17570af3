/*
 * Runs the diamond store: it builds the goods list from server data and opens a confirm popup when
 * a goods box is tapped. On confirmation, it buys the product through the IAP manager and then
 * posts the purchase payload to the server. purchasedDiamond carries the chosen goods from the tap
 * through the IAP and server callbacks. Input is turned off when the popup opens and back on by
 * each popup's close callback, while HideMenu reactivates main menu input.
 */
using System.Collections.Generic;
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;
using CyroNix;
using MongoDB.Bson;
using CyroNix.Networking;
using CyroNix.IAP;
using Assets.Script.JalnoVik;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.ResourceStore.Diamond
{
    public class DiamondStoreMenuController : BaseMenuController
    {
        //UI
        DiamondStoreMenuUIController diamondStoreMenuUIController;

        //Data
        List<ResourceGoodsData> listOfResourceGoods;
        /// <summary>
        /// Goods from the last tap; BuyDiamondCallback and BuyDiamondDataCallback read its goodsID
        /// and value.
        /// </summary>
        ResourceGoodsData purchasedDiamond;

        /// <summary>
        /// Runs once. It keeps only the ResourceData entries whose ItemType is "Diamond", in server
        /// order, and hands them to the UI controller, which makes one box per entry. The listeners
        /// registered here are removed in OnDestroy.
        /// </summary>
        public void InitializeController(BsonDocument data)
        {
            if (!isInitialized)
            {
                base.InitializeController();

                diamondStoreMenuUIController = menuUIController as DiamondStoreMenuUIController;

                BsonArray resourceArray = data["ResourceData"].AsBsonArray;
                listOfResourceGoods = new List<ResourceGoodsData>();

                for(int resourceIndex = 0; resourceIndex < resourceArray.Count; resourceIndex++)
                {
                    if(resourceArray[resourceIndex]["ItemType"].AsString == "Diamond")
                    {
                        ResourceGoodsData resourceGoods = new ResourceGoodsData();
                        resourceGoods.SetGoodsData(resourceArray[resourceIndex].AsBsonDocument);

                        listOfResourceGoods.Add(resourceGoods);
                    }
                    
                }

                diamondStoreMenuUIController.SetupStoreData(listOfResourceGoods);

                Messenger.AddListener<ButtonHandler, ButtonState>("DiamondStoreMenuButtonEvent", DiamondStoreMenuButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, ResourceGoodsData>("BuyDiamondButtonEvent", BuyDiamondButtonEventHandler);
            }
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("DiamondStoreMenuButtonEvent", DiamondStoreMenuButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, ResourceGoodsData>("BuyDiamondButtonEvent", BuyDiamondButtonEventHandler);
        }

        public override void HideMenu()
        {
            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
            base.HideMenu();
        }

        void DiamondStoreMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // Only CloseButton is handled; other names are ignored.
                if(buttonObject.name == "CloseButton")
                {
                    HideMenu();
                }
            }
        }

        void BuyDiamondButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, ResourceGoodsData goodsData)
        {
            if (AcceptInput)
            {
                purchasedDiamond = goodsData;

                PopupDetail popupDetail = new PopupDetail();
                // Confirming runs BuyDiamondCallback; closing the popup reactivates this menu's
                // input.
                popupDetail.SetPopupDetail(purchasedDiamond.goodsID, BuyDiamondCallback, () => { ActivateInput(); }, PopupEffect.Elastic, PopupEffect.Elastic);
                
                diamondStoreMenuUIController.ShowBuyDiamondPopup(popupDetail, purchasedDiamond);

                DeactivateInput();
            }
        }

        void BuyDiamondCallback()
        {
            // goodsID is parsed as an IAPProduct name, and the loading message stays until a later
            // callback hides it.
            IAPManager.Buy((IAPProduct)System.Enum.Parse(typeof(IAPProduct), purchasedDiamond.goodsID), BuyDiamondIAPCallback);
            Messenger.Broadcast<string>("ShowLoadingEvent", "Doing Transaction");
        }

        /// <summary>
        /// A purchasedProduct of -1 leads to the error-code popup. Any other value is cast to
        /// IAPProduct, and its custom description's Value1 is sent as ProductID along with the
        /// manager's last payload.
        /// </summary>
        void BuyDiamondIAPCallback(ApplicationErrorCode errorCode, int purchasedProduct)
        {
            Debug.Log("BuyDiamondIAPCallback Error : " + errorCode.ToString() + " " + purchasedProduct.ToString() );

            if (purchasedProduct != -1)
            {
                BsonDocument request = new BsonDocument();
                request["ProductID"] = EnumHelper.GetCustomDescription((IAPProduct)purchasedProduct).Value1;
                request["Payload"] = IAPManager.Instance.last_payload;
                HttpNetwork.Post(ServerUrls.GetUrl("/api/store/buy-diamond"), request, BuyDiamondDataCallback);

                Messenger.Broadcast<string>("ShowLoadingEvent", "Purchasing");
            }
            else
            {
                Messenger.Broadcast("HideLoadingEvent");

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(errorCode.ToString(), null, () => { ActivateInput(); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
        }

        /// <summary>
        /// On success, the goods value is added to the player's diamonds (goods with value 100 add
        /// 100), the header is refreshed and a success popup is shown. On failure, the server's
        /// ErrorMessage is shown, or "Network Error" when the response has none. Either popup
        /// reactivates input on close, and loading is hidden in both cases.
        /// </summary>
        private void BuyDiamondDataCallback(BsonDocument data)
        {
            
            if (data["Result"].AsBoolean)
            {
                PlayerData.AddResources(ResourceType.Diamond, purchasedDiamond.value);
                Messenger.Broadcast<string>("HeaderEvent", "Reset");

                AudioManager.PlaySFX("BuyGem");

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail("Transaction Success", null, () => { ActivateInput(); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            else
            {
                string errorMessage = string.Empty; 
                if (data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                else
                {
                    errorMessage = "Network Error";
                }
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(errorMessage, null, () => { ActivateInput(); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            Messenger.Broadcast("HideLoadingEvent");
        }

    }
}
