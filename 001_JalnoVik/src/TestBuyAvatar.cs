/*
 * Inspector context-menu helpers that build BSON request documents: BuyAvatar with the avatar ID,
 * and AvatarManage with the head, body, pants and accessory IDs. Both callback methods are empty.
 */
using UnityEngine;

using MongoDB.Bson;

public class TestBuyAvatar : MonoBehaviour
{
    /// <summary>
    /// The fields are set in the Inspector, and empty strings go into the documents as they are.
    /// </summary>
    public string avatarID = string.Empty;
    public string avatarHead = string.Empty;
    public string avatarBody = string.Empty;
    public string avatarPants = string.Empty;
    public string avatarAccessory = string.Empty;

    [ContextMenu("BuyAvatar")]
    private void BuyAvatar()
    {
        BsonDocument bsonDocument = new BsonDocument();
        bsonDocument["Action"] = "BuyAvatar";
        bsonDocument["AvatarID"] = avatarID;
    }

    private void BuyAvatarCallback(BsonDocument data)
    {
    }

    [ContextMenu("Avatar Manage")]
    private void ManageAvatar()
    {
        BsonDocument bsonDocument = new BsonDocument();
        bsonDocument["Action"] = "AvatarManage";
        bsonDocument["Head"] = avatarHead;
        bsonDocument["Body"] = avatarBody;
        bsonDocument["Pants"] = avatarPants;
        bsonDocument["Accessory"] = avatarAccessory;
    }

    private void AvatarManageCallback(BsonDocument data)
    {
    }
}
