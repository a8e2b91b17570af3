/*
 * Holds the settings menu's scene references and switches among its settings, link and merge
 * panels. Initialize marks which login kinds are already linked, using the saved LoginMethod and
 * the other ID on PlayerData. ShowMenu loads the saved volumes and tutorial flag into the controls
 * and opens the settings panel. ShowMergePanel fills two columns, the current player from
 * PlayerData and the other account from the server document, then opens the merge panel.
 */
using UnityEngine;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using System;
using UnityEngine.UI;
using TMPro;
using MongoDB.Bson;

namespace JalnoVik.UI.MainMenu.Settings{
    public class SettingsMenuUIController:BaseMenuUIController{
		[SerializeField]
		public GameObject settingsPanel;
		[SerializeField]
		public GameObject linkPanel;
		[SerializeField]
		public GameObject mergePanel;

		[Header("Settings Panel")]
		[SerializeField]
		SliderHandler sfxSlider;
		[SerializeField]
		SliderHandler bgmSlider;
		[SerializeField]
		CheckboxButton tutorialCheckbox;

		[Header("Link Panel")]
		[SerializeField]
		GameObject loginPanel;
		[SerializeField]
		GameObject registerPanel;
		[SerializeField]
		GameObject fbSignButton;
		[SerializeField]
		GameObject dalvevanSignButton;
		[SerializeField]
		GameObject fbLinkedLabel;
		[SerializeField]
		GameObject dalvevanLinkedLabel;

		[Header("Merge Texts")]
		[SerializeField]
		TextMeshPro currentUsernameText;
		[SerializeField]
		TextMeshPro currentLevelText;
		[SerializeField]
		SpriteRenderer currentRank;
		[SerializeField]
		TextMeshPro currentRankStarText;
		[SerializeField]
		TextMeshPro currentMoneyText;
		[SerializeField]
		TextMeshPro currentDiamondText;

		[SerializeField]
		TextMeshPro targetUsernameText;
		[SerializeField]
		TextMeshPro targetLevelText;
		[SerializeField]
		SpriteRenderer targetRank;
		[SerializeField]
		TextMeshPro targetRankStarText;
		[SerializeField]
		TextMeshPro targetMoneyText;
		[SerializeField]
		TextMeshPro targetDiamondText;

		/// <summary>
		/// Only the LoginMethod values Facebook and DalvevanID change anything; for any other value
		/// the buttons and labels keep their scene state. The other ID counts as linked when it is
		/// not equal to string.Empty.
		/// </summary>
		public void Initialize(){
			//panel link account (FB,DalvevanSign)
			if (PlayerPrefs.GetString ("LoginMethod") == "Facebook") {
				fbSignButton.SetActive (false);
				fbLinkedLabel.SetActive (true);

				if (Data.PlayerData.DalvevanID != string.Empty) {
					dalvevanSignButton.SetActive (false);
					dalvevanLinkedLabel.SetActive(true);
				}else{
					dalvevanSignButton.SetActive(true);
					dalvevanLinkedLabel.SetActive(false);
				}
			}else if(PlayerPrefs.GetString("LoginMethod") == "DalvevanID"){
				dalvevanSignButton.SetActive (false);
				dalvevanLinkedLabel.SetActive(true);

				if (Data.PlayerData.FacebookID != string.Empty) {
					fbSignButton.SetActive (false);
					fbLinkedLabel.SetActive(true);
				}else{
					fbSignButton.SetActive(true);
					fbLinkedLabel.SetActive(false);
				}
			}
		}

		public override void ShowMenu(){
			base.ShowMenu ();

			// Only SFXVolume is checked; when it is missing, both volumes are set to full (1).
			if(!PlayerPrefs.HasKey("SFXVolume")){
				PlayerPrefs.SetFloat("SFXVolume",1f);
				PlayerPrefs.SetFloat("BGMVolume",1f);
			}

			sfxSlider.SetSliderValue(PlayerPrefs.GetFloat("SFXVolume"));
			bgmSlider.SetSliderValue(PlayerPrefs.GetFloat("BGMVolume"));

			ShowPanel ("Settings");

			// The default of 1 makes a flag that was never saved show as ticked.
			if (PlayerPrefs.GetInt ("ShowTutorial", 1) == 0) {
				tutorialCheckbox.SetCheckbox (false);
			}else{
				tutorialCheckbox.SetCheckbox (true);
			}
		}
		/// <summary>
		/// All three panels are hidden first, so one at most is visible afterwards, and an unknown
		/// name leaves all three hidden. Link always opens on the register view.
		/// </summary>
		public void ShowPanel(string panelName){
			settingsPanel.SetActive (false);
			linkPanel.SetActive (false);
			mergePanel.SetActive (false);
			if (panelName.Equals ("Settings")) {
				settingsPanel.SetActive(true);
			}else if (panelName.Equals ("Link")) {
				linkPanel.SetActive(true);
				loginPanel.SetActive(false);
				registerPanel.SetActive(true);
			}else if (panelName.Equals ("Merge")) {
				mergePanel.SetActive(true);
			}
		}

		public void ShowMergePanel(BsonDocument targetData){
			currentUsernameText.text = Data.PlayerData.Username;
			// Spaces are removed from the rank enum's description to form the sprite name in the
			// ui/badge bundle, so a description such as "Silver II" requests "SilverII".
			string rank = ((PlayerRank)Data.PlayerData.Rank).GetDescriptionValue();
			rank = rank.Replace(" ",string.Empty);
			currentLevelText.text = "Level "+Data.PlayerData.Level;
			currentRank.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge",rank);
			currentRankStarText.text = "x "+Data.PlayerData.RankStar;
			currentMoneyText.text = Data.PlayerData.Money+"";
			currentDiamondText.text = Data.PlayerData.Diamond+"";

			// The target document must hold Username, Rank, Level, StarCount, Money and Diamond
			// with these BSON types; a missing key or a value of another type throws.
			targetUsernameText.text = targetData["Username"].AsString;
			rank = ((PlayerRank)targetData["Rank"].AsInt32).GetDescriptionValue();
			rank = rank.Replace(" ",string.Empty);
			targetLevelText.text = "Level "+targetData["Level"].AsInt32;
			targetRank.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge",rank);
			targetRankStarText.text = "x "+targetData["StarCount"].AsInt32;
			targetMoneyText.text = string.Empty+targetData["Money"].AsInt32;
			targetDiamondText.text = string.Empty+targetData["Diamond"].AsInt32;

			ShowPanel("Merge");
		}

		/// <summary>
		/// Opens the login view inside the link panel without hiding the settings or merge panels.
		/// </summary>
		public void ShowLoginPanel(){
			linkPanel.SetActive (true);
			loginPanel.SetActive (true);
			registerPanel.SetActive (false);
		}

		public override void HideMenu(){
			base.HideMenu ();
		}
	}
}
