/*
 * Draws the mail tab from data handed over by MailTabController: a pooled list of MailBox rows,
 * the claim-all button, an error notice for a failed fetch, and the claim popup. Initialize has to
 * run first, because it gives the popup its button labels, an empty one and "OK".
 */
using JalnoVik.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class MailTabUIController : BaseTabUIController
    {
        [SerializeField]
        private GameObject mailBoxParent = null;

        [SerializeField]
        private MailBox mailBoxPrefab = null;

        [SerializeField]
        private GameObject retrieveMailNotification = null;

        [SerializeField]
        private TextMeshPro errorMessageText = null;

        [SerializeField]
        private GameObject claimAllButton = null;

        [SerializeField]
        private ClaimMailPopupPanel claimMailPopupPanel = null;

        /// <summary>
        /// A pool that only grows: extra rows are hidden, and reused rows are refilled by
        /// SetMailBox.
        /// </summary>
        [SerializeField]
        private List<MailBox> mailBoxList = new List<MailBox>();

        public void Initialize()
        {
            claimMailPopupPanel.SetButton(string.Empty, "OK");
        }

        public void ShowMenu(List<MailData> listOfMail)
        {
            while (mailBoxList.Count < listOfMail.Count)
            {
                var mailBox = Instantiate(mailBoxPrefab, mailBoxParent.transform);
                mailBoxList.Add(mailBox);
            }
            if (mailBoxList.Count > listOfMail.Count)
            {
                for (int i = listOfMail.Count; i < mailBoxList.Count; i++)
                {
                    mailBoxList[i].gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < listOfMail.Count; i++)
            {
                mailBoxList[i].gameObject.SetActive(true);
                mailBoxList[i].SetMailBox(listOfMail[i]);
            }
            // Claim all is shown only when at least one mail is listed and is hidden for an empty
            // list.
            if (listOfMail.Count>0)
            {
                claimAllButton.SetActive(true);
            }
            else
            {
                claimAllButton.SetActive(false);
            }
        }

        public void ShowRetrieveMailNotification(string errorMessage)
        {
            errorMessageText.text = errorMessage;
            retrieveMailNotification.SetActive(true);
            // Also hides claim all because the list could not be fetched. HideRetrieveNotification
            // leaves the button as it is, and the next ShowMenu sets it again.
            claimAllButton.SetActive(false);
        }

        public void HideRetrieveNotification()
        {
            retrieveMailNotification.SetActive(false);
        }

        public void ShowClaimMailPopup(PopupDetail popupDetail, List<MailAttachment> listOfAttachment)
        {
            claimMailPopupPanel.ShowPopup(popupDetail, listOfAttachment);
        }
    }
}
