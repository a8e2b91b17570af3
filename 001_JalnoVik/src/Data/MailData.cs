/*
 * Holds one mail message and its attachments, parsed from BSON. Each attachment carries a type, an
 * ID and an integer value that AddValue can raise. SetFakeMailData sets ID -1, a fixed message and
 * an empty attachment list without reading any data.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;

namespace JalnoVik.Data
{   
    public class MailData 
    {
        int mailID = 0;
        string mailMessage;
        List<MailAttachment> mailAttachment;

        public MailData() { }

        public int MailID { get { return mailID; } }
        public string MailMessage { get { return mailMessage; } }
        public List<MailAttachment> MailAttachment { get { return mailAttachment; } }

        /// <summary>
        /// Builds a new attachment list on each call, replacing any earlier one. mailID is 0 until
        /// this method or SetFakeMailData runs.
        /// </summary>
        public void SetMailData(BsonDocument data)
        {
            mailID = data["MailID"].AsInt32;
            mailMessage = data["MailMessage"].AsString;

            mailAttachment = new List<MailAttachment>();
            for(int i = 0; i < data["MailAttachment"].AsBsonArray.Count; i++)
            {
                MailAttachment newAttachment = new MailAttachment();
                newAttachment.SetMailAttachment(data["MailAttachment"][i].AsBsonDocument);
                mailAttachment.Add(newAttachment);
            }
        }

        public void SetFakeMailData()
        {
            mailID = -1;
            mailMessage = "MAIL";
            mailAttachment = new List<MailAttachment>();
        }
    }
    
    public class MailAttachment {
        string attachmentType;
        string attachmentID;
        int attachmentValue;

        public MailAttachment() { }
        
        public string AttachmentType { get { return attachmentType; } }
        public string AttachmentID { get { return attachmentID; } }
        public int AttachmentValue { get { return attachmentValue; } }
        
        public void SetMailAttachment(BsonDocument data)
        {
            attachmentType = data["AttachmentType"].AsString;
            attachmentID = data["AttachmentID"].AsString;
            attachmentValue = data["AttachmentValue"].AsInt32;
        }

        /// <summary>
        /// Adds to the stored value, so a negative argument lowers it.
        /// </summary>
        public void AddValue(int value)
        {
            attachmentValue += value;
        }
    }
}
