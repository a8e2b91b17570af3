/*
 * Fills the profile tab with player info (name, level, flag, experience bar, rank badge, stars
 * and, when linked, the Facebook picture), bonus texts for the avatar slots, and a pooled list of
 * boost boxes, all read from PlayerData each time ShowMenu runs. RemoveBoost destroys one box
 * outright, and UpdateTime forwards a tick to every box. Experience progress is shown by setting
 * the "_CutOut" float on the bar's material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using JalnoVik.Data;
using CyroNix.SocialMedia;
using CyroNix.Utility;

using JalnoVik.Character;


namespace JalnoVik.UI.MainMenu.Profile
{
    public class ProfileTabUIController : BaseTabUIController
    {
        #region PROFILE_COMPONENT
        [Header("Profile Component")]
        [SerializeField]
        private SpriteRenderer avatarSprite;
        [SerializeField]
        private TextMeshPro usernameText;
        [SerializeField]
        private TextMeshPro levelText;
        [SerializeField]
        private SpriteRenderer flagSprite;
		[SerializeField]
		GameObject expBar;
		/// <summary>
		/// Cached on the first UpdateExpBar call; Renderer.material gives this renderer its own
		/// material instance, so the change affects only this bar.
		/// </summary>
		Material expBarMaterial;
        [SerializeField]
        private TextMeshPro badgeText;
        [SerializeField]
        private TextMeshPro starText;
        [SerializeField]
        private SpriteRenderer badgeSprite;
        #endregion

        #region AVATAR_COMPONENT
        [Header("Avatar Component")]
        [SerializeField]
        private TextMeshPro avatarHeadBonusText;
        [SerializeField]
        private TextMeshPro avatarClothesBonusText;
        [SerializeField]
        private TextMeshPro avatarPantsBonusText;
        [SerializeField]
        private TextMeshPro avatarAccessoriesBonusText;
        #endregion

        #region BOOST_COMPONENT
        [Header("Boost Component")]
        [SerializeField]
        private GameObject boostBoxParent;
        [SerializeField]
        private BoostBox boostBoxPrefab;
        /// <summary>
        /// Not serialized, so the pool starts empty and grows on the first ShowMenu.
        /// </summary>
        private List<BoostBox> boostBoxList = new List<BoostBox>();
        #endregion

        #region OVERRIDE_METHOD
        public void ShowMenu()
        {
            usernameText.text = "" + PlayerData.Username;
            levelText.text = "Lv. " + PlayerData.Level;
            // The numeric nationality is cast to CountryCode, and that enum name is the asset key
            // in the "ui/flag" bundle.
            flagSprite.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/flag", ((CountryCode)(PlayerData.Nationality)).ToString());
			// Both values are cast to float so the result is a fraction; for example, 30 of 120
			// gives 0.25 rather than integer 0.
			UpdateExpBar((float)PlayerData.Experience / (float)PlayerData.ExperienceNeeded);
            // The badge asset name is the rank's description with spaces removed (for example "A
            // B" becomes "AB"), while badgeText shows the description unchanged.
            string badgeName = CyroNix.Utility.EnumHelper.GetDescriptionValue((PlayerRank)PlayerData.Rank);
            badgeName = badgeName.Replace(" ", string.Empty);
            badgeSprite.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/badge", badgeName);
            badgeText.text = "" + CyroNix.Utility.EnumHelper.GetDescriptionValue((PlayerRank)PlayerData.Rank);
            starText.text = "x " + PlayerData.RankStar;
            // The picture is only requested when a Facebook ID is set; otherwise avatarSprite
            // keeps its current sprite.
            if (PlayerData.FacebookID != string.Empty)
            {
                SocialMediaManager.SetFacebookProfilePicture("me", avatarSprite,100,100);
            }

			// A slot's bonus is shown as type plus value; for example, type T with value 5 gives
			// "T+5", and the type "None" shows just "None".
			AvatarDetail avatarData = AvatarData.GetAvatarData(PlayerData.PlayerAvatar.HeadAvatar);
			if (avatarData.avatarEffects.effectType != "None")
			{
				avatarHeadBonusText.text = avatarData.avatarEffects.effectType + "+" + avatarData.avatarEffects.effectValue;
			}
			else {
				avatarHeadBonusText.text = "None";
			}

			avatarData = AvatarData.GetAvatarData(PlayerData.PlayerAvatar.BodyAvatar);
			if (avatarData.avatarEffects.effectType != "None")
			{
				avatarClothesBonusText.text = avatarData.avatarEffects.effectType + "+" + avatarData.avatarEffects.effectValue;
			}
			else {
				avatarClothesBonusText.text = "None";
			}

			avatarData = AvatarData.GetAvatarData(PlayerData.PlayerAvatar.PantsAvatar);
			if (avatarData.avatarEffects.effectType != "None")
			{
				avatarPantsBonusText.text = avatarData.avatarEffects.effectType + "+" + avatarData.avatarEffects.effectValue;
			}
			else {
				avatarPantsBonusText.text = "None";
			}

            List<BoostDetail> boostList = JalnoVik.Data.PlayerData.BoostList;

            // The pool grows to the boost count, the first boxes are filled and activated, and the
            // rest are hidden.
            while (boostBoxList.Count < boostList.Count)
            {
                BoostBox boostBox = Instantiate(boostBoxPrefab, boostBoxParent.transform);
                boostBoxList.Add(boostBox);
            }
            for (int i = 0; i < boostList.Count; i++)
            {
                boostBoxList[i].gameObject.SetActive(true);
                boostBoxList[i].SetBoostBox(boostList[i]);
            }
            for (int i = boostList.Count; i < boostBoxList.Count; i++)
            {
                boostBoxList[i].gameObject.SetActive(false);
            }  
        }

        /// <summary>
        /// Only the first box whose BoostType matches is taken out of the pool and destroyed; if
        /// nothing matches, nothing happens.
        /// </summary>
        public void RemoveBoost(string boostType)
        {
            GameObject removeBoxObj = null;
            for (int i = 0; i < boostBoxList.Count; i++)
            {
                if (boostBoxList[i].BoostDetail.BoostType == boostType)
                {
                    removeBoxObj = boostBoxList[i].gameObject;
                    boostBoxList.RemoveAt(i);
                    break;
                }
            }
            if (removeBoxObj != null)
            {
                GameObject.Destroy(removeBoxObj);
            }
        }

        /// <summary>
        /// Forwards the tick to every pooled box, hidden ones included.
        /// </summary>
        public void UpdateTime()
        {
            for (int i = 0; i < boostBoxList.Count; i++)
            {
                boostBoxList[i].UpdateTime();
            }
        }

		public void UpdateExpBar(float val) {
			if (expBarMaterial == null) {
				expBarMaterial = expBar.GetComponent<Renderer>().material;
			}

			// Passes the value directly to the shader's "_CutOut" property, so the bar's material
			// must define it.
			expBarMaterial.SetFloat("_CutOut", val);


		}

        #endregion
    } 
}
