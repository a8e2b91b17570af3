/*
 * Shows a waiting message naming the challenged friend and lets the player withdraw the challenge.
 * Pressing cancel hides the popup, posts the stored challenge ID to the challenge cancel endpoint
 * and locks main menu input. CancelChallengeRequestCallback then either broadcasts the cancel as a
 * ChallengeEvent or shows an error popup that unlocks input.
 */
using UnityEngine;

using TMPro;

using MongoDB.Bson;

using Assets.Script.JalnoVik;

using JalnoVik.Data;
using CyroNix.Networking;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Challenge
{
    public class WaitOpponentPopup : BasePopupPanel
    {
        /// <summary>
        /// Kept from ShowPopup so the cancel request can name the challenge; it is replaced only
        /// when a new popup is shown.
        /// </summary>
        private int challengeID;

        public void ShowPopup(PopupDetail _popupDetail, int challengeID, string friendID)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                this.challengeID = challengeID;
                // The friend is looked up in PlayerData by ID and its Username is read, so the ID
                // must be in the player's friend data when this is called.
                popupTextMessage.text = "Wait for " + PlayerData.GetFriendData(friendID).Username + " to accept";
                gameObject.SetActive(true);
                DoShowEffect(ActivatePopup);
            }
        }

        /// <summary>
        /// Only the cancel button is handled; other buttons, and any press while the popup is
        /// inactive, do nothing.
        /// </summary>
        protected override void PopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (isPopupActive)
            {
                if (buttonObject == cancelButton)
                {
                    DeactivatePopup();
                    if (isCancelEffect)
                    {
                        // With a hide effect, the object is disabled in the effect's callback;
                        // without one, it is disabled at once.
                        DoHideEffect(() => { gameObject.SetActive(false); });
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                    BsonDocument data = new BsonDocument();
                    data["ChallengeID"] = challengeID;
                    HttpNetwork.Post(ServerUrls.GetUrl("/api/challenge/cancel"), data, CancelChallengeRequestCallback);

                    Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
                    // Both callbacks are cleared without being called, so whoever opened this
                    // popup is not notified of the cancel through them.
                    popupDetail.successCallback = null;
                    popupDetail.cancelCallback = null;
                }
            }
        }

        /// <summary>
        /// On success the cancel is broadcast as a ChallengeEvent. On failure the error popup's
        /// cancel callback restores the main menu input that was locked when cancel was pressed.
        /// Expects "Result" and, on failure, may hold "ErrorMessage"; without it the popup says
        /// "Network Error".
        /// </summary>
        private void CancelChallengeRequestCallback(BsonDocument data)
        {
            Debug.Log("cancel challenge callback " + data.ToString());
            if (data["Result"].AsBoolean == true)
            {
                Messenger.Broadcast<string, BsonDocument>("ChallengeEvent", "Cancel", data);
            }
            else
            {
                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error", null, delegate ()
                {
                    Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
                }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast("ShowPopupEvent", popupDetail);
            }

        }
    }
}
