/*
 * Runs the team screen of the main menu: it keeps the selected sport, that sport's unit list and
 * the selected unit, and passes them to TeamMenuUIController for display. Button presses arrive as
 * Messenger events registered once in InitializeController. Assign, promote, retire and use-book
 * actions each post a BsonDocument to the server. Their callbacks update PlayerData only when the
 * reply's "Result" is true, then rebuild the list and details. Main menu input is turned off while
 * a popup or request is open, and popup actions broadcast ActivateMainMenuInput to turn it back
 * on.
 */
using CyroNix.UI;
using CyroNix.Utility;
using Assets.Script.JalnoVik;
using JalnoVik.Character;
using JalnoVik.Data;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JalnoVik.UI.MainMenu.Team
{
    public class TeamMenuController : BaseMenuController
    {
        /// <summary>
        /// Cast from the base class's menuUIController in InitializeController, so it is null until
        /// that method has run.
        /// </summary>
        private TeamMenuUIController teamMenuUIController;

        [Header("")]
        private int currentSportID;
        /// <summary>
        /// The unit list as shown on screen. Indices passed to the UI come from this list, so it
        /// must be rebuilt whenever the sport or the sort order changes.
        /// </summary>
        private List<UnitData> currentUnitList;
        private UnitData currentUnit;
        /// <summary>
        /// Holds one of the sort button names, "SortByName", "SortByLevel" or "SortByRank", which
        /// RefreshUnitList checks to reapply the same order.
        /// </summary>
        private string currentSortType;

        [Header("")]
        private List<string> usedBooksID = new List<string>();
        private List<int> usedBooksQuantity = new List<int>();

        public override void InitializeController()
        {
            // The guard stops a second call from registering every Messenger listener again, which
            // would run each handler twice per event.
            if (!isInitialized)
            {
                base.InitializeController();

                teamMenuUIController = (TeamMenuUIController)menuUIController;

                teamMenuUIController.Initialize();

                // Listeners are registered by event name and generic signature. OnDestroy removes
                // each one with the same name and type arguments.
                Messenger.AddListener<ButtonHandler, ButtonState>("TeamUnitSortButtonEvent", UnitSortButtonEventHandler);

                Messenger.AddListener<ButtonHandler, ButtonState, int>("TeamSportButtonEvent", SportButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, string>("TeamUnitButtonEvent", UnitButtonEventHandler);

                Messenger.AddListener<ButtonHandler, ButtonState>("TeamUnitDetailButtonEvent", UnitDetailButtonEventHandler);

                Messenger.AddListener<List<int>>("UseBookEvent", UseBookEventHandler);
            }
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("TeamUnitSortButtonEvent", UnitSortButtonEventHandler);

            Messenger.RemoveListener<ButtonHandler, ButtonState, int>("TeamSportButtonEvent", SportButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, string>("TeamUnitButtonEvent", UnitButtonEventHandler);

            Messenger.RemoveListener<ButtonHandler, ButtonState>("TeamUnitDetailButtonEvent", UnitDetailButtonEventHandler);

            Messenger.RemoveListener<List<int>>("UseBookEvent", UseBookEventHandler);
        }

        public void InitializeCharacter(JalnoVik.Character.CharacterController character)
        {
            teamMenuUIController.InitializeAvatar(character);
        }

        public override void ShowMenu()
        {
            base.ShowMenu();
            // Runs after the base ShowMenu so that the UI starts on the sport view each time the
            // menu opens.
            teamMenuUIController.SetTeamMenuSport();
        }

        /// <summary>
        /// Reloads the current sport's units from PlayerData and reapplies the stored sort. If
        /// currentSortType matches none of the three names, as before any sport is picked, the list
        /// keeps the dictionary's enumeration order.
        /// </summary>
        private void RefreshUnitList()
        {
            Dictionary<string, UnitData> unplacedUnitDataDictionary = PlayerData.GetAllUnit(currentSportID);

            currentUnitList = new List<UnitData>();
            foreach (KeyValuePair<string, UnitData> pair in unplacedUnitDataDictionary)
                currentUnitList.Add(pair.Value);
            if (currentSortType == "SortByName")
                currentUnitList.Sort(GetSortType("Name"));
            else if (currentSortType == "SortByLevel")
                currentUnitList.Sort(GetSortType("Level"));
            else if (currentSortType == "SortByRank")
                currentUnitList.Sort(GetSortType("Rank"));
            teamMenuUIController.SetTeamMenuUnit(currentUnitList);
        }

        public override void RefreshMenu()
        {
            // Only the unit-list view is refreshed. In any other view this call does nothing.
            if (teamMenuUIController.currTeamMenu == "UnitList")
            {
                RefreshUnitList();
                // The selection goes back to the sport's equipped unit, not the unit that was
                // being viewed.
                SetUnitDetails(PlayerData.GetEquippedUnit(currentSportID));
            }
        }

        public override void ActivateInput()
        {
            base.ActivateInput();
            teamMenuUIController.ActivateInput();
        }

        public override void DeactivateInput()
        {
            base.DeactivateInput();
            teamMenuUIController.DeactivateInput();
        }

        private void ShowUseBookPopup()
        {
            // A new list is built each time, so book IDs from an earlier sport are never reused.
            usedBooksID = new List<string>();
            for (int i = 0; i < 3; i++)
                usedBooksID.Add(ItemData.GetExpBookID(currentSportID, (BookSize)i));
            PopupDetail popupData = new PopupDetail();
            // An empty message with no confirm action; the third argument re-enables main menu
            // input.
            popupData.SetPopupDetail(string.Empty, null, () => Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput"));
            teamMenuUIController.ShowUseBookPopup(currentUnit, usedBooksID, popupData);

            // Input is turned off after the popup is requested, and the popup's action above turns
            // it back on.
            Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
        }

        /// <summary>
        /// Picking a sport resets the view: the list is rebuilt, sorted by name, the first sort tab
        /// is marked and currentSortType is synced so later refreshes keep name order. The equipped
        /// unit is then shown in the detail panel.
        /// </summary>
        private void SportButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, int sportID)
        {
            if (AcceptInput)
            {
                currentSportID = sportID;
                Dictionary<string, UnitData> unplacedUnitDataDictionary = PlayerData.GetAllUnit(currentSportID);

                currentUnitList = new List<UnitData>();
                foreach (KeyValuePair<string, UnitData> pair in unplacedUnitDataDictionary)
                    currentUnitList.Add(pair.Value);
                currentUnitList.Sort(GetSortType("Name"));

                teamMenuUIController.SetSortTab(0);
                currentSortType = "SortByName";

                teamMenuUIController.SetTeamMenuUnit(currentUnitList);
                SetUnitDetails(PlayerData.GetEquippedUnit(currentSportID));

                // Value1 of the sport's custom description becomes the header text, for example
                // "TEAM > " followed by that name.
                Messenger.Broadcast("ChangeHeaderTextEvent", "TEAM > " + EnumHelper.GetCustomDescription<Sport>((Sport)currentSportID).Value1);
            }
        }

        private void UnitButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, string unitID)
        {
            if (AcceptInput)
            {
                SetUnitDetails(unitID);
            }
        }

        private void UnitSortButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // The sort and the highlighted tab follow the button's GameObject name, so the
                // scene objects must be named exactly as these strings.
                if (buttonObject.name == "SortByName")
                {
                    currentUnitList.Sort(GetSortType("Name"));
                    teamMenuUIController.SetSortTab(0);
                }
                else if (buttonObject.name == "SortByLevel")
                {
                    currentUnitList.Sort(GetSortType("Level"));
                    teamMenuUIController.SetSortTab(1);
                }
                else if (buttonObject.name == "SortByRank")
                {
                    currentUnitList.Sort(GetSortType("Rank"));
                    teamMenuUIController.SetSortTab(2);
                }
                // Stored as given, even for an unknown name. RefreshUnitList only recognises the
                // three names above.
                currentSortType = buttonObject.name;

                teamMenuUIController.SetTeamMenuUnit(currentUnitList);
                // Re-sorting moves the selection back to the sport's equipped unit.
                SetUnitDetails(PlayerData.GetEquippedUnit(currentSportID));
            }
        }

        /// <summary>
        /// Any sortBy value other than "Name" or "Level" falls through to the rank comparer.
        /// </summary>
        private IComparer<UnitData> GetSortType(string sortBy)
        {
            if (sortBy == "Name")
                return new UnitData_SortByName();
            else if (sortBy == "Level")
                return new UnitData_SortByLevel();
            else
                return new UnitData_SortByRank();
        }

        /// <summary>
        /// Finds the unit by a linear ID search and passes its list index to the UI. The ID must be
        /// in currentUnitList: with no match the index stays -1 and the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void SetUnitDetails(string unitID)
        {
            int currUnitIndex = -1;
            for (int i = 0; i < currentUnitList.Count; i++)
            {
                if (currentUnitList[i].UnitID == unitID)
                {
                    currUnitIndex = i;
                    break;
                }
            }
            currentUnit = currentUnitList[currUnitIndex];

            // The assigned flag is true only when this unit is the one equipped for its own sport.
            bool isAssigned = PlayerData.GetEquippedUnit(currentUnit.SportID) == currentUnit.UnitID ? true : false;
            teamMenuUIController.SetUnitDetails(isAssigned, currentUnit, currUnitIndex);
        }

        private void UnitDetailButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                if (buttonObject.name == "AssignButton")
                {
                    // An already equipped unit gets a message instead of a server request.
                    if (PlayerData.GetEquippedUnit(currentUnit.SportID) == currentUnit.UnitID)
                    {
                        ShowCommonPopup(currentUnit.UnitName + " is already assigned to the team.");
                    }
                    else
                    {
                        BsonDocument request = new BsonDocument();
                        request["UnitID"] = currentUnit.UnitID;
                        request["SportID"] = currentUnit.SportID;
                        CyroNix.Networking.HttpNetwork.Post(ServerUrls.GetUrl("/api/unit/assign"), request, AssignUnitDataCallback);
                        // The loading overlay stays up until AssignUnitDataCallback broadcasts
                        // HideLoadingEvent.
                        Messenger.Broadcast<string>("ShowLoadingEvent", "Assigning unit to team...");
                    }

                    Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
                }
                else if (buttonObject.name == "PromoteButton")
                {
                    // The checks run in order: top rank SSS, then max level, then the limit of two
                    // rank-ups, then money. Only the first failing check shows its message.
                    if (currentUnit.Rank == UnitRank.SSS)
                    {
                        ShowCommonPopup(currentUnit.UnitName + " is already at max rank");
                    }
                    else if (currentUnit.Level != currentUnit.MaxLevel)
                    {
                        ShowCommonPopup("Unit needs to be at max level to be promoted");
                    }
                    else if (currentUnit.RankUpCount >= 2)
                    {
                        ShowCommonPopup("This unit cannot be promoted any further");
                    }
                    else if (PlayerData.Money < TransactionCostData.PromoteCost[(int)currentUnit.Rank])
                    {
                        PopupDetail insufficientPopup = new PopupDetail();
                        insufficientPopup.SetPopupDetail("Promote Unit", null, () => Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput"));
                        Messenger.Broadcast<string, PopupDetail>("ShowInsufficientResourcePopupEvent", "Money", insufficientPopup);
                    }
                    else
                    {
                        PopupDetail info = new PopupDetail();
                        // The next rank is found by adding one to the enum's integer value, for
                        // example D to C if the enum is declared in the order used by
                        // CalculateRetireBook. PromoteUnitCallback runs only if the player
                        // confirms.
                        info.SetPopupDetail("Upgrade <color=green>" + currentUnit.UnitName + "</color> rank from [<color=red>" + currentUnit.Rank + "</color>] to [<color=red>" + ((UnitRank)((int)currentUnit.Rank + 1)) + "</color>]", PromoteUnitCallback, () => Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput"), PopupEffect.None);
                        teamMenuUIController.ShowUnitPromotePopup(currentUnit, info);
                    }

                    Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
                }
                else if (buttonObject.name == "RetireButton")
                {
                    // An equipped unit cannot be retired. Because of this, the equipped unit is
                    // still in the list when RefreshMenu reselects it after a retirement.
                    if (PlayerData.GetEquippedUnit(currentUnit.SportID) == currentUnit.UnitID)
                    {
                        ShowCommonPopup(currentUnit.UnitName + " is currently in team");
                    }
                    else if (PlayerData.IsUnitTraining(currentUnit))
                    {
                        ShowCommonPopup(currentUnit.UnitName + " is currently training in Gym");
                    }
                    else if (PlayerData.Money < TransactionCostData.RetireCost[(int)currentUnit.Rank])
                    {
                        PopupDetail insufficientPopup = new PopupDetail();
                        insufficientPopup.SetPopupDetail("Retire Unit", null, () => Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput"));
                        Messenger.Broadcast<string, PopupDetail>("ShowInsufficientResourcePopupEvent", "Money", insufficientPopup);
                    }
                    else
                    {
                        PopupDetail info = new PopupDetail();
                        info.SetPopupDetail("You will retire <color=green>" + currentUnit.UnitName + "</color>[<color=red>" + currentUnit.Rank + "</color>] from " + EnumHelper.GetCustomDescription<Sport>((Sport)currentUnit.SportID).Value1 + " Team", RetireUnitCallback, () => Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput"), PopupEffect.None);
                        teamMenuUIController.ShowUnitRetirePopup(currentUnit, info);
                    }

                    Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
                }
                else if (buttonObject.name == "AttributesButton")
                {
                    PopupDetail description = new PopupDetail();
                    description.SetPopupDetail(EnumHelper.GetCustomDescription<Sport>((Sport)currentUnit.SportID).Value1, null, () => Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput"));
                    // The popup title comes from the unit's sport, but the attribute descriptions
                    // come from currentSportID.
                    teamMenuUIController.ShowAttributesDescriptionPopup((Sport)currentSportID, description);

                    Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
                }
                else if (buttonObject.name == "AddExperienceButton")
                {
                    // No input broadcast is needed here, because ShowUseBookPopup turns main menu
                    // input off itself.
                    ShowUseBookPopup();
                }
            }
        }

        /// <summary>
        /// Runs as the confirm action of the promote popup. It sends only the unit ID.
        /// </summary>
        private void PromoteUnitCallback()
        {
            BsonDocument request = new BsonDocument();
            request["UnitID"] = currentUnit.UnitID;

            CyroNix.Networking.HttpNetwork.Post(ServerUrls.GetUrl("/api/unit/promote"), request, PromoteUnitDataCallback);
            Messenger.Broadcast("ShowLoadingEvent", "Promoting unit...");
        }

        private void PromoteUnitDataCallback(BsonDocument data)
        {
            // Local data changes only when the server reports success. Otherwise the server's
            // ErrorMessage is shown and nothing changes.
            if (data["Result"].AsBoolean)
            {
                PlayerData.Achievement.AddConditionValue("PromoteAthlete", 1);
                // Money is charged at the rank read before PromoteUnit runs, which is the rank the
                // unit is promoted from and the same rank checked in the promote button handler.
                PlayerData.ExpendResources(ResourceType.Money, TransactionCostData.PromoteCost[(int)currentUnit.Rank]);
                PlayerData.PromoteUnit(currentUnit.UnitID, currentUnit.SportID);
                RefreshMenu();
                Messenger.Broadcast("HeaderEvent", "Reset");
                ShowCommonPopup("Promote unit success");
            }
            else
            {
                ShowCommonPopup(data["ErrorMessage"].AsString);
            }
            Messenger.Broadcast("HideLoadingEvent");
            // This keeps input off after the result popup opens. The popup's own action turns it
            // back on.
            Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
        }

        /// <summary>
        /// Runs as the confirm action of the retire popup.
        /// </summary>
        private void RetireUnitCallback()
        {
            BsonDocument request = new BsonDocument();
            request["UnitID"] = currentUnit.UnitID;

            CyroNix.Networking.HttpNetwork.Post(ServerUrls.GetUrl("/api/unit/retire"), request, RetireUnitDataCallback);
            Messenger.Broadcast("ShowLoadingEvent", "Retiring unit...");
        }

        private void RetireUnitDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                // The book reward and the retire cost are both worked out before RetireUnit, while
                // currentUnit still holds the retired unit's rank and level.
                List<int> givenBooksQuantity = CalculateRetireBook(currentUnit);
                for (int i = 0; i < givenBooksQuantity.Count; i++)
                    PlayerData.AddItem(ItemData.GetItemData(ItemData.GetExpBookID(currentUnit.SportID, (BookSize)i)), givenBooksQuantity[i]);

                PlayerData.ExpendResources(ResourceType.Money, TransactionCostData.RetireCost[(int)currentUnit.Rank]);
                PlayerData.RetireUnit(currentUnit.UnitID, currentUnit.SportID);
                RefreshMenu();
                Messenger.Broadcast("HeaderEvent", "Reset");
                ShowCommonPopup("Retire unit success");
            }
            else
            {
                ShowCommonPopup(data["ErrorMessage"].AsString);
            }
            Messenger.Broadcast("HideLoadingEvent");
            Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
        }

        /// <summary>
        /// Works out a score from level and rank as 5 * Level^a + b, then splits it into three book
        /// counts (small, medium, large). Higher scores shift the share toward larger books. For
        /// example, rank E at level 1 gives 5 * 1 + 20 = 25, below 100, so the result is floor(25 *
        /// 10 / 100) = 2 small books and no others. Rank E at level 10 gives about 5 * 16.03 + 20 =
        /// 100.2, so the result is floor(5.01) = 5 small, 5 medium, 0 large.
        /// </summary>
        private List<int> CalculateRetireBook(UnitData unitData)
        {
            double cost;
            double a = 1.0;
            int b = 0;

            switch (unitData.Rank)
            {
                case UnitRank.E:
                    // The float literals are widened to double, so a holds the nearest float value
                    // rather than the exact decimal.
                    a = 1.2050f;
                    b = 20;
                    break;
                case UnitRank.D:
                    a = 1.3120f;
                    b = 45;
                    break;
                case UnitRank.C:
                    a = 1.4550f;
                    b = 145;
                    break;
                case UnitRank.B:
                    a = 1.5645f;
                    b = 395;
                    break;
                case UnitRank.A:
                    a = 1.6356f;
                    b = 995;
                    break;
                case UnitRank.S:
                    a = 1.73188f;
                    b = 1995;
                    break;
                case UnitRank.SS:
                    a = 1.77627f;
                    b = 3995;
                    break;
                case UnitRank.SSS:
                    a = 1.82178f;
                    b = 9995;
                    break;
                default:
                    // A rank not listed keeps a = 1 and b = 0, so the score is just 5 * Level.
                    break;
            }

            cost = (5 * Math.Pow(unitData.Level, a) + b);

            List<int> returnValue = new List<int>();
            if (cost < 100)
            {
                // Each count is floored, so a fractional share is dropped. A score under 10 gives
                // zero books of every size.
                returnValue.Add((int)Math.Floor((cost * 10) / 100));
                returnValue.Add(0);
                returnValue.Add(0);
            }
            else if (cost < 500)
            {
                returnValue.Add((int)Math.Floor((cost * 5) / 100));
                returnValue.Add((int)Math.Floor((cost * 5) / 100));
                returnValue.Add(0);
            }
            else if (cost < 1667)
            {
                returnValue.Add((int)Math.Floor((cost * 2) / 100));
                returnValue.Add((int)Math.Floor((cost * 4) / 100));
                returnValue.Add((int)Math.Floor((cost * 4) / 100));
            }
            else if (cost < 6250)
            {
                returnValue.Add((int)Math.Floor((cost * 1) / 100));
                returnValue.Add((int)Math.Floor((cost * 3) / 100));
                returnValue.Add((int)Math.Floor((cost * 6) / 100));
            }
            else
            {
                returnValue.Add(0);
                returnValue.Add((int)Math.Floor((cost * 2) / 100));
                returnValue.Add((int)Math.Floor((cost * 8) / 100));
            }

            return returnValue;
        }

        /// <summary>
        /// Receives the chosen quantities in BookSize order and keeps them in a field, because
        /// UseBookDataCallback reads them from there rather than from the server reply. The list
        /// must have at least three entries.
        /// </summary>
        private void UseBookEventHandler(List<int> _usedBooksQuantity)
        {
            usedBooksQuantity = _usedBooksQuantity;

            BsonDocument request = new BsonDocument();
            request["UnitID"] = currentUnit.UnitID;
            request["SmallBookQuantity"] = usedBooksQuantity[0];
            request["MediumBookQuantity"] = usedBooksQuantity[1];
            request["LargeBookQuantity"] = usedBooksQuantity[2];

            CyroNix.Networking.HttpNetwork.Post(ServerUrls.GetUrl("/api/unit/use-exp-book"), request, UseBookDataCallback);
            Messenger.Broadcast("ShowLoadingEvent", "Reading book");
        }

        private void UseBookDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                // Experience per book is 50 small, 200 medium and 500 large. For example, 2 small
                // and 1 large give 100 + 500 = 600.
                int totalEXP = 0;
                totalEXP += 50 * usedBooksQuantity[0];
                totalEXP += 200 * usedBooksQuantity[1];
                totalEXP += 500 * usedBooksQuantity[2];

                PlayerData.AddExperienceUnit(currentUnit.UnitID, currentUnit.SportID, totalEXP);
                // The list is rebuilt with the new experience, and the same unit is then
                // reselected by ID, not the equipped unit as in RefreshMenu.
                RefreshUnitList();
                SetUnitDetails(currentUnit.UnitID);
                // Items are consumed by pairing usedBooksID from ShowUseBookPopup with the
                // quantities from UseBookEventHandler, index by index.
                for (int i = 0; i < usedBooksID.Count; i++)
                    PlayerData.UseConsumableItem(usedBooksID[i], usedBooksQuantity[i]);
                PlayerData.Achievement.AddConditionValue("ConsumeBook", usedBooksQuantity[0] + usedBooksQuantity[1] + usedBooksQuantity[2]);

                AudioManager.PlaySFX("ExpBook");

                PopupDetail newPopup = new PopupDetail();
                // Both success and failure reopen the use-book popup when this message's action
                // runs, so the player can keep using books.
                newPopup.SetPopupDetail("Reading books success", null, () => ShowUseBookPopup());

                Messenger.Broadcast("ShowPopupEvent", newPopup);
            }
            else
            {
                PopupDetail newPopup = new PopupDetail();
                newPopup.SetPopupDetail(data["ErrorMessage"].AsString, null, () => ShowUseBookPopup());

                Messenger.Broadcast("ShowPopupEvent", newPopup);
            }
            Messenger.Broadcast("HideLoadingEvent");
        }

        private void AssignUnitDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                JalnoVik.Data.PlayerData.EquipUnit(currentUnit.UnitID, currentUnit.SportID);
                RefreshMenu();
                // On success, input is re-enabled directly because no popup is shown. On failure,
                // the error popup's action does it instead.
                Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
            }
            else
            {
                ShowCommonPopup(data["ErrorMessage"].AsString);
                Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
            }
            Messenger.Broadcast("HideLoadingEvent");
        }

        /// <summary>
        /// Shows a message whose action re-enables main menu input. Callers that show it also turn
        /// input off so that only the popup responds.
        /// </summary>
        private void ShowCommonPopup(string message)
        {
            PopupDetail newPopup = new PopupDetail();
            newPopup.SetPopupDetail(message, null, () => Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput"));
            Messenger.Broadcast("ShowPopupEvent", newPopup);
        }
    }
}
