/*
 * Collects a new player's registration choices (nation, gender, skin, hair, clothes and team name)
 * from messenger events, and passes each choice to RegisterSceneUIController for display. On
 * confirm, it posts the choices to the account register endpoint. Every button handler stores the
 * pressed button's objectID as the choice. Success stores the token and player data, marks the
 * player logged in and loads the main menu. Failure shows an error popup whose closing reloads the
 * loading scene.
 */
using UnityEngine;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using CyroNix.Networking;
using MongoDB.Bson;
using JalnoVik.Data;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.Register
{
    public class RegisterSceneController : MonoBehaviour
    {
        [SerializeField] private RegisterSceneUIController registerSceneUIController;

        /// <summary>
        /// Sent as the nationality when no flag is pressed. The other indices default to 0, and
        /// username stays null until the text field reports.
        /// </summary>
        private CountryCode selectedCountry = CountryCode.Indonesia;
        private int selectedGender;
        private int selectedSkinColor;
        private int selectedHair;
        private int selectedClothes;
        private string username;

        private void Start()
        {
            // The UI is initialised and the avatar set up before any subscription, so no handler
            // runs against an avatar that is not ready.
            registerSceneUIController.Initialize();
            registerSceneUIController.SetupAvatar();

            // The event names must match the eventName set on the scene's buttons. Each
            // subscription here is mirrored in OnDestroy with the same type arguments.
            Messenger.AddListener<ButtonHandler, ButtonState>("FlagButtonEvent", FlagButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("NextButtonEvent", NextButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("GenderButtonEvent", GenderButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("SkinColorEvent", SkinColorEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("HairButtonEvent", HairButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("ClothesButtonEvent", ClothesButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("ConfirmButtonEvent", ConfirmButtonEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("BackButtonEvent", BackButtonEventHandler);
            Messenger.AddListener<TextFieldHandler>("UsernameEvent", UsernameEventHandler);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("FlagButtonEvent", FlagButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("NextButtonEvent", NextButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("GenderButtonEvent", GenderButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("SkinColorEvent", SkinColorEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("HairButtonEvent", HairButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ClothesButtonEvent", ClothesButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ConfirmButtonEvent", ConfirmButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("BackButtonEvent", BackButtonEventHandler);
            Messenger.RemoveListener<TextFieldHandler>("UsernameEvent", UsernameEventHandler);
        }

        private void FlagButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // Flag buttons carry their CountryCode as objectID, the value Test.ResetLayer writes
            // from each flag's name.
            selectedCountry = (CountryCode)buttonObject.objectID;
            registerSceneUIController.SetSelectedNation(buttonObject.gameObject, selectedCountry);
        }

        private void NextButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // The UI controller moves to page 2 only when the team name text is not empty.
            // Otherwise it shows an error popup.
            registerSceneUIController.ShowPage(2);
        }

        private void GenderButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // In the UI controller, 0 shows the male avatar and any other value shows the female
            // one.
            selectedGender = buttonObject.objectID;
            registerSceneUIController.SetSelectedGender(buttonObject.transform.position, selectedGender);
        }

        private void SkinColorEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            selectedSkinColor = buttonObject.objectID;
            registerSceneUIController.SetSelectedSkinColor(buttonObject.transform.position, selectedSkinColor);
        }

        private void HairButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            selectedHair = buttonObject.objectID;
            registerSceneUIController.SetSelectedHair(buttonObject.transform.position, selectedHair);
        }

        private void ClothesButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            selectedClothes = buttonObject.objectID;
            registerSceneUIController.SetSelectedClothes(buttonObject.transform.position, selectedClothes);
        }

        /// <summary>
        /// Only the latest reported text is kept. It is sent as Username on confirm.
        /// </summary>
        private void UsernameEventHandler(TextFieldHandler textFieldObject)
        {
            username = textFieldObject.Text;
        }

        private void BackButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            registerSceneUIController.ShowPage(1);
        }

        private void ConfirmButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // ShowLoading deactivates both panels, which blocks further input while the request is
            // pending.
            registerSceneUIController.ShowLoading();

            // All the picks gathered by the handlers above are sent together in one request, using
            // the integer indices as stored.
            BsonDocument doc = new BsonDocument();
            doc["Username"] = username;
            doc["Nationality"] = (int)selectedCountry;
            doc["Gender"] = selectedGender;
            doc["AvatarSkin"] = selectedSkinColor;
            doc["AvatarHead"] = selectedHair;
            doc["AvatarBody"] = selectedClothes;
            doc["LoginMethod"] = RelogData.LoginMethod;
            // The "DalvevanID" login method sends the account service's ID as LoginID, not the
            // stored e-mail the other methods send.
            if (RelogData.LoginMethod == "DalvevanID")
                doc["LoginID"] = RelogData.DalvevanID;
            else
                doc["LoginID"] = RelogData.LoginID;
            doc["SessionID"] = RelogData.sessionID;
            // RegisterCallback receives the response document.
            HttpNetwork.Post(ServerUrls.GetUrl("/api/account/register"), doc, RegisterCallback);
        }

        private void RegisterCallback(BsonDocument data)
        {
            // The response is expected to carry a boolean Result.
            if (data["Result"].AsBoolean)
            {
                // The token is set first, so requests made after this call carry it.
                HttpNetwork.SetToken(data["Token"].AsString);
                PlayerData.SetupPlayerData(data);
                RelogData.IsLogin = true;
                SceneController.LoadScene("MainMenuScene");
            }
            else
            {
                string message = string.Empty;
                // Without an ErrorMessage field, the popup shows "Network Error".
                if (data.Contains("ErrorMessage"))
                    message = data["ErrorMessage"].AsString;
                else
                    message = "Network Error";

                registerSceneUIController.ShowErrorPopup(message);
            }
        }
    }
}
