/*
 * Avatar tab of the profile menu. ShowMenu maps a slot index to one of the player's avatar lists
 * and hands it, with the equipped avatar ID, to AvatarTabUIController. Selecting a box while input
 * is accepted broadcasts its avatar ID on "ChangeAvatarEvent" and moves the selection marker to
 * that box.
 */
using System.Collections.Generic;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile 
{
	public class AvatarTabController : BaseTabController
	{
		private AvatarTabUIController avatarTabUIController;
		private int currAvatarIndex = 0;
		private List<string> currAvatarList;

		public override void InitializeController()
		{
			if(!isInitialized)
			{
				base.InitializeController();
				avatarTabUIController = tabUIController as AvatarTabUIController;
				avatarTabUIController.Initialize();
				Messenger.AddListener<ButtonHandler, ButtonState, CommonAvatarBox>("AvatarSelectButtonEvent", AvatarSelectButtonEventHandler);
			}
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState, CommonAvatarBox>("AvatarSelectButtonEvent", AvatarSelectButtonEventHandler);
		}

		public void ShowMenu(int avatarIndex, string equippedAvatar)
		{
			currAvatarIndex = avatarIndex;
			// Index 0 is head, 1 clothes, 2 pants and 3 accessories. Any other index leaves
			// currAvatarList as the previous call set it.
			if(currAvatarIndex == 0)
			{
				currAvatarList = PlayerData.GetHeadAvatarList();
			}
			else if(currAvatarIndex == 1)
			{
				currAvatarList = PlayerData.GetClothesAvatarList();
			}
			else if(currAvatarIndex == 2)
			{
				currAvatarList = PlayerData.GetPantsAvatarList();
			}
			else if(currAvatarIndex == 3)
			{
				currAvatarList = PlayerData.GetAccessoriesAvatarList();
			}
			avatarTabUIController.ShowMenu(currAvatarList, equippedAvatar);
		}

		/// <summary>
		/// Returns null when no box in the pool, shown or hidden, holds that ID.
		/// </summary>
		public CommonAvatarBox GetEquippedAvatarBox(string avatarID)
		{
			return avatarTabUIController.GetAvatarBox(avatarID);
		}

		private void AvatarSelectButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, CommonAvatarBox avatarBox)
		{
			if(AcceptInput)
			{
				Messenger.Broadcast("ChangeAvatarEvent", avatarBox.avatarDetail.avatarID);
				avatarTabUIController.ChangeCurrentSelectedAvatar(avatarBox.avatarDetail.avatarID);
			}
		}
	}
}
