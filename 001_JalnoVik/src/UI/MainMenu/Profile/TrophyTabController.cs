/*
 * Drives the profile's trophy tab: it listens for box taps, menu button taps and the change and
 * claim picks, keeps the selected box and a pending trophy ID, and posts claim and equip requests
 * to the server. Tapping a box stores it and highlights it. "ChangeButton" opens the change popup
 * seeded with that box's trophy ID; a ChangeTrophyBox event replaces the ID, and confirming the
 * popup runs EquipTrophyCallback. "ClaimButton" opens the claim popup, and a ClaimTrophyBox event
 * posts the claim. Main menu input is turned off while popups are open and turned back on by each
 * close or result path.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;
using MongoDB.Bson;
using CyroNix.Networking;
using JalnoVik.Data;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class TrophyTabController : BaseTabController
    {
        //UI
        TrophyTabUIController trophyTabUIController;

        /// <summary>
        /// Set only by TrophyButtonEventHandler; the change flow and the equip callbacks read its
        /// TrophyID and boxIndex.
        /// </summary>
        CommonTrophyBox selectedBox;
        /// <summary>
        /// Trophy ID the selected slot would hold after a change; it starts as the slot's current
        /// ID and is replaced when a ChangeTrophyBox is picked.
        /// </summary>
        string changedTrophyID;
        /// <summary>
        /// Detail of the trophy whose claim request is in flight, kept so the callback can record
        /// it and show its result.
        /// </summary>
        TrophyDetail claimedTrophyDetail;

        /// <summary>
        /// Runs once, guarded by isInitialized: it casts the inherited tabUIController, sets up its
        /// popup buttons and registers the four listeners that OnDestroy removes.
        /// </summary>
        public override void InitializeController()
        {
            if (!isInitialized)
            {
                base.InitializeController();

                trophyTabUIController = tabUIController as TrophyTabUIController;
                trophyTabUIController.Initialize();

                Messenger.AddListener<ButtonHandler, ButtonState, CommonTrophyBox>("TrophyBoxButtonEvent", TrophyButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("TrophyMenuButtonEvent", TrophyMenuButtonEventHandler);
                Messenger.AddListener<ClaimTrophyBox>("ClaimTrophyButtonEvent", ClaimTrophyButtonEventHandler);
                Messenger.AddListener<ChangeTrophyBox>("ChangeTrophyButtonEvent", ChangeTrophyButtonEventHandler);
            }
        }

        /// <summary>
        /// Removes each listener with the same event name and type parameters used when adding it.
        /// </summary>
        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState, CommonTrophyBox>("TrophyBoxButtonEvent", TrophyButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("TrophyMenuButtonEvent", TrophyMenuButtonEventHandler);
            Messenger.RemoveListener<ClaimTrophyBox>("ClaimTrophyButtonEvent", ClaimTrophyButtonEventHandler);
            Messenger.RemoveListener<ChangeTrophyBox>("ChangeTrophyButtonEvent", ChangeTrophyButtonEventHandler);
        }

        public override void ShowMenu()
        {
            Debug.Log(trophyTabUIController.gameObject.name);
            trophyTabUIController.ShowMenu();
        }

        void TrophyButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, CommonTrophyBox trophyBox)
        {
            // Taps are ignored while AcceptInput is false.
            if (AcceptInput)
            {
                selectedBox = trophyBox;
                trophyTabUIController.SetSelectedBox(selectedBox.boxIndex);
            }
        }

        void TrophyMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // Buttons are told apart by GameObject name; any other name opens no popup but
                // still deactivates main menu input below.
                if (buttonObject.name == "ChangeButton")
                {
                    PopupDetail popupDetail = new PopupDetail();
                    // Confirming the change popup runs EquipTrophyCallback; closing it reactivates
                    // main menu input.
                    popupDetail.SetPopupDetail(string.Empty, EquipTrophyCallback, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);

                    // Seeding with the current ID means confirming without picking another trophy
                    // sends no request.
                    changedTrophyID = selectedBox.TrophyID;
                    trophyTabUIController.ShowChangeTrophyPopup(popupDetail);
                }
                else if (buttonObject.name == "ClaimButton")
                {
                    PopupDetail popupDetail = new PopupDetail();
                    // This popup has no confirm callback; claiming goes through
                    // ClaimTrophyButtonEvent instead.
                    popupDetail.SetPopupDetail(string.Empty, null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);

                    trophyTabUIController.ShowClaimTrophyPopup(popupDetail);
                }

                // Input stays off until a popup's close callback or a request callback turns it
                // back on.
                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
            }
        }

        #region Claim Trophy Functions

        /// <summary>
        /// Posts the claim with the trophy's ID and stores its detail for ClaimTrophyDataCallback.
        /// The loading message stays until that callback hides it.
        /// </summary>
        void ClaimTrophyButtonEventHandler(ClaimTrophyBox trophyBox)
        {
            BsonDocument request = new BsonDocument();
            request["TrophyID"] = trophyBox.TrophyDetail.trophyID;
            HttpNetwork.Post(ServerUrls.GetUrl("/api/trophy/claim"), request, ClaimTrophyDataCallback);

            claimedTrophyDetail = trophyBox.TrophyDetail;
            Messenger.Broadcast<string>("ShowLoadingEvent", "Claiming trophy");
        }

        /// <summary>
        /// Expects a Result boolean. On success, the trophy is recorded as claimed and the result
        /// popup is shown. Otherwise, the server's ErrorMessage appears in a popup that reactivates
        /// main menu input on close. Loading is hidden in both cases.
        /// </summary>
        private void ClaimTrophyDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                PlayerData.Achievement.AddClaimedTrophy(claimedTrophyDetail.trophyID);
                trophyTabUIController.ShowClaimTrophyResultPopup(claimedTrophyDetail);
            }
            else
            {
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            Messenger.Broadcast("HideLoadingEvent");
        }

        #endregion

        #region Change Trophy Functions

        /// <summary>
        /// Only records the picked trophy; nothing is sent until the change popup is confirmed.
        /// </summary>
        void ChangeTrophyButtonEventHandler(ChangeTrophyBox trophyBox)
        {
            changedTrophyID = trophyBox.TrophyDetail.trophyID;
        }

        /// <summary>
        /// Example: slot 2 holds trophy A and B is picked, so a request with TrophyIndex 2 and
        /// TrophyID B is posted. If A is still the pending ID, no request is made and input is
        /// reactivated directly.
        /// </summary>
        void EquipTrophyCallback()
        {
            if(changedTrophyID != selectedBox.TrophyID)
            {
                BsonDocument request = new BsonDocument();
                request["TrophyIndex"] = selectedBox.boxIndex;
                request["TrophyID"] = changedTrophyID;
                HttpNetwork.Post(ServerUrls.GetUrl("/api/trophy/equip"), request, EquipTrophyDataCallback);

                Messenger.Broadcast<string>("ShowLoadingEvent", "Equipping Trophy");
            }
            else
            {
                Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
            }
        }

        /// <summary>
        /// On success, the local equipped list is updated and ShowMenu rebuilds the boxes and
        /// highlights box 0, while selectedBox is left unchanged. On failure, the error popup
        /// reactivates input when closed.
        /// </summary>
        private void EquipTrophyDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                PlayerData.Achievement.ChangeTrophy(selectedBox.boxIndex, changedTrophyID);
                ShowMenu();

                Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
            }
            else
            {
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            Messenger.Broadcast("HideLoadingEvent");
        }

        #endregion
    }
}
