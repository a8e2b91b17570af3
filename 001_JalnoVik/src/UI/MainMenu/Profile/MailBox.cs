/*
 * Shows one mail row: its message and, when the mail has at least one attachment, a gift icon
 * taken from the "ui/profile" bundle.
 */
using CyroNix;
using CyroNix.Utility;
using JalnoVik.Data;
using MongoDB.Bson;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class MailBox : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer mailIcon = null;

        [SerializeField]
        private TextMeshPro mailMessageText = null;

        private MailData mailData = null;
        public MailData MailData { get { return mailData; } }

        public void SetMailBox(MailData _mailData)
        {
            mailData = _mailData;

            mailMessageText.text = mailData.MailMessage;
            if (mailData.MailAttachment.Count != 0)
            {
                mailIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/profile", "GiftIcon");
            }
            else
            {
                // Cleared because boxes are pooled and reused, so a mail without attachments must
                // not keep an earlier mail's icon.
                mailIcon.sprite = null;
            }
        }
    }
}
