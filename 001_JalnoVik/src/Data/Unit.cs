/*
 * Stores the player's athletes in two maps: all units keyed by sport ID and then unit ID, and one
 * equipped unit per sport. SetUnitData rebuilds both maps from a BSON array, and each unit flagged
 * InTeam becomes the equipped one for its sport. Later calls add, level, promote, equip or remove
 * units in place. Both maps are created by SetUnitData, so it must run before any other method.
 */
using UnityEngine;
using MongoDB.Bson;
using System.Collections.Generic;
using System;

namespace JalnoVik.Data
{
    public class Unit
    {
        private Dictionary<int, Dictionary<string, UnitData>> unitList;
        private Dictionary<int, UnitData> equippedUnitList;

        public Unit()
        {
            
        }

        public void SetUnitData(BsonArray unitArray)
        {
            if (unitList == null)
            {
                unitList = new Dictionary<int, Dictionary<string, UnitData>>();
            }
            // Reloading clears both maps but keeps the same dictionary objects.
            unitList.Clear();

            if (equippedUnitList == null)
            {
                equippedUnitList = new Dictionary<int, UnitData>();
            }
            equippedUnitList.Clear();

            for (int i = 0; i < unitArray.Count; i++)
            {
                AddUnit(unitArray[i].AsBsonDocument);
            }
        }

        public UnitData GetUnitData(string unitID, int sportID)
        {
            // A sport with no units throws KeyNotFoundException, while a missing unit in a known
            // sport returns null.
            if (unitList[sportID].ContainsKey(unitID))
            {
                return unitList[sportID][unitID];
            }

            return null;
        }

        public Dictionary<string, UnitData> GetAllUnitData(int sportID)
        {
            // Returns the live inner dictionary, which throws for a sport with no units.
            return unitList[sportID];
        }

        /// <summary>
        /// Sport value 0 is skipped, and any other Sport value without an entry is skipped as
        /// well.
        /// </summary>
        public bool IsOwnAthleteRank(UnitRank unitRank)
        {
            Array allSports = Enum.GetValues(typeof(Sport));
            List<int> allSportIDs = new List<int>();
            for (int i = 0; i < allSports.Length; i++)
            {
                if ((int)allSports.GetValue(i) == 0) continue;
                allSportIDs.Add((int)allSports.GetValue(i));
            }

            for (int j = 0; j < allSportIDs.Count; j++)
            {
                if (!unitList.ContainsKey(allSportIDs[j])) continue;
                foreach (var item in unitList[allSportIDs[j]])
                {
                    if(item.Value.Rank == unitRank)
                    {
                        return true;
                    }                    
                }
            }            

            return false;
        }

        private void AddUnit(BsonDocument unitData)
        {
            if (!unitList.ContainsKey(unitData["SportID"].AsInt32))
            {
                unitList[unitData["SportID"].AsInt32] = new Dictionary<string, UnitData>();
            }

            Dictionary<string, UnitData> unitTemp = unitList[unitData["SportID"].AsInt32];

            UnitData unit;

            // A unit seen before is updated in place, so earlier references to it stay current.
            if (!unitTemp.ContainsKey(unitData["UnitID"].AsString))
            {
                unit = new UnitData();
                unit.SetUnitData(unitData);
                unitTemp.Add(unit.UnitID, unit);
            }
            else
            {
                unit = unitTemp[unitData["UnitID"].AsString];
                unit.SetUnitData(unitData);
            }

            // Within one sport, the last in-team unit in the array becomes the equipped one.
            if (unit.InTeam == true)
            {
                if (equippedUnitList.ContainsKey(unit.SportID))
                {
                    equippedUnitList[unit.SportID] = unit;
                }
                else
                {
                    equippedUnitList.Add(unit.SportID, unit);
                }
            }
        }
        
        public void AddExperienceUnit(string unitID, int sportID, int gainedExperience)
        {
            if (unitList[sportID].ContainsKey(unitID))
            {
                unitList[sportID][unitID].AddExperienceUnit(gainedExperience);
            }
        }

        public void AddUnit(UnitData unitData)
        {
            if (!unitList.ContainsKey(unitData.SportID))
            {
                unitList[unitData.SportID] = new Dictionary<string, UnitData>();
            }

            Dictionary<string, UnitData> unitTemp = unitList[unitData.SportID];

            // A new unit is stored as the object passed in. A known unit keeps its stored object
            // and has the new data copied into it. Equipped state is not touched in either case.
            if (!unitTemp.ContainsKey(unitData.UnitID))
            {                
                unitTemp.Add(unitData.UnitID, unitData);
            }
            else
            {
                UnitData unit = unitTemp[unitData.UnitID];
                unit.SetUnitData(unitData);
            }
        }
        
        public void EquipUnit(string unitID, int sportID)
        {
            UnitData unitData = GetUnitData(unitID, sportID);

            // The previously equipped unit is marked out of the team before the new one is marked
            // in. The unit must exist, since a null from GetUnitData would throw here.
            if (equippedUnitList.ContainsKey(unitData.SportID))
            {
                equippedUnitList[unitData.SportID].SetTeamStatus(false);
                equippedUnitList[unitData.SportID] = unitData;
                equippedUnitList[unitData.SportID].SetTeamStatus(true);

            }
            else
            {
                equippedUnitList.Add(unitData.SportID, unitData);
                equippedUnitList[unitData.SportID].SetTeamStatus(true);
            }
        }

        public void PromoteUnit(string unitID, int sportID)
        {
            if (unitList[sportID].ContainsKey(unitID))
            {
                // Promotion happens only when the unit is at its maximum level; otherwise the call
                // does nothing.
                if(unitList[sportID][unitID].Level == unitList[sportID][unitID].MaxLevel)
                {
                    unitList[sportID][unitID].PromoteUnit();
                }
            }
        }

        public void RetireUnit(string unitID, int sportID)
        {
            if (unitList[sportID].ContainsKey(unitID))
            {
                // Only the sport map changes, so an equipped entry for this unit stays in
                // equippedUnitList.
                unitList[sportID].Remove(unitID);
            }
        }

        public string GetEquippedUnit(int sportID)
        {
            // Throws KeyNotFoundException when nothing is equipped for the sport.
            return equippedUnitList[sportID].UnitID;
        }
        
    }
}
