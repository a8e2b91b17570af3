/*
 * Shows avatar boxes from a pool. Initialize creates 12 boxes. ShowMenu grows the pool when a list
 * is longer, hides every box, then fills and shows one box per avatar ID in list order. The
 * selection marker moves to the layout slot of the box whose ID matches, and that avatar's effect
 * text is shown.
 */
using System.Collections.Generic;
using CyroNix.UI.Canvas;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile 
{
	public class AvatarTabUIController : BaseTabUIController
	{
		[SerializeField]
		private GameObject avatarSelection = null;
		[SerializeField]
		private GameObject avatarBoxParent = null;
		[SerializeField]
		private CommonAvatarBox avatarBoxPrefab = null;
		[SerializeField]
		private CanvasLayout avatarBoxLayout = null;
		[SerializeField]
		private TextMeshPro currentAvatarEffect = null;
		[SerializeField]
		private List<CommonAvatarBox> avatarBoxList = new List<CommonAvatarBox>();

		public void Initialize()
		{
			for(int i = 0; i < 12; i++)
			{
				CommonAvatarBox avatarBox = Instantiate(avatarBoxPrefab, avatarBoxParent.transform);
				avatarBoxList.Add(avatarBox);
			}
		}

		public void ShowMenu(List<string> currAvatarList, string equippedAvatar)
		{
			// With 15 avatars and 12 boxes, three more are created; the pool never shrinks.
			while(avatarBoxList.Count < currAvatarList.Count)
			{
				CommonAvatarBox avatarBox = Instantiate(avatarBoxPrefab, avatarBoxParent.transform);
				avatarBoxList.Add(avatarBox);
			}

			for(int i = 0; i < avatarBoxList.Count; i++)
			{
				avatarBoxList[i].gameObject.SetActive(false);
			}

			for(int i = 0; i < currAvatarList.Count; i++)
			{
				avatarBoxList[i].gameObject.SetActive(true);
				avatarBoxList[i].SetAvatarBoxData(currAvatarList[i]);
			}

			ChangeCurrentSelectedAvatar(equippedAvatar);
		}

		public CommonAvatarBox GetAvatarBox(string avatarID)
		{
			for(int i = 0; i < avatarBoxList.Count; i++)
			{
				if(avatarBoxList[i].avatarDetail.avatarID == avatarID)
				{
					return avatarBoxList[i];
				}
			}
			return null;
		}

		public void ChangeCurrentSelectedAvatar(string avatarID)
		{
			CommonAvatarBox avatarBox = GetAvatarBox(avatarID);
			// The text is the type plus the value, so type "Speed" with value 5 reads "Speed+5";
			// type "None" shows just "None".
			if(avatarBox.avatarDetail.avatarEffects.effectType != "None")
			{
				currentAvatarEffect.text = avatarBox.avatarDetail.avatarEffects.effectType + "+" + avatarBox.avatarDetail.avatarEffects.effectValue;	
			}
			else
			{
				currentAvatarEffect.text = avatarBox.avatarDetail.avatarEffects.effectType;
			}

			// The box's list index is used as its layout slot, so box order matches grid order.
			for(int i = 0; i < avatarBoxList.Count; i++)
			{
				if(avatarBoxList[i].avatarDetail.avatarID == avatarID)
				{
					avatarSelection.transform.position = avatarBoxLayout.GetLayoutPosition(i);
					break;
				}
			}
		}
	}
}
