/*
 * Drives the three-level conquest menu: a nation grid, a nation's mission list and a single
 * mission's detail, with currConquestMenu recording which level is shown. SetupConquestNationPanel
 * fills the grid, ShowConquestMissionList switches to a nation's list, and
 * ShowConquestMissionDetail stores the tapped MissionPanel so UpdateConquestMissionDetail can read
 * its mission and result. HideMenu steps back one level at a time, and RefreshMenu redraws only
 * the detail level. Nation and mission panels are pooled: new ones are instantiated only when more
 * are needed, and existing ones are reused.
 */
namespace JalnoVik.UI.MainMenu.Conquest
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using MongoDB.Bson;
	using CyroNix;
	using CyroNix.Networking;
	using CyroNix.UI;
	using CyroNix.Utility;
	using JalnoVik.Game;
	using JalnoVik.Data;
	using Assets.Script.JalnoVik;

	public class ConquestMenuUIController : BaseMenuUIController 
	{		
		[Header("Conquest Nation Select Component")]
		[SerializeField] private GameObject conquestNationSelectPanelObject;
		/// <summary>
		/// Pool of nation panels that can start with panels placed in the scene and grows with
		/// clones of conquestNationPanelObject, never shrinking.
		/// </summary>
		[SerializeField] private List<ConquestNationPanel> conquestNationPanelList = new List<ConquestNationPanel>();
		[SerializeField] private TextMeshPro medalText;
		[SerializeField] private ConquestNationPanel conquestNationPanelObject;
		[SerializeField] private Transform conquestNationPanelParent;

		[Header("Conquest Mission Panel Component")]
		[SerializeField] private GameObject conquestMissionPanelObject;
		[SerializeField] private SpriteRenderer mapSprite;
		[SerializeField] private SpriteRenderer flagSprite;
		[SerializeField] private TextMeshPro nationText;

		[Header("Conquest Mission List Component")]
		[SerializeField] private GameObject conquestMissionListPanelObject;
		/// <summary>
		/// Pool of mission rows, grown on demand with clones of missionListPanelObject; rows beyond
		/// the current nation's missions are kept but hidden.
		/// </summary>
		[SerializeField] private List<MissionPanel> missionListPanelList = new List<MissionPanel>();
		[SerializeField] private MissionPanel missionListPanelObject;
		[SerializeField] private Transform missionListPanelParent;

		[Header("Conquest Mission Detail Component")]
		[SerializeField] private GameObject conquestMissionDetailPanelObject;
		[SerializeField] private SpriteRenderer conquestMissionDetailSportIcon;
		[SerializeField] private SpriteRenderer[] conquestMissionDetailMedalSpriteList;
		[SerializeField] private TextMeshPro[] conquestMissionDetailMissionTextList;
		[SerializeField] private TextMeshPro conquestMissionDetailTitleText;
		[SerializeField] private TextMeshPro conquestMissionDetailSportText;
		[SerializeField] private TextMeshPro conquestMissionDetailPlayerNameText;
		[SerializeField] private TextMeshPro conquestMissionDetailPlayerScoreText;
		[SerializeField] private TextMeshPro conquestMissionDetailChallengeText;
		[SerializeField] private TextMeshPro conquestMissionDetailAutoText;
		[SerializeField] private SpriteRenderer conquestMissionDetailChallengeEnergyIcon;
		[SerializeField] private SpriteRenderer conquestMissionDetailAutoEnergyIcon;
		[SerializeField] private ButtonHandler conquestMissionAutoButton;

		[Header("Conquest Reward Panel Component")]
		[SerializeField] private ConquestRewardPopupPanel conquestRewardPopupPanel;
		[SerializeField] private ConquestExperiencePopupPanel conquestExperiencePopupPanel;

		/// <summary>
		/// Current menu level, one of "NationSelect", "MissionList" or "MissionDetail". HideMenu
		/// and RefreshMenu branch on it, and any other value makes both do nothing.
		/// </summary>
		private string currConquestMenu = "NationSelect";
		/// <summary>
		/// Panel whose mission the detail view shows. ShowConquestMissionDetail sets it, and it
		/// must be set before UpdateConquestMissionDetail runs, or before RefreshMenu runs at the
		/// detail level.
		/// </summary>
		private MissionPanel currMissionPanel;

		public void Initialize()
		{
			conquestRewardPopupPanel.SetButton(string.Empty, string.Empty);
			conquestExperiencePopupPanel.SetButton(string.Empty, string.Empty);
		}

		public void SetupConquestNationPanel()
		{
			// Does nothing when ConquestData has no instance, so the grid and medal count stay as
			// they were.
			if (ConquestData.Instance != null)
			{
				for (int i = 0; i < ConquestData.ConquestNationNumber; i++)
				{
					// A panel is cloned only when the pool has fewer entries than
					// ConquestNationNumber; existing panels are refilled in place.
					if (i >= conquestNationPanelList.Count)
					{
						ConquestNationPanel conquestNationListPanel = Instantiate(conquestNationPanelObject, conquestNationPanelParent);
						conquestNationPanelList.Add(conquestNationListPanel);
					}

					conquestNationPanelList[i].SetupConquestNationPanel(
						ConquestData.GetConquestDetail(i).conquestNationality, 
						ConquestData.GetConquestDetail(i).conquestMedalNeeded,
						ConquestData.GetConquestStatus(i));
				}

				medalText.text = PlayerData.TotalCompletedMission.ToString();
			}
		}

		public void ShowConquestMissionList(int nationID)
		{
			conquestNationSelectPanelObject.SetActive(false);
			conquestMissionPanelObject.SetActive(true);
			conquestMissionListPanelObject.SetActive(true);
			currConquestMenu = "MissionList";

			// SetMissionPanel casts the nation ID to CountryCode, so the ID must be a valid value
			// of that enum for the map, flag and name lookups.
			SetMissionPanel(nationID);
			SetMissionList(nationID);
		}

		private void SetMissionPanel(int nationID)
		{
			// The enum name is the sprite key in both the map bundle and the flag bundle.
			mapSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/map", ((CountryCode)nationID).ToString());
			flagSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/flag", ((CountryCode)nationID).ToString());
			nationText.text = ((CountryCode)nationID).GetDescriptionValue();
		}

		private void SetMissionList(int nationID)
		{
			ConquestDetail conquestDetail = ConquestData.GetConquestDetail(nationID);

			// Every pooled row is hidden first, so rows left over from a nation with more missions
			// do not stay visible.
			for(int i = 0; i < missionListPanelList.Count; i++)
			{
				missionListPanelList[i].gameObject.SetActive(false);
			}

			int count = 0;

			// Rows are assigned in the order the mission collection's Values enumerate, one row
			// per mission.
			foreach (ConquestMission conquestMission in conquestDetail.conquestMissionList.Values)
			{
				if (count >= missionListPanelList.Count)
				{
					MissionPanel missionPanel = Instantiate(missionListPanelObject, missionListPanelParent);
					missionListPanelList.Add(missionPanel);
				}

				missionListPanelList[count].gameObject.SetActive(true);
				missionListPanelList[count].SetupMissionList(nationID, conquestMission);

				count++;
			}
		}
			
		public void ShowConquestMissionDetail(MissionPanel missionPanel)
		{
			currMissionPanel = missionPanel;
			UpdateConquestMissionDetail();
		}

		public void ShowConquestRewardPopupPanel(PopupDetail popupDetail)
		{
			conquestRewardPopupPanel.ShowPopup(popupDetail);
		}

		public void ShowConquestExperiencePopupPanel(PopupDetail popupDetail, int gainedExperience, int gainedMoney)
		{
			conquestExperiencePopupPanel.ShowPopup(popupDetail, gainedExperience, gainedMoney);
		}

		public void SetBestParticipant(string username, int score)
		{
			conquestMissionDetailPlayerNameText.text = username;
			conquestMissionDetailPlayerScoreText.text = score.ToString();
		}

		public void UpdateConquestMissionDetail()
		{
			conquestMissionListPanelObject.SetActive(false);
			conquestMissionDetailPanelObject.SetActive(true);
			currConquestMenu = "MissionDetail";

			// Relies on currMissionPanel having been set. The sport enum's name plus "Icon" forms
			// the sprite key.
			conquestMissionDetailSportIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/sporticon", ((Sport)currMissionPanel.ConquestMission.sportID) + "Icon");
			// Only the last two digits of the mission ID are shown; for example, ID 1203 gives
			// "Mission 3".
			conquestMissionDetailTitleText.text = "Mission " + currMissionPanel.ConquestMission.conquestMissionID % 100;
			conquestMissionDetailSportText.text = ((Sport) currMissionPanel.ConquestMission.sportID).GetCustomDescription().Value1;

			conquestMissionDetailChallengeText.text = "CHALLENGE " + currMissionPanel.ConquestMission.energyCost;
			conquestMissionDetailAutoText.text = "AUTO " + currMissionPanel.ConquestMission.energyCost;

			// Auto mode stays enabled only if all three medals below are earned; any incomplete
			// one clears this flag.
			bool isAutoEnabled = true;

			// Assumes the result's completion list, the mission's detail list and both the medal
			// and text arrays each have at least three entries.
			for(int i = 0; i < 3; i++)
			{
				if (currMissionPanel.ConquestResult.missionCompleteList[i] == true)
				{
					conquestMissionDetailMedalSpriteList[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIcon");
				}
				else
				{
					isAutoEnabled = false;
					conquestMissionDetailMedalSpriteList[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIconPassive");
				}

				conquestMissionDetailMissionTextList[i].text = MissionData.GetMissionDescription(currMissionPanel.ConquestMission.conquestMissionDetailList[i].missionID, currMissionPanel.ConquestMission.conquestMissionDetailList[i].conditionValue);
			}

			if (isAutoEnabled)
			{
				conquestMissionAutoButton.SetActive();
			}
			else
			{
				conquestMissionAutoButton.SetInactive();
			}

			// Positioning waits until the end of the frame so the text bounds reflect the
			// CHALLENGE and AUTO labels set above.
			CoroutineHelper.StartQualetraWaitForEndFrame(() => { SetTextPosition(); });
		}

		private void SetTextPosition()
		{
			// Places each energy icon 0.125 units beyond half the label's width; for example, a
			// label 2.0 wide puts the icon at x = 1.125.
			var textSize = conquestMissionDetailChallengeText.textBounds.size.x;
			conquestMissionDetailChallengeEnergyIcon.transform.localPosition = new Vector3(textSize / 2 + 0.125f, 0, 0);

			textSize = conquestMissionDetailAutoText.textBounds.size.x;
			conquestMissionDetailAutoEnergyIcon.transform.localPosition = new Vector3(textSize / 2 + 0.125f, 0, 0);
		}

		public void RefreshMenu()
		{
			// Only the detail level is redrawn, so updated medals and auto-button state appear
			// after a refresh; the other levels are left as they are.
			switch (currConquestMenu)
			{
				case "NationSelect":
				{
					break;
				}
				case "MissionList":
				{
					break;
				}
				case "MissionDetail":
				{
					UpdateConquestMissionDetail();
					break;
				}
			}
		}

		public override void HideMenu()
		{
			// Works as a back step: the detail returns to the list, and the list returns to the
			// nation grid. Only at the nation grid does it hide the menu and ask for the Home
			// menu.
			switch (currConquestMenu)
			{
				case "NationSelect":
				{
					base.HideMenu();
					Messenger.Broadcast<string>("ShowMenuEvent", "Home");
					break;
				}
				case "MissionList":
				{
					conquestNationSelectPanelObject.SetActive(true);
					conquestMissionPanelObject.SetActive(false);
					conquestMissionListPanelObject.SetActive(false);
					// The grid is rebuilt on return so nation status and the medal count reflect
					// progress made since it was last shown.
					SetupConquestNationPanel();
					currConquestMenu = "NationSelect";
					break;
				}
				case "MissionDetail":
				{
					conquestMissionDetailPanelObject.SetActive(false);
					// The list is rebuilt from GameManager.ConquestID, which this method reads but
					// does not set.
					ShowConquestMissionList(GameManager.ConquestID);
					currConquestMenu = "MissionList";
					break;
				}
			}
		}
	}
}
