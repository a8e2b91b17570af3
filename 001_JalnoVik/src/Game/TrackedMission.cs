/*
 * Holds one conquest mission tracked during play, pairing its conquest entry with the mission
 * definition looked up by ID and mapping each mission type to its required value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JalnoVik.Data;

namespace JalnoVik.Game
{
	[Serializable]
	public class TrackedMission
	{
		public ConquestMissionDetail conquestMissionDetail;
		public MissionDetail missionDetail;
		public Dictionary<MissionType, float> conditionValue = new Dictionary<MissionType, float>();
		public bool isSuccess = false;

		public TrackedMission()
		{
		}

		public void SetTrackedMission(ConquestMissionDetail _conquestMissionDetail)
		{
			conquestMissionDetail = _conquestMissionDetail;
			missionDetail = MissionData.GetMissionDetail(conquestMissionDetail.missionID);

			conditionValue = new Dictionary<MissionType, float>();
			// Entries are paired by index, so conquestMissionDetail.conditionValue needs at least
			// as many items as missionType, and a repeated mission type makes Dictionary.Add
			// throw.
			for (int i = 0; i < missionDetail.missionType.Count; i++) 
			{
				Debug.Log(missionDetail.missionType[i]);
				Debug.Log(conquestMissionDetail.conditionValue[i]);
				conditionValue.Add(missionDetail.missionType[i], conquestMissionDetail.conditionValue[i]);
			}
		}
	}
}
