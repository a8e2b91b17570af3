/*
 * Holds one unit's stats and progression, loaded from a BSON document or copied from another
 * UnitData. From rank and level it derives the level cap, the experience needed and the scaled
 * stats. AddExperienceUnit spends experience across level-ups up to MaxLevel, and PromoteUnit
 * moves the unit to the next rank at level 1. The default ordering and three comparers sort units
 * by level, rank or name, higher values first, with name ascending as the last tie-break.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MongoDB.Bson;
using System;
using JalnoVik.Character;

namespace JalnoVik.Data{
	public class UnitData : IComparable<UnitData> {
		private string unitID;
		private int nationality;
		private string unitName;
		private int sportID;
		private Gender gender;
		private int skinColor;
		private int hairIndex;
		private int eyeIndex;

		private int maxTrainingEnergy;

		private bool inTeam;
		private UnitRank rank;
		private int level;
		private int experience;
		private int rankUpCount;

		private List<UnitStatus> unitStatus = new List<UnitStatus>();

		public UnitData () {

		}

		public string UnitID { get { return unitID; } }
		public int Nationality { get { return nationality; } }
		public string UnitName { get { return unitName; } }
		public int SportID { get { return sportID; } }
		public Gender Gender { get { return gender; } }
		public int SkinColor { get { return skinColor; } }
		public int HairIndex { get { return hairIndex; } }
		public int EyeIndex { get { return eyeIndex; } }

		public List<UnitStatus> UnitSportStatus { get { return unitStatus; } }
		public int CalculatedUnitStatus(int statusIndex) {
			// Growth times level is truncated, not rounded: base 50, growth 2.5 and level 3 give
			// 50 + 7 = 57.
			return unitStatus[statusIndex].statusBaseValue + (int)(unitStatus[statusIndex].statusGrowth * level);
		}
		public int MaxTrainingEnergy { get { return maxTrainingEnergy; } }

		public bool InTeam { get { return inTeam; } }
		public UnitRank Rank { get { return rank; } }
		public int Level { get { return level; } }
		public int MaxLevel {
			get {
				int value = 0;

				// Ten levels per rank step: a rank with numeric value 2 caps at 30. SS adds 10
				// more and SSS adds 20 more.
				value = ((int)rank + 1) * 10;
				if (rank == UnitRank.SS) {
					value += 10;
				} else if (rank == UnitRank.SSS) {
					value += 20;
				}

				return value;
			}
		}
		public int Experience { get { return experience; } }
		/// <summary>
		/// nextLevelExp is the required xp to next level.
		/// </summary>
		/// <value>The next level exp.</value>
		public int NextLevelExp { 
			get {
				if(level < MaxLevel) {
					// Level 1 gives ceil(9 + 0.5) * 10 = 100, and level 10 gives ceil(9 + 41.2 /
					// 2) * 10 = 300. AddExperienceUnit uses the same formula.
					return (int)Math.Ceiling(9 + Math.Pow(Level, 1.615) / 2) * 10; 
				}

				return 0;
			} 
		}

		public int RankUpCount { get { return rankUpCount; } set{ rankUpCount = value; } }

		public void SetUnitData(BsonDocument unitData) {
			unitID = unitData ["UnitID"].AsString;
			nationality = unitData ["Nationality"].AsInt32;
			unitName = unitData ["UnitName"].AsString;
			sportID = unitData ["SportID"].AsInt32;
			gender = (Gender)unitData ["Gender"].AsInt32;
			skinColor = unitData ["SkinColor"].AsInt32;
			hairIndex = unitData ["HairIndex"].AsInt32;
			eyeIndex = unitData ["EyeIndex"].AsInt32;

			// Exactly three stats are read, so UnitStatus must hold at least three entries.
			// Existing UnitStatus objects are reused, so references held elsewhere see the new
			// values.
			for (int i = 0; i < 3; i++) {
				UnitStatus newStatus;
				if (i >= unitStatus.Count) {
					newStatus = new UnitStatus ();
					unitStatus.Add (newStatus);
				} else {
					newStatus = unitStatus [i];
				}

				newStatus.statusBaseValue = unitData ["UnitStatus"][i]["Value"].AsInt32;
				newStatus.statusGrowth = (float)unitData ["UnitStatus"][i]["Growth"].AsDouble;
			}

			inTeam = unitData ["InTeam"].AsBoolean;	
			// Rank is stored by member name; Enum.Parse throws ArgumentException for a name that
			// UnitRank does not define.
			rank = (UnitRank)Enum.Parse(typeof(UnitRank),unitData ["Rank"].AsString);
			level = unitData ["Level"].AsInt32;
			experience = unitData ["Exp"].AsInt32;
			rankUpCount = unitData ["RankUpCount"].AsInt32;
		}

		public void SetUnitData(UnitData unitData) {
			this.unitID = unitData.UnitID;
			this.nationality = unitData.Nationality;
			this.unitName = unitData.UnitName;
			this.sportID = unitData.SportID;
			this.gender = unitData.Gender;
			this.skinColor = unitData.SkinColor;
			this.hairIndex = unitData.HairIndex;
			this.eyeIndex = unitData.EyeIndex;

			for (int i = 0; i < 3; i++) {
				UnitStatus newStatus;
				if (i >= unitStatus.Count) {
					newStatus = new UnitStatus ();
					unitStatus.Add (newStatus);
				} else {
					newStatus = unitStatus [i];
				}

				// Values are copied into this unit's own UnitStatus objects, so later changes to
				// the source's stats do not reach this copy.
				newStatus.statusBaseValue = unitData.unitStatus[i].statusBaseValue;
				newStatus.statusGrowth = unitData.unitStatus[i].statusGrowth;
			}

			inTeam = unitData.InTeam;	
			this.rank = unitData.Rank;
			this.level = unitData.Level;
			this.experience = unitData.Experience;
		}

		public void SetTeamStatus(bool inTeam) {
			this.inTeam = inTeam;
		}

		public class UnitStatus {
			public string statusName;
			public int statusBaseValue;
			public float statusGrowth;
		}

		public void AddExperienceUnit(int gainedExperience) {
			if (Level < MaxLevel) {
				int neededXp = (int)Math.Ceiling(9 + Math.Pow(Level, 1.615) / 2) * 10;
				// This is the experience left after filling the current level. Example: level 1
				// with 40 xp gains 130, needs 100 and has 70 left; level 2 needs 110, so the unit
				// ends at level 2 with 70.
				int remainXp = gainedExperience - (neededXp - experience);
				if (experience + gainedExperience >= neededXp) {
					experience = 0;
					DoLevelUp();
					// Recursion carries the remainder into further level-ups. Once MaxLevel is
					// reached the remainder is dropped and experience stays 0.
					AddExperienceUnit(remainXp);
				} else {
					experience += gainedExperience;
				}
			}
		}

		private void DoLevelUp() {
			level++;
		}

		public void PromoteUnit() {
			// Promotion restarts the unit at level 1 under the next rank.
			level = 1;
			rank = (UnitRank)((int)rank + 1);
			rankUpCount++;
		}

		public int CompareTo (UnitData other)
		{
			// Higher level sorts first, so a level 12 unit comes before a level 5 one; equal
			// levels compare as 0.
			if (Level < other.Level) {
				return 1;
			} else if (Level > other.Level) {
				return -1;
			} else {
				return 0;
			}
		}
	}

	public class UnitData_SortByName : IComparer<UnitData> {
		public int Compare(UnitData x, UnitData y) {
			// string.Compare without options is culture-sensitive, so name order follows the
			// current culture.
			return string.Compare(x.UnitName,y.UnitName);
		}
	}

	public class UnitData_SortByRank : IComparer<UnitData> {
		public int Compare(UnitData x, UnitData y) {
			// Higher rank comes first, then higher level, then name ascending.
			if (x.Rank < y.Rank) {
				return 1;
			} else if (x.Rank > y.Rank) {
				return -1;
			} else {
				if (x.Level < y.Level) {
					return 1;
				} else if (x.Level > y.Level) {
					return -1;
				} else {
					return string.Compare(x.UnitName,y.UnitName);
				}
			}
		}
	}

	public class UnitData_SortByLevel : IComparer<UnitData> {
		public int Compare(UnitData x, UnitData y) {
			// Uses the same keys as the rank sort, with level and rank swapped in priority.
			if (x.Level < y.Level) {
				return 1;
			} else if (x.Level > y.Level) {
				return -1;
			} else {
				if (x.Rank < y.Rank) {
					return 1;
				} else if (x.Rank > y.Rank) {
					return -1;
				} else {
					return string.Compare(x.UnitName,y.UnitName);
				}
			}
		}
	}
}
