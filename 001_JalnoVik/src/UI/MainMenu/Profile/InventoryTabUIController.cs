/*
 * Lists the player's owned items in a pooled grid of inventory boxes and opens the use-item popup
 * for one of them. Initialize must run before the popup is shown, because it sets the popup's two
 * button labels. ShowMenu reuses existing boxes, creating only the shortfall and hiding any
 * surplus, and then refreshes the scroll view.
 */
using CyroNix.UI;
using JalnoVik.Data;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class InventoryTabUIController : BaseTabUIController
    {
        [SerializeField]
        private GameObject selectedItemObject = null;

        [SerializeField]
        private GameObject itemBoxParent = null;

        [SerializeField]
        private InventoryBox itemBoxPrefab = null;

        [SerializeField]
        private ScrollViewHandler itemScrollView = null;

        [Header("Popup")]

        [SerializeField]
        private UseItemPopupPanel popupPanel = null;

        private List<InventoryBox> itemBoxList = new List<InventoryBox>();

        public void Initialize()
        {
            popupPanel.SetButton("USE", "CANCEL");
        }

        public void ShowMenu(List<OwnedItem> listOfOwnedItem)
        {
            while (itemBoxList.Count < listOfOwnedItem.Count)
            {
                var inventoryBox = Instantiate(itemBoxPrefab, itemBoxParent.transform);
                inventoryBox.SetSortingLayer("MaskingLayer1");
                itemBoxList.Add(inventoryBox);
            }
            if (itemBoxList.Count > listOfOwnedItem.Count)
            {
                for (int i = listOfOwnedItem.Count; i < itemBoxList.Count; i++)
                {
                    itemBoxList[i].gameObject.SetActive(false);
                }
            }
            // Indexes line up: box i shows owned item i, so only the first Count boxes are active.
            for (int i = 0; i < listOfOwnedItem.Count; i++)
            {
                itemBoxList[i].gameObject.SetActive(true);
                itemBoxList[i].SetInventoryBox(listOfOwnedItem[i]);
            }
            itemScrollView.RefreshScrollView();
            // Scrolling is enabled only above fifteen items; with exactly 15 the scroll view stays
            // off.
            if (listOfOwnedItem.Count > 15)
            {
                itemScrollView.isActive = true;
            }
            else
            {
                itemScrollView.isActive = false;
            }
        }

        public void ShowUseItemPopup(ItemDetail itemDetail, PopupDetail popupDetail)
        {
            popupPanel.ShowPopup(popupDetail, itemDetail);
        }
    }
}
