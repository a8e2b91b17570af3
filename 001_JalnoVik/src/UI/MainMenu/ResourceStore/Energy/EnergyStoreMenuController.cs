/*
 * Runs the energy refill purchase. ShowMenu opens the store only when energy is below maximum and
 * the player has enough diamonds; otherwise it raises a full-energy popup or an
 * insufficient-diamond popup. The Buy button, heard through the messenger, hides the panel, posts
 * an empty request to the buy-energy endpoint and shows a loading indicator. The response callback
 * then adjusts the local diamond and energy totals and reports success or the error in a popup,
 * which is given HideMenu as a callback. The cost is EnergyCost for every started block of six
 * missing energy points.
 */
using System;
using CyroNix.UI;
using CyroNix.Utility;
using CyroNix.Networking;
using Assets.Script.JalnoVik;
using JalnoVik.Data;
using MongoDB.Bson;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.ResourceStore.Energy
{
    public class EnergyStoreMenuController : BaseMenuController
    {
        private EnergyStoreMenuUIController energyStoreMenuUIController;

        public EnergyStoreMenuController() { }

        /// <summary>
        /// The isInitialized check keeps a repeated call from running setup again and from
        /// registering the button listener twice.
        /// </summary>
        public override void InitializeController()
        {
            if (!isInitialized)
            {
                base.InitializeController();

                energyStoreMenuUIController = menuUIController as EnergyStoreMenuUIController;
                energyStoreMenuUIController.Initialize();

                Messenger.AddListener<ButtonHandler, ButtonState>("EnergyStoreMenuButtonEvent", EnergyStoreMenuButtonEventHandler);
            }
        }

        /// <summary>
        /// Removes the handler added in InitializeController, so the messenger stops calling this
        /// controller once it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("EnergyStoreMenuButtonEvent", EnergyStoreMenuButtonEventHandler);
        }

        public override void HideMenu()
        {
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
            base.HideMenu();
        }

        public override void ShowMenu()
        {
            // Example: MaxEnergy 30 and Energy 20 give a deficit of 10, and 10 / 6f is about 1.67,
            // which Ceil rounds to 2, so the player needs at least 2 × EnergyCost diamonds.
            // Dividing by a float is what lets Ceil round a partial block up.
            if (PlayerData.Energy < PlayerData.MaxEnergy && PlayerData.Diamond >= TransactionCostData.EnergyCost * Mathf.Ceil((PlayerData.MaxEnergy - PlayerData.Energy) / 6f))
            {
                base.ShowMenu();
            }
            else if (PlayerData.Energy >= PlayerData.MaxEnergy)
            {
                // Reached only when energy is at or above the maximum, so there is nothing to
                // refill; HideMenu is handed to the popup as its second callback.
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail("Energy is already full. Cannot refill.", null, HideMenu, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            else
            {
                // Remaining case: energy is below the maximum but diamonds fall short of the
                // refill cost, so the shared insufficient-resource popup is raised for Diamond.
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail("Buy <color=blue>Energy</color>", null, HideMenu, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<string, PopupDetail>("ShowInsufficientResourcePopupEvent", "Diamond", popupDetail);
            }
        }

        private void EnergyStoreMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                if (buttonObject.name == "CancelButton")
                {
                    HideMenu();
                }
                else if (buttonObject.name == "BuyButton")
                {
                    // Only the panel is hidden, not the menu, so the controller stays up to
                    // receive the response.
                    energyStoreMenuUIController.HidePanel();

                    BsonDocument requestData = new BsonDocument();
                    HttpNetwork.Post(ServerUrls.GetUrl("/api/store/buy-energy"), requestData, BuyEnergyDataCallback);
                    Messenger.Broadcast("ShowLoadingEvent", "Purchasing");
                }
            }
        }

        private void BuyEnergyDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                // The diamond charge is computed from the deficit before the next line adds
                // energy. In the reverse order the deficit would already be zero and nothing would
                // be charged. CeilToInt gives the same block count as the float Ceil in ShowMenu.
                PlayerData.ExpendResources(ResourceType.Diamond, TransactionCostData.EnergyCost * Mathf.CeilToInt((PlayerData.MaxEnergy - PlayerData.Energy) / 6f));
                // Adds exactly the deficit, which brings energy up to MaxEnergy.
                PlayerData.AddResources(ResourceType.Energy, PlayerData.MaxEnergy - PlayerData.Energy);
                Messenger.Broadcast("HeaderEvent", "Reset");

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail("Purchasing Success", null, () => { HideMenu(); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            else
            {
                // A failed result that has no ErrorMessage field is shown as a network error.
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
                popupDetail.SetPopupDetail(message, null, () => { HideMenu(); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            // Runs after both outcomes, closing the loading indicator that the Buy button opened.
            Messenger.Broadcast("HideLoadingEvent");
        }
    }
}
