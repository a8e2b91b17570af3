/*
 * Tracks what a player owns: avatar set IDs, four per-slot lists of avatar piece IDs, and
 * stackable items with quantities. Loading from BSON merges avatar IDs into the existing lists
 * without duplicates, while the item list is replaced as a whole. Later purchases and uses change
 * the lists in place. The getters return the stored lists themselves, so callers see and can alter
 * the live inventory.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;

namespace JalnoVik.Data
{
    public class Inventory
    {
        List<string> avatarSetList = new List<string>();
        List<string> avatarHeadList = new List<string>();
        List<string> avatarClothesList = new List<string>();
        List<string> avatarPantsList = new List<string>();
        List<string> avatarAccessoriesList = new List<string>();

        /// <summary>
        /// One entry per itemID is expected: AddItem merges by ID, and GetItem and IsItemOwned stop
        /// at the first match.
        /// </summary>
        List<OwnedItem> itemInventory = new List<OwnedItem>();

        public Inventory() { }

        /// <summary>
        /// Merges into the existing list and skips IDs already held, so repeated loads create no
        /// duplicates. Nothing is removed here.
        /// </summary>
        public void SetAvatarSetInventory(BsonArray data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                if(!avatarSetList.Contains(data[i].AsString))
                    avatarSetList.Add(data[i].AsString);
            }
        }

        /// <summary>
        /// Expects Head, Body, Pants and Accessory arrays. Body IDs go into avatarClothesList, and
        /// each ID is added once.
        /// </summary>
        public void SetAvatarInventory(BsonDocument data)
        {
            for (int i = 0; i < data["Head"].AsBsonArray.Count; i++)
            {
                if(!avatarHeadList.Contains(data["Head"][i].AsString))
                    avatarHeadList.Add(data["Head"][i].AsString);
            }

            for (int i = 0; i < data["Body"].AsBsonArray.Count; i++)
            {
                if (!avatarClothesList.Contains(data["Body"][i].AsString))
                    avatarClothesList.Add(data["Body"][i].AsString);
            }

            for (int i = 0; i < data["Pants"].AsBsonArray.Count; i++)
            {
                if (!avatarPantsList.Contains(data["Pants"][i].AsString))
                    avatarPantsList.Add(data["Pants"][i].AsString);
            }

            for (int i = 0; i < data["Accessory"].AsBsonArray.Count; i++)
            {
                if (!avatarAccessoriesList.Contains(data["Accessory"][i].AsString))
                    avatarAccessoriesList.Add(data["Accessory"][i].AsString);
            }
        }

        /// <summary>
        /// Replaces the item list entirely, unlike the avatar loaders, which merge.
        /// </summary>
        public void SetItemInventory(BsonArray data)
        {
            itemInventory = new List<OwnedItem>();

            for (int i = 0; i < data.Count; i++)
            {
                OwnedItem newItem = new OwnedItem();
                newItem.SetOwnedItem(data[i].AsBsonDocument);
                itemInventory.Add(newItem);
            }
        }

        public List<string> GetHeadAvatarList()
        {
            return avatarHeadList;
        }

        public List<string> GetClothesAvatarList()
        {
            return avatarClothesList;
        }

        public List<string> GetPantsAvatarList()
        {
            return avatarPantsList;
        }

        public List<string> GetAccessoriesAvatarList()
        {
            return avatarAccessoriesList;
        }

        public bool IsAvatarSetOwned(AvatarSetDetail avatarSetDetail)
        {
            for (int i = 0; i < avatarSetList.Count; i++)
            {
                if (avatarSetList[i] == avatarSetDetail.avatarSetID)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses the list by avatarType. Any type other than the four known strings returns
        /// false.
        /// </summary>
        public bool IsAvatarOwned(AvatarDetail avatarDetail)
        {
            if (avatarDetail.avatarType == "Head")
            {
                for (int i = 0; i < avatarHeadList.Count; i++)
                {
                    if (avatarHeadList[i] == avatarDetail.avatarID)
                        return true;
                }
            }
            else if (avatarDetail.avatarType == "Body")
            {
                for (int i = 0; i < avatarClothesList.Count; i++)
                {
                    if (avatarClothesList[i] == avatarDetail.avatarID)
                        return true;
                }
            }
            else if (avatarDetail.avatarType == "Pants")
            {
                for (int i = 0; i < avatarPantsList.Count; i++)
                {
                    if (avatarPantsList[i] == avatarDetail.avatarID)
                        return true;
                }
            }
            else if (avatarDetail.avatarType == "Accessory")
            {
                for (int i = 0; i < avatarAccessoriesList.Count; i++)
                {
                    if (avatarAccessoriesList[i] == avatarDetail.avatarID)
                        return true;
                }
            }

            return false;
        }

        public bool IsItemOwned(string itemID)
        {
            for (int i = 0; i < itemInventory.Count; i++)
            {
                if (itemInventory[i].itemID == itemID)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An item that is not owned comes back as a new OwnedItem with quantity 0, which is not
        /// added to the inventory.
        /// </summary>
        public OwnedItem GetItem(string itemID)
        {
            for (int i = 0; i < itemInventory.Count; i++)
            {
                if (itemInventory[i].itemID == itemID)
                    return itemInventory[i];
            }

            OwnedItem ownedItem = new OwnedItem();
            ownedItem.SetOwnedItem(itemID, 0);
            return ownedItem;
        }

        /// <summary>
        /// Sorts the stored list in place with OwnedItem_SortByID and returns that same list.
        /// </summary>
        public List<OwnedItem> GetItemList()
        {
            OwnedItem_SortByID ascendingHelper = new OwnedItem_SortByID();
            itemInventory.Sort(ascendingHelper);

            return itemInventory;
        }

        #region inventory add
        /// <summary>
        /// Unlike SetAvatarSetInventory, this adds the ID without a duplicate check.
        /// </summary>
        public void AddAvatarSet(string avatarSetID)
        {
            avatarSetList.Add(avatarSetID);
        }

        /// <summary>
        /// No duplicate check is made, and an unknown avatarType adds nothing.
        /// </summary>
        public void AddAvatar(AvatarDetail avatarDetail)
        {
            if (avatarDetail.avatarType == "Head")
            {
                avatarHeadList.Add(avatarDetail.avatarID);
            }
            else if (avatarDetail.avatarType == "Body")
            {
                avatarClothesList.Add(avatarDetail.avatarID);
            }
            else if (avatarDetail.avatarType == "Pants")
            {
                avatarPantsList.Add(avatarDetail.avatarID);
            }
            else if (avatarDetail.avatarType == "Accessory")
            {
                avatarAccessoriesList.Add(avatarDetail.avatarID);
            }
        }

        /// <summary>
        /// Stacks onto an existing entry with the same itemID, otherwise appends. For example,
        /// holding 3 and adding 2 leaves 5.
        /// </summary>
        public void AddItem(ItemDetail itemDetail, int quantity)
        {
            OwnedItem addItem = new OwnedItem();
            addItem.SetOwnedItem(itemDetail.itemID, quantity);

            bool exist = false;
            for (int i = 0; i < itemInventory.Count; i++)
            {
                if (itemInventory[i].itemID == addItem.itemID)
                {
                    itemInventory[i].quantity += quantity;
                    exist = true;
                    break;
                }
            }
            if (!exist)
                itemInventory.Add(addItem);
        }
        #endregion

        /// <summary>
        /// An exact quantity match removes the entry, and any other amount is subtracted from the
        /// stack. An itemID that is not held changes nothing.
        /// </summary>
        public void UseConsumableItem(string itemID, int quantity)
        {
            for(int i = 0; i < itemInventory.Count; i++)
            {
                if(itemInventory[i].itemID == itemID)
                {
                    if (itemInventory[i].quantity == quantity)
                        itemInventory.RemoveAt(i);
                    else
                        itemInventory[i].quantity -= quantity;
                }
            }
        }
    }
}
