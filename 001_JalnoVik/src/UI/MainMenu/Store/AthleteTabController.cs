/*
 * Runs athlete recruiting in the store tab, for both the once-a-day free recruit and paid single
 * or ten recruits. One-time initialization subscribes two button events on the Messenger, and
 * OnDestroy removes them. Each button path ends in a POST whose response goes to
 * RecruitDataCallback. selectedLootBox and isClaimingDailyGacha are set before each request so
 * that callback knows whether to deduct currency or record the daily claim. A successful response
 * adds the received units, updates achievements and starts the gacha sequence. A failed one shows
 * the server's error; the loading indicator is hidden in both cases.
 */
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using JalnoVik.Gacha;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.MainMenu.Store
{
    public class AthleteTabController : BaseTabController
    {
        /// <summary>
        /// Typed view of the base tabUIController; the `as` cast yields null if the assigned UI
        /// controller is another type.
        /// </summary>
        AthleteTabUIController athleteTabUIController;
        /// <summary>
        /// Set by the button handlers and read again by RecruitCallback and RecruitDataCallback, so
        /// it must not change between confirming and receiving the response.
        /// </summary>
        LootboxGoodsData selectedLootBox;
        /// <summary>
        /// Records which kind of request was posted last, so the shared response handler can branch
        /// on it.
        /// </summary>
        bool isClaimingDailyGacha;

        public override void InitializeController()
        {
            // Guard keeps the listeners from being added twice, which would run each handler twice
            // per click.
            if (!isInitialized)
            {
                base.InitializeController();
                athleteTabUIController = tabUIController as AthleteTabUIController;
                athleteTabUIController.Initialize();
                Messenger.AddListener<ButtonHandler, ButtonState>("FreeRecruitButtonEvent", FreeRecruitButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("RecruitButtonEvent", RecruitButtonEventHandler);
            }
        }

        /// <summary>
        /// Unregisters the same delegates added in InitializeController so the Messenger holds no
        /// handlers of a destroyed object.
        /// </summary>
        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("FreeRecruitButtonEvent", FreeRecruitButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("RecruitButtonEvent", RecruitButtonEventHandler);
        }

        public override void ShowMenu()
        {
            // Only the date part of the last claim is compared: a claim at 23:50 yesterday differs
            // from today, so the button is shown instead of the timer.
            if (PlayerData.LastDailyGacha.Date != DateTime.Today)
                athleteTabUIController.SetFreeRecruitTimer(false);
            else
                athleteTabUIController.SetFreeRecruitTimer(true);

            athleteTabUIController.ShowMenu();
        }

        void FreeRecruitButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // Only the daily button sets selectedLootBox here; the daily request body is empty
                // and its response branch never reads the price.
                if (buttonObject.name == "RecruitDailyButton")
                {
                    selectedLootBox = LootboxStoreData.GetGoodsData("LOT001");
                }

                // Same date check as ShowMenu; the request goes out right away with no
                // confirmation popup, and menu input is blocked until the response arrives.
                if (PlayerData.LastDailyGacha.Date != DateTime.Today)
                {
                    FreeRecruitCallback();
                    Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                }
                else
                {
                    PopupDetail popupDetail = new PopupDetail();
                    popupDetail.SetPopupDetail("Free Recruit is still in cooldown");
                    Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
                }
            }
        }

        void RecruitButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // Starts false, so a priceType other than 0 or 1 is treated as unaffordable.
                bool isPriceEnough = false;

                if (buttonObject.name == "RecruitSingleButton")
                {
                    selectedLootBox = LootboxStoreData.GetGoodsData("LOT001");
                }
                else if (buttonObject.name == "RecruitTenButton")
                {
                    selectedLootBox = LootboxStoreData.GetGoodsData("LOT002");
                }

                // priceType 0 is compared against Money and 1 against Diamond; for example, a
                // price of 300 with 250 Diamond leaves isPriceEnough false.
                if (selectedLootBox.priceType == 0)
                {
                    if (PlayerData.Money >= selectedLootBox.price)
                    {
                        isPriceEnough = true;
                    }
                }
                else if (selectedLootBox.priceType == 1)
                {
                    if (PlayerData.Diamond >= selectedLootBox.price)
                    {
                        isPriceEnough = true;
                    }
                }

                if (isPriceEnough)
                {
                    PopupDetail popupDetail = new PopupDetail();
                    // Confirming runs RecruitCallback; cancelling re-enables the menu input that
                    // is disabled just below while the popup is open.
                    popupDetail.SetPopupDetail("Would you like to recruit " + selectedLootBox.goodsName, RecruitCallback, () =>
                    {
                        Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    });
                    athleteTabUIController.ShowRecruitAthletePopup(popupDetail, selectedLootBox);
                    Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                }
                else
                {
                    PopupDetail popupDetail = new PopupDetail();
                    popupDetail.SetPopupDetail("Recruit <color=green>Athlete</color>");
                    Messenger.Broadcast<string, PopupDetail>("ShowInsufficientResourcePopupEvent", "Diamond", popupDetail);
                }
            }
        }

        void FreeRecruitCallback()
        {
            BsonDocument request = new BsonDocument();

            // Set before posting so RecruitDataCallback skips the currency deduction and stores
            // the claim time instead.
            isClaimingDailyGacha = true;
            HttpNetwork.Post(ServerUrls.GetUrl("/api/store/daily-gacha"), request, RecruitDataCallback);

            Messenger.Broadcast<string>("ShowLoadingEvent", "Gacha");
        }

        void RecruitCallback()
        {
            BsonDocument request = new BsonDocument();
            // Only paid recruits send the lootbox id; the server picks the box from it.
            request["LootBoxID"] = selectedLootBox.goodsID;

            isClaimingDailyGacha = false;
            HttpNetwork.Post(ServerUrls.GetUrl("/api/store/gacha"), request, RecruitDataCallback);

            Messenger.Broadcast<string>("ShowLoadingEvent", "Gacha");
        }

        void RecruitDataCallback(BsonDocument data)
        {
            UnityEngine.Debug.Log("RecruitDataCallback " + data.ToString());
            // Local state changes only after the server reports success; a failed request changes
            // nothing on the client.
            if (data["Result"].AsBoolean)
            {
                if (!isClaimingDailyGacha)
                {
                    if (selectedLootBox.priceType == 0)
                    {
                        // Mirrors the charge locally using the same priceType mapping as the
                        // affordability check.
                        PlayerData.ExpendResources(ResourceType.Money, selectedLootBox.price);
                    }
                    else if (selectedLootBox.priceType == 1)
                    {
                        PlayerData.ExpendResources(ResourceType.Diamond, selectedLootBox.price);
                    }
                }
                else
                {
                    // Storing now makes the date checks in ShowMenu and
                    // FreeRecruitButtonEventHandler treat today as claimed, and the countdown
                    // starts at once.
                    PlayerData.LastDailyGacha = DateTime.Now;
                    athleteTabUIController.SetFreeRecruitTimer(true);
                }

                Messenger.Broadcast<string>("HeaderEvent", "Reset");
                // Each GachaResult entry becomes a UnitData added both to the player and to the
                // list shown by the gacha sequence; a ten-entry result adds 10 to the
                // RecruitAthlete condition.
                BsonArray gachaResult = data["GachaResult"].AsBsonArray;
                List<UnitData> gachaUnitResult = new List<UnitData>();
                for (int i = 0; i < gachaResult.Count; i++)
                {
                    UnitData unitData = new UnitData();
                    unitData.SetUnitData(gachaResult[i].AsBsonDocument);
                    PlayerData.AddUnit(unitData);
                    gachaUnitResult.Add(unitData);
                }

                PlayerData.Achievement.AddConditionValue("RecruitAthlete", gachaResult.Count);

                // The main menu is deactivated before the gacha sequence starts.
                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenu");
                GachaManager.StartGachaSequence(gachaUnitResult);
            }
            else
            {
                UnityEngine.Debug.Log(data["ErrorMessage"].AsString);
                PopupDetail popupDetail = new PopupDetail();
                // The error popup has no confirm action; closing it restores menu input disabled
                // earlier.
                popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, () =>
                {
                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                });
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            // Runs on both branches, pairing with the ShowLoadingEvent sent by whichever method
            // posted the request.
            Messenger.Broadcast("HideLoadingEvent");
        }
    }
}
