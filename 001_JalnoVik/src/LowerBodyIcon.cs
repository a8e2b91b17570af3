/*
 * Draws an avatar's lower body from pants and shoes sprite renderers. Sprites load from the
 * "ui/avatar" bundle either by ready-made asset names or by "PAN" and "SHO" names built from an
 * avatar ID, and SetSortingLayer keeps both renderers on one layer.
 */
using UnityEngine;
using CyroNix;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;

namespace JalnoVik
{
	public class LowerBodyIcon : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer avatarPants;
		[SerializeField] private SpriteRenderer avatarShoes;

		public void SetAvatarIcon(string pantsID, string shoesID)
		{
			avatarPants.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", pantsID);
			avatarShoes.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", shoesID);

		}

		public void SetAvatarIcon(string avatarID)
		{
			// The offset is 1 for a male player and 5001 otherwise, padded to four digits: pants
			// index 3 for a female player gives "PAN5004".
			int idStart = PlayerData.PlayerAvatar.Gender == Gender.Male ? 1 : 5001;

			string pantsID = "PAN" + (AvatarData.GetPantsIndex(avatarID) + idStart).ToString("0000");
			string shoesID = "SHO" + (AvatarData.GetShoesIndex(avatarID) + idStart).ToString("0000");

			avatarPants.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", pantsID);
			avatarShoes.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", shoesID);
		}

		public void SetSortingLayer(string sortingLayer)
		{
			avatarPants.sortingLayerName = sortingLayer;
			avatarShoes.sortingLayerName = sortingLayer;
		}
	}
}
