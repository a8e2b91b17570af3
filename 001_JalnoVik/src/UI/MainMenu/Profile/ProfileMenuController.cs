/*
 * Drives the profile menu. On first initialization it binds the ProfileMenuUIController and
 * subscribes to button and avatar-change messages. Named buttons are routed to tabs, and input
 * toggles are forwarded to every tab. Hiding the menu, when the avatar changed or an earlier save
 * is still pending, first posts the avatar to the server and hides only after a successful reply.
 * A failed save shows an error popup and leaves the menu open with the pending flag set, so the
 * next hide retries.
 */
using UnityEngine;
using CyroNix.UI;
using CyroNix.Utility;
using CyroNix.Networking;
using JalnoVik.Character;
using JalnoVik.Data;
using MongoDB.Bson;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ProfileMenuController : BaseMenuController
    {
        private ProfileMenuUIController profileMenuUIController;
        /// <summary>
        /// Set when a save starts and cleared only on success. This is needed because IsDataChanged
        /// has already written the avatar into PlayerData, and it returns false on a retry.
        /// </summary>
        private bool avatarSavePending;


        #region OVERRIDE_METHOD
        public override void InitializeController()
        {
            // Runs only while isInitialized is false. The "as" cast leaves profileMenuUIController
            // null if menuUIController is of another type, in which case the call to Initialize
            // throws.
            if (!isInitialized)
            {
                base.InitializeController();
                profileMenuUIController = menuUIController as ProfileMenuUIController;
                profileMenuUIController.Initialize();
                Messenger.AddListener<ButtonHandler, ButtonState>("ProfileMenuButtonEvent", ProfileButtonEventHandler);
                Messenger.AddListener<string>("ChangeAvatarEvent", ChangeAvatarEventHandler);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ProfileMenuButtonEvent", ProfileButtonEventHandler);
            Messenger.RemoveListener<string>("ChangeAvatarEvent", ChangeAvatarEventHandler);
        }

        public void InitializeCharacter(JalnoVik.Character.CharacterController character)
        {
            // Depends on profileMenuUIController, so it must be called after InitializeController.
            profileMenuUIController.InitializeAvatar(character);
        }

        /// <summary>
        /// Dispatches on the GameObject name, which must match exactly. The first argument is the
        /// tab (0 profile, 1 avatar, 2 trophy, 3 mail, 4 inventory), and the second is the avatar
        /// slot (0 head, 1 body, 2 pants). AvatarButton opens the head slot. Everything is ignored
        /// while AcceptInput is false.
        /// </summary>
        private void ProfileButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                if (buttonObject.name == "HeadButton")
                {
                    profileMenuUIController.SetProfileTab(1, 0);
                }
                else if (buttonObject.name == "BodyButton")
                {
                    profileMenuUIController.SetProfileTab(1, 1);
                }
                else if (buttonObject.name == "PantsButton")
                {
                    profileMenuUIController.SetProfileTab(1, 2);
                }
                else if (buttonObject.name == "ProfileButton")
                {
                    profileMenuUIController.SetProfileTab(0);
                }
                else if (buttonObject.name == "AvatarButton")
                {
                    profileMenuUIController.SetProfileTab(1, 0);
                }
                else if (buttonObject.name == "TrophyButton")
                {
                    profileMenuUIController.SetProfileTab(2);
                }
                else if (buttonObject.name == "MailButton")
                {
                    profileMenuUIController.SetProfileTab(3);
                }
                else if (buttonObject.name == "InventoryButton")
                {
                    profileMenuUIController.SetProfileTab(4);
                }
            }
        }

        private void ChangeAvatarEventHandler(string avatarID)
        {
            profileMenuUIController.ChangeAvatar(avatarID);
        }

        public override void ActivateInput()
        {
            base.ActivateInput();
            profileMenuUIController.ActivateTabInput();
        }

        public override void DeactivateInput()
        {
            base.DeactivateInput();
            profileMenuUIController.DeactivateTabInput();
        }

        public override void ShowMenu()
        {
            base.ShowMenu();
        }

        public override void HideMenu()
        {
            // IsDataChanged runs first and, when it finds a difference, writes the working avatar
            // into PlayerData; avatarSavePending covers a retry after a failed save.
            if (profileMenuUIController.IsDataChanged() || avatarSavePending)
            {
                UpdateAvatarData();
            }
            else
            {
                profileMenuUIController.HideMenu();
            }
        }

        private void UpdateAvatarData()
        {
            avatarSavePending = true;
            // The loading overlay is hidden again in ManageAvatarDataCallback.
            Messenger.Broadcast<string>("ShowLoadingEvent", "Saving data");
            BsonDocument data = new BsonDocument();
            // The payload is read from PlayerData, which IsDataChanged has already updated with
            // the edited avatar.
            data["Head"] = PlayerData.PlayerAvatar.HeadAvatar;
            data["Body"] = PlayerData.PlayerAvatar.BodyAvatar;
            data["Pants"] = PlayerData.PlayerAvatar.PantsAvatar;
            data["Accessory"] = PlayerData.PlayerAvatar.AccessoryAvatar;

            // On a successful reply, ManageAvatarDataCallback finishes hiding the menu.
            HttpNetwork.Post(ServerUrls.GetUrl("/api/avatar"), data, ManageAvatarDataCallback);
        }

        private void ManageAvatarDataCallback(BsonDocument data)
        {
            Messenger.Broadcast("HideLoadingEvent");
            // The reply is expected to hold a boolean "Result" and, on failure, a string
            // "ErrorMessage".
            if (data["Result"].AsBoolean)
            {
                avatarSavePending = false;
                profileMenuUIController.HideMenu();
            }
            else
            {
                // Main menu input is turned off while the error popup is open, and the delegate
                // given to the popup broadcasts ActivateMainMenuInput to restore it.
                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, delegate { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
        }
        #endregion
    }
}
