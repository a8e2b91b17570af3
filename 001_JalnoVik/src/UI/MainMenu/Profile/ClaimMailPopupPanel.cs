/*
 * Shows the attachments granted by a mail claim in a popup. ShowPopup fills a pooled row of item
 * boxes, which also records how many attachments there are, then runs the show effect.
 * ActivatePopup runs when that effect ends and uses the recorded count to place the row and to
 * decide whether it scrolls. A call that arrives while the popup is already active is ignored.
 */
using CyroNix.UI;
using JalnoVik.Data;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ClaimMailPopupPanel : BasePopupPanel
    {
        [SerializeField]
        private ScrollViewHandler itemBoxScrollView = null;

        [SerializeField]
        private GameObject itemBoxParent = null;

        /// <summary>
        /// Boxes are reused across popups; the pool only grows, and extra boxes are hidden rather
        /// than destroyed.
        /// </summary>
        [SerializeField]
        private List<CommonItemBox> itemBoxList = new List<CommonItemBox>();

        [SerializeField]
        private CommonItemBox itemBoxPrefab = null;

        private int currentAttachmentCount = 0;

        public void ShowPopup(PopupDetail _popupDetail, List<MailAttachment> listOfAttachment)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                gameObject.SetActive(true);
                ShowAttachment(listOfAttachment);

                popupTextMessage.text = popupDetail.message;
                DoShowEffect(() => { ActivatePopup(); });
            }
        }

        public override void ActivatePopup()
        {
            isPopupActive = true;
            if (panelHandler == null)
            {
                panelHandler = GetComponent<PanelHandler>();
            }
            panelHandler.ActivatePanel();

            // Shifts the row left by one unit per attachment, capped at three: 2 attachments give
            // x = -2, and 5 or more give x = -3.
            if (currentAttachmentCount <= 3)
            {
                itemBoxParent.transform.localPosition = new Vector3(currentAttachmentCount * -1.0f, 1.8f, itemBoxParent.transform.localPosition.z);
            }
            else
            {
                itemBoxParent.transform.localPosition = new Vector3(-3.0f, 1.8f, itemBoxParent.transform.localPosition.z);
            }


            // Scrolling is turned on only for more than six attachments; six or fewer are shown
            // without it.
            if (currentAttachmentCount <= 6)
            {
                itemBoxScrollView.DeactivateObject();
            }
            else
            {
                itemBoxScrollView.ActivateObject();
            }
        }

        private void ShowAttachment(List<MailAttachment> listOfAttachment)
        {
            // Stored for ActivatePopup, which runs later, after the show effect.
            currentAttachmentCount = listOfAttachment.Count;

            while (itemBoxList.Count < listOfAttachment.Count)
            {
                var box = Instantiate(itemBoxPrefab, itemBoxParent.transform);
                box.SetSortingLayer("PopupLayer");
                itemBoxList.Add(box);
            }
            for (int i = 0; i < itemBoxList.Count; i++)
            {
                // Scale is reset on every pooled box, including the ones hidden below.
                itemBoxList[i].transform.localScale = Vector3.one;
            }
            if (itemBoxList.Count > listOfAttachment.Count)
            {
                for (int i = listOfAttachment.Count; i < itemBoxList.Count; i++)
                {
                    itemBoxList[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < listOfAttachment.Count; i++)
            {
                itemBoxList[i].gameObject.SetActive(true);
                // Currency types pass only the amount, items are looked up by ID and given a
                // count, and avatars are looked up by ID alone; SetSortingOrder runs for every
                // shown box whatever its type.
                switch (listOfAttachment[i].AttachmentType)
                {
                    case "Money":
                    case "Diamond":
                    case "Energy":
                        {
                            itemBoxList[i].SetItemBoxData(listOfAttachment[i].AttachmentType, listOfAttachment[i].AttachmentValue);
                            break;
                        }

                    case "Item":
                        {
                            var itemDetail = ItemData.GetItemData(listOfAttachment[i].AttachmentID);
                            itemBoxList[i].SetItemBoxData(itemDetail, listOfAttachment[i].AttachmentValue);
                            break;
                        }
                    case "Avatar":
                        {
                            var avatarDetail = AvatarData.GetAvatarData(listOfAttachment[i].AttachmentID);
                            itemBoxList[i].SetItemBoxData(avatarDetail);
                            break;
                        }
                }
                itemBoxList[i].SetSortingOrder();
            }
        }
    }
}
