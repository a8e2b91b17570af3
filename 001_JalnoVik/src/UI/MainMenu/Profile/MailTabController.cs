/*
 * Runs the mail tab. It fetches the mail list from the server, lets the player claim one mail or
 * all of them, and applies the claimed rewards locally. ShowMenu blocks input and sends a GET to
 * /api/mail/check, and the callback parses the result into listOfMail, reopens input and hands the
 * list to the UI controller. A claim stores the mails it covers in claimedMail, locks the scroll
 * view and main menu, and posts to the server. ClaimMailDataCallback then merges the attachments
 * and shows them in a popup whose callback grants them, removes the mails and fetches the list
 * again.
 */
using CyroNix;
using CyroNix.Networking;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using Assets.Script.JalnoVik;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class MailTabController : BaseTabController
    {
        /// <summary>
        /// Set from tabUIController in InitializeController, and every other method depends on it,
        /// so InitializeController must run before ShowMenu or any button event.
        /// </summary>
        private MailTabUIController mailTabUIController = null;

        [SerializeField]
        private ScrollViewHandler mailBoxScrollView = null;

        /// <summary>
        /// The last list fetched from the server; each successful check replaces it rather than
        /// merging into it, and claim all reads it.
        /// </summary>
        private List<MailData> listOfMail = null;

        /// <summary>
        /// Holds the mails covered by the request in flight, which ClaimMailDataCallback reads when
        /// the server answers: one element for a single claim, or a snapshot of listOfMail for
        /// claim all.
        /// </summary>
        private List<MailData> claimedMail = null;

        public override void InitializeController()
        {
            // The guard makes the listeners register only once; OnDestroy removes the same pair.
            if (!isInitialized)
            {
                base.InitializeController();

                mailTabUIController = tabUIController as MailTabUIController;
                mailTabUIController.Initialize();

                Messenger.AddListener<ButtonHandler, ButtonState, MailBox>("ClaimMailButtonEvent", ClaimMailButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("MailTabButtonEvent", MailTabButtonEventHandler);
            }
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState, MailBox>("ClaimMailButtonEvent", ClaimMailButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("MailTabButtonEvent", MailTabButtonEventHandler);
        }

        public override void ShowMenu()
        {
            // Input stays off until CheckMailDataCallback answers, whether it succeeds or fails,
            // so no claim can be made against a list that is still loading.
            DeactivateInput();
            CheckMail();
        }

        private void CheckMail()
        {
            HttpNetwork.Get(ServerUrls.GetUrl("/api/mail/check"), CheckMailDataCallback);
        }

        private void ClaimMailButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, MailBox mailBox)
        {
            if (AcceptInput)
            {
                // Only the tapped mail is claimed, and its MailID is the only field the claim
                // request carries.
                claimedMail = new List<MailData>() { (mailBox.MailData) };

                // The scroll view, main-menu input and loading indicator are locked here and
                // released in ClaimMailDataCallback or in its popup callbacks.
                mailBoxScrollView.DeactivateObject();

                BsonDocument content = new BsonDocument();
                content["MailID"] = claimedMail[0].MailID;
                HttpNetwork.Post(ServerUrls.GetUrl("/api/mail/claim"), content, ClaimMailDataCallback);
                Messenger.Broadcast<String>("MainMenuEvent", "DeactivateMainMenuInput");
                Messenger.Broadcast<String>("ShowLoadingEvent", "Claiming Mail");
            }
        }

        private void MailTabButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // Buttons are told apart by their GameObject name, so renaming either object in
                // the scene stops its action from running.
                if (buttonObject.name == "ClaimAllButton")
                {
                    mailBoxScrollView.DeactivateObject();
                    // Copied element by element, so a later check that replaces listOfMail does
                    // not change which mails this claim covers.
                    claimedMail = new List<MailData>();
                    for (int i = 0; i < listOfMail.Count; i++)
                    {
                        claimedMail.Add(listOfMail[i]);
                    }
                    // The claim-all body names no mail; claimedMail is used only to build the
                    // local reward popup.
                    BsonDocument content = new BsonDocument();
                    HttpNetwork.Post(ServerUrls.GetUrl("/api/mail/claim-all"), content, ClaimMailDataCallback);
                    Messenger.Broadcast<String>("MainMenuEvent", "DeactivateMainMenuInput");
                    Messenger.Broadcast<String>("ShowLoadingEvent", "Claiming Mail");
                }
                else if (buttonObject.name == "RetrieveButton")
                {
                    // A retry hides the error notice and repeats the same locked check that
                    // ShowMenu makes.
                    mailTabUIController.HideRetrieveNotification();
                    DeactivateInput();
                    CheckMail();
                }
            }
        }

        private void CheckMailDataCallback(BsonDocument data)
        {
            // On failure, the response's error text goes to the retrieve notification and input is
            // reopened so the player can retry.
            if (data["Result"].AsBoolean)
            {
                // Each entry is parsed into a new MailData in server order, which is also the
                // order of the boxes on screen.
                BsonArray dataY = data["MailData"].AsBsonArray;
                listOfMail = new List<MailData>();
                for (int i = 0; i < dataY.Count; i++)
                {
                    var mailData = new MailData();
                    mailData.SetMailData(dataY[i].AsBsonDocument);
                    listOfMail.Add(mailData);
                }
                ActivateInput();
                mailTabUIController.ShowMenu(listOfMail);
                mailTabUIController.HideRetrieveNotification();
            }
            else
            {
                mailTabUIController.ShowRetrieveMailNotification(data["ErrorMessage"].AsString);
                ActivateInput();
            }
        }

        private void ClaimMailDataCallback(BsonDocument data)
        {
            if (data["Result"].AsBoolean)
            {
                // Merges the attachments of all claimed mails. Energy, Money and Diamond each
                // collapse into one entry, items collapse by AttachmentID, and every other type,
                // such as Avatar, is appended as it is. For example, two mails that each carry 100
                // Money and one of item A give Money 200 and item A with value 2.
                List<MailAttachment> tempMailAttachment = new List<MailAttachment>();
                // -1 means that currency has no entry yet: the first one found is added and its
                // index kept, and later amounts are summed into it with AddValue.
                int energyIndex = -1, moneyIndex = -1, diamondIndex = -1;
                for (int i = 0; i < claimedMail.Count; i++)
                {
                    for (int j = 0; j < claimedMail[i].MailAttachment.Count; j++)
                    {
                        if (claimedMail[i].MailAttachment[j].AttachmentType == "Energy")
                        {
                            if (energyIndex == -1)
                            {
                                energyIndex = tempMailAttachment.Count;
                                tempMailAttachment.Add(claimedMail[i].MailAttachment[j]);
                            }
                            else
                            {
                                tempMailAttachment[energyIndex].AddValue(claimedMail[i].MailAttachment[j].AttachmentValue);
                            }
                        }
                        else if (claimedMail[i].MailAttachment[j].AttachmentType == "Money")
                        {
                            if (moneyIndex == -1)
                            {
                                moneyIndex = tempMailAttachment.Count;
                                tempMailAttachment.Add(claimedMail[i].MailAttachment[j]);
                            }
                            else
                            {
                                tempMailAttachment[moneyIndex].AddValue(claimedMail[i].MailAttachment[j].AttachmentValue);
                            }
                        }
                        else if (claimedMail[i].MailAttachment[j].AttachmentType == "Diamond")
                        {
                            if (diamondIndex == -1)
                            {
                                diamondIndex = tempMailAttachment.Count;
                                tempMailAttachment.Add(claimedMail[i].MailAttachment[j]);
                            }
                            else
                            {
                                tempMailAttachment[diamondIndex].AddValue(claimedMail[i].MailAttachment[j].AttachmentValue);
                            }
                        }
                        else if (claimedMail[i].MailAttachment[j].AttachmentType == "Item")
                        {
                            bool isAttachmentExist = false;
                            for (int k = 0; k < tempMailAttachment.Count; k++)
                            {
                                if (claimedMail[i].MailAttachment[j].AttachmentID == tempMailAttachment[k].AttachmentID)
                                {
                                    isAttachmentExist = true;
                                    tempMailAttachment[k].AddValue(claimedMail[i].MailAttachment[j].AttachmentValue);
                                    break;
                                }
                            }
                            if (!isAttachmentExist)
                            {
                                tempMailAttachment.Add(claimedMail[i].MailAttachment[j]);
                            }
                        }
                        else
                        {
                            tempMailAttachment.Add(claimedMail[i].MailAttachment[j]);
                        }
                    }
                }

                // A claim covering anything other than exactly one mail gets the fixed title
                // "Claimed all Mail", and a single mail uses its own message. This means claim all
                // with one mail in the list shows that mail's message. The two branches differ
                // only in this title.
                if (claimedMail.Count != 1)
                {
                    var popupDetail = new PopupDetail();
                    popupDetail.SetPopupDetail("Claimed all Mail", null, () =>
                    {
                        // Rewards are granted only when this popup callback runs, not when the
                        // server replies; each merged entry maps to one PlayerData call chosen by
                        // its type.
                        for (int i = 0; i < tempMailAttachment.Count; i++)
                        {
                            if (tempMailAttachment[i].AttachmentType == "Energy")
                            {
                                PlayerData.AddResources(ResourceType.Energy, tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Money")
                            {
                                PlayerData.AddResources(ResourceType.Money, tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Diamond")
                            {
                                PlayerData.AddResources(ResourceType.Diamond, tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Item")
                            {
                                PlayerData.AddItem(ItemData.GetItemData(tempMailAttachment[i].AttachmentID), tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Avatar")
                            {
                                PlayerData.AddAvatar(tempMailAttachment[i].AttachmentID);
                            }
                        }

                        // The local mails are removed and the list is fetched again before the
                        // scroll view, header and main-menu input are released.
                        PlayerData.RemoveMail(claimedMail);
                        ShowMenu();

                        mailBoxScrollView.ActivateObject();
                        Messenger.Broadcast<String>("HeaderEvent", "Reset");
                        Messenger.Broadcast<String>("MainMenuEvent", "ActivateMainMenuInput");
                    }, PopupEffect.Elastic, PopupEffect.Elastic);
                    mailTabUIController.ShowClaimMailPopup(popupDetail, tempMailAttachment);
                }
                else
                {
                    var popupDetail = new PopupDetail();
                    popupDetail.SetPopupDetail(claimedMail[0].MailMessage, null, () =>
                    {
                        for (int i = 0; i < tempMailAttachment.Count; i++)
                        {
                            if (tempMailAttachment[i].AttachmentType == "Energy")
                            {
                                PlayerData.AddResources(ResourceType.Energy, tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Money")
                            {
                                PlayerData.AddResources(ResourceType.Money, tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Diamond")
                            {
                                PlayerData.AddResources(ResourceType.Diamond, tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Item")
                            {
                                PlayerData.AddItem(ItemData.GetItemData(tempMailAttachment[i].AttachmentID), tempMailAttachment[i].AttachmentValue);
                            }
                            else if (tempMailAttachment[i].AttachmentType == "Avatar")
                            {
                                PlayerData.AddAvatar(tempMailAttachment[i].AttachmentID);
                            }
                        }

                        PlayerData.RemoveMail(claimedMail);
                        ShowMenu();

                        mailBoxScrollView.ActivateObject();
                        Messenger.Broadcast<String>("HeaderEvent", "Reset");
                        Messenger.Broadcast<String>("MainMenuEvent", "ActivateMainMenuInput");
                    }, PopupEffect.Elastic, PopupEffect.Elastic);
                    mailTabUIController.ShowClaimMailPopup(popupDetail, tempMailAttachment);
                }
            }
            else if (data.Contains("ErrorMessage"))
            {
                // A failed claim that carries an error text shows it in the shared popup, and the
                // popup's callback releases the scroll view and main-menu input; a failure without
                // an error text releases them at once.
                var popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null,
                    () =>
                    {
                        mailBoxScrollView.ActivateObject();
                        Messenger.Broadcast<String>("MainMenuEvent", "ActivateMainMenuInput");
                    }
                    , PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            else
            {
                mailBoxScrollView.ActivateObject();
                Messenger.Broadcast<String>("MainMenuEvent", "ActivateMainMenuInput");
            }
            // Sent on every path, success or failure, so the loading indicator raised by either
            // claim handler always closes.
            Messenger.Broadcast("HideLoadingEvent");
            // The scroll view is deactivated again after a popup is shown; the popup callbacks
            // reactivate it once dismissed.
            if (data["Result"].AsBoolean || data.Contains("ErrorMessage"))
            {
                mailBoxScrollView.DeactivateObject();
            }
        }
    }
}
