/*
 * Draws an avatar head from three stacked sprite renderers for skin, eyes and hair. Both
 * SetAvatarIcon overloads build asset names from a prefix ("SKI", "HAI", "EYE") and a
 * gender-offset number padded to four digits. They then load each sprite from the "ui/avatar"
 * bundle through AssetBundleManager, and SetSortingLayer moves all three renderers together.
 */
using UnityEngine;
using CyroNix;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;

namespace JalnoVik
{
    public class HeadIcon : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer avatarSkin;
		[SerializeField] private SpriteRenderer avatarEyes;
		[SerializeField] private SpriteRenderer avatarHair;

		/// <summary>
		/// Gender.Null means the player's stored avatar gender is used. Any gender other than Male,
		/// passed or stored, takes the 5001 offset. Example: male with skinIndex 2 gives 2 + 1 = 3,
		/// so "SKI0003"; female gives "SKI5003".
		/// </summary>
		public void SetAvatarIcon(int skinIndex, int hairIndex, int eyesIndex, Gender gender = Gender.Null)
        {
            // 1 for male , 5001 for female
            int startPoint = -1;
            if (gender == Gender.Null)
            {
                startPoint = PlayerData.PlayerAvatar.Gender == Gender.Male ? 1 : 5001;
            }
            else
            {
                startPoint = gender == Gender.Male ? 1 : 5001;
            }

            string skinID = "SKI" + (skinIndex + startPoint).ToString("0000");
            string hairID = "HAI" + (hairIndex + startPoint).ToString("0000");
            string eyeID = "EYE" + (eyesIndex + startPoint).ToString("0000");

            avatarSkin.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", skinID);
            avatarHair.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", hairID);
            avatarEyes.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", eyeID);
        }

		public void SetAvatarIcon(string avatarID)
		{
			int idStart = PlayerData.PlayerAvatar.Gender == Gender.Male ? 1 : 5001;

            string skinID = string.Empty;
            // The ID's last four characters must be digits: an ID shorter than four characters
            // makes Substring throw, and non-digits make int.Parse throw. Below 4000 the player's
            // SkinColor is used instead; from 4000 up the number itself is kept, e.g. ending
            // "4002" for a male player gives 4002 + 1 - 1, so "SKI4002".
            int skinIndex = int.Parse(avatarID.Substring(avatarID.Length - 4, 4));
            if (skinIndex < 4000)
            {
                skinID = "SKI" + (PlayerData.PlayerAvatar.SkinColor + idStart).ToString("0000");
            }
            else
            {
                skinID = "SKI" + (skinIndex + idStart - 1).ToString("0000");
            }
			string hairID = "HAI" + (AvatarData.GetHairIndex(avatarID) + idStart).ToString("0000");
			string eyesID = "EYE" + (AvatarData.GetEyeIndex(avatarID) + idStart).ToString("0000");


			avatarSkin.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", skinID);
			avatarHair.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", hairID);
			avatarEyes.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", eyesID);
		}

		public void SetSortingLayer(string sortingLayer)
		{
			avatarSkin.sortingLayerName = sortingLayer;
			avatarEyes.sortingLayerName = sortingLayer;
			avatarHair.sortingLayerName = sortingLayer;
		}
    }
}
