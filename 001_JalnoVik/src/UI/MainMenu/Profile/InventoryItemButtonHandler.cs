/*
 * Scroll view button that, on release, broadcasts its event name with itself, the UpAsButton state
 * and the InventoryBox on its object, which it looks up once if none is assigned.
 */
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile 
{
	public class InventoryItemButtonHandler : ScrollViewButton
	{
		[SerializeField]
		private InventoryBox inventoryBox = null;

		protected override void DoTouchUpAsButtonEvent()
		{
			if(inventoryBox == null)
			{
				inventoryBox = gameObject.GetComponent<InventoryBox>();
			}
			
			Messenger.Broadcast(eventName, this as ButtonHandler, ButtonState.UpAsButton, inventoryBox);
		}
	}
}
