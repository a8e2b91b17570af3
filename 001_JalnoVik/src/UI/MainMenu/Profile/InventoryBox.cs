/*
 * Item box that keeps the owned item it shows and passes that item's detail and quantity to
 * ItemBox. SetSortingLayer moves the frame, icon and quantity text onto one sorting layer.
 */
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile 
{
	public class InventoryBox : ItemBox
	{
		public OwnedItem itemData;

		public void SetInventoryBox(OwnedItem _itemData)
		{
			itemData = _itemData;
			
			SetItemBox(itemData.itemDetail, itemData.quantity);
		}

		public override void SetSortingLayer(string sortingLayer)
		{
			itemBox.sortingLayerName = sortingLayer;
			itemIcon.sortingLayerName = sortingLayer;
			quantityText.sortingLayerID = SortingLayer.NameToID(sortingLayer);
		}
	}
}
