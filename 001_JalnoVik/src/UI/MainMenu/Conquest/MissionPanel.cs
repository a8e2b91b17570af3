/*
 * One row in a nation's mission list. SetupMissionList stores the nation ID and mission, looks up
 * the player's result for that mission, and draws the row's sport icon, title and three medals.
 * The controller reads the stored values through the three properties when it opens the mission
 * detail view.
 */
namespace JalnoVik.UI.MainMenu.Conquest
{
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

	public class MissionPanel : MonoBehaviour 
	{
		[SerializeField] private SpriteRenderer sportIcon;
		[SerializeField] private SpriteRenderer[] medalSpriteList;
		[SerializeField] private TextMeshPro missionTitleText;
		[SerializeField] private TextMeshPro missionSportText;

		private int conquestID;
		private ConquestResult conquestResult;
		private ConquestMission conquestMission;

		public int ConquestID
		{
			get
			{
				return conquestID;
			}
		}

		public ConquestResult ConquestResult
		{
			get
			{
				return conquestResult;
			}
		}

		public ConquestMission ConquestMission
		{
			get
			{
				return conquestMission;
			}
		}

		public void SetupMissionList(int nationID, ConquestMission mission)
		{
			conquestID = nationID;
			conquestResult = PlayerData.GetConquestResultData(conquestID, mission.conquestMissionID);
			conquestMission = mission;

			UnityEngine.Debug.Log(conquestMission.conquestMissionID);

			sportIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/sporticon", ((Sport) mission.sportID) + "Icon");
			// Uses the same last-two-digit numbering as the detail view; for example, ID 1203
			// shows "Mission 3".
			missionTitleText.text = "Mission " + conquestMission.conquestMissionID % 100;
			missionSportText.text = "" + ((Sport) mission.sportID).GetCustomDescription().Value1;

			// Earned medals get the active sprite in full white; unearned ones get the passive
			// sprite tinted (26, 48, 73). Expects at least three entries in the completion list
			// and in the sprite array.
			for(int i = 0; i < 3; i++)
			{
				if (conquestResult.missionCompleteList[i] == true)
				{
					medalSpriteList[i].color = new Color(1f, 1f, 1f);
					medalSpriteList[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIcon");
				}
				else
				{
					medalSpriteList[i].color = new Color32(26, 48, 73, 255);
					medalSpriteList[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/conquest", "MedallionIconPassive");
				}
			}
		}
	}
}
