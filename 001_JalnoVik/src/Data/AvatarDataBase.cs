/*
 * Builds a static catalogue of avatar items and named sets of them from one BSON document, plus
 * two ID lists that GetFixedGender maps to "Male" or "Female". SetAvatarData loads the AvatarData
 * array into AvatarDetail entries before the AvatarSetData array, because each AvatarSetDetail
 * resolves its content IDs through GetAvatarData. The per-slot getters read an AvatarDetail's map
 * from slot name to index. Every static getter reads instance, which SetAvatarData creates, so
 * SetAvatarData must be called first.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;

namespace JalnoVik.Data{
	public class AvatarData {
		static AvatarData instance;
		public Dictionary<string,AvatarSetDetail> avatarSetListData = new Dictionary<string,AvatarSetDetail> ();
		public Dictionary<string,AvatarDetail> avatarListData = new Dictionary<string,AvatarDetail> ();
		public List<string> fixedMaleAvatar = new List<string> ();
		public List<string> fixedFemaleAvatar = new List<string> ();

		public AvatarData () {

		}

		public static AvatarData Instance { get { return instance; } }
		public static void SetAvatarData(BsonDocument data) {
			if (instance == null) {
				instance = new AvatarData ();
			}

			for (int i = 0; i < data ["AvatarData"].AsBsonArray.Count; i++) {
				BsonDocument avatarData = data ["AvatarData"][i].AsBsonDocument;

				// An ID that is already loaded is skipped, so a later call never updates an
				// existing entry; the first document's details stay.
				if (!instance.avatarListData.ContainsKey (avatarData ["AvatarID"].AsString)) {
					instance.avatarListData.Add (avatarData ["AvatarID"].AsString, new AvatarDetail ());
					instance.avatarListData [avatarData ["AvatarID"].AsString].SetAvatarDetails (avatarData);
				}
			}

			for (int i = 0; i < data ["AvatarSetData"].AsBsonArray.Count; i++) {
				BsonDocument avatarSetData = data ["AvatarSetData"][i].AsBsonDocument;

				// Sets follow the same first-wins rule. A set whose content names an ID absent
				// from avatarListData throws KeyNotFoundException while loading.
				if (!instance.avatarSetListData.ContainsKey (avatarSetData ["AvatarSetID"].AsString)) {
					instance.avatarSetListData.Add (avatarSetData ["AvatarSetID"].AsString, new AvatarSetDetail ());
					instance.avatarSetListData [avatarSetData ["AvatarSetID"].AsString].SetAvatarSetDetail (avatarSetData);
				}
			}

			// Unlike the dictionaries, the fixed lists are cleared and rebuilt on every call, so
			// they match the latest document.
			instance.fixedMaleAvatar.Clear ();
			for (int i = 0; i < data ["FixedMaleAvatar"].AsBsonArray.Count; i++) {
				instance.fixedMaleAvatar.Add (data ["FixedMaleAvatar"] [i].AsString);
			}

			instance.fixedFemaleAvatar.Clear ();
			for (int i = 0; i < data ["FixedFemaleAvatar"].AsBsonArray.Count; i++) {
				instance.fixedFemaleAvatar.Add (data ["FixedFemaleAvatar"] [i].AsString);
			}
		}

		public static AvatarSetDetail GetAvatarSetData(string avatarSetID){
			return instance.avatarSetListData[avatarSetID];
		}

		public static AvatarDetail GetAvatarData(string avatarID){
			return instance.avatarListData [avatarID];
		}

		public static string GetFixedGender(string avatarID){
			// The male list is checked first, so an ID in both lists yields "Male"; an ID in
			// neither yields string.Empty.
			for (int i = 0; i < instance.fixedMaleAvatar.Count; i++) {
				if (avatarID == instance.fixedMaleAvatar [i]) {
					return "Male";
				}
			}

			for (int i = 0; i < instance.fixedFemaleAvatar.Count; i++) {
				if (avatarID == instance.fixedFemaleAvatar [i]) {
					return "Female";
				}
			}

			return string.Empty;
		}

		public static int GetHairIndex(string avatarID){
			// Throws KeyNotFoundException if the avatar or its "Hair" slot is missing. The other
			// slot getters behave the same way with their own slot names.
			return instance.avatarListData [avatarID].avatarSlotIndex ["Hair"];
		}

		public static int GetEyeIndex(string avatarID){
			return instance.avatarListData [avatarID].avatarSlotIndex ["Eye"];
		}

		public static int GetClothesIndex(string avatarID){
			return instance.avatarListData [avatarID].avatarSlotIndex ["Body"];
		}

		public static int GetPantsIndex(string avatarID){
			return instance.avatarListData [avatarID].avatarSlotIndex ["Pants"];
		}

		public static int GetShoesIndex(string avatarID){
			return instance.avatarListData [avatarID].avatarSlotIndex ["Shoes"];
		}

		public static int GetAccesoriesIndex(string avatarID){
			// Unlike the slot getters above, this one returns -1 for an empty ID without a lookup;
			// any other unknown ID still throws.
			if (avatarID == string.Empty) {
				return -1;
			}
				   
			return instance.avatarListData [avatarID].avatarSlotIndex ["Accessory"];
		}
	}

	public class AvatarSetDetail{
		public string avatarSetID;
		public string avatarSetName;
		/// <summary>
		/// Holds the same AvatarDetail objects that avatarListData holds, in AvatarSetContent
		/// order; a repeated ID appears more than once.
		/// </summary>
		public AvatarDetail[] avatarSetContent;

		public AvatarSetDetail(){

		}

		public void SetAvatarSetDetail(BsonDocument data){
			avatarSetID = data ["AvatarSetID"].AsString;
			avatarSetName = data ["AvatarSetName"].AsString;
			BsonArray contentArray= data ["AvatarSetContent"].AsBsonArray;
			avatarSetContent = new AvatarDetail[contentArray.Count];
			for (int i = 0; i < contentArray.Count; i++) {
				avatarSetContent [i] = AvatarData.GetAvatarData (contentArray [i].AsString);
			}
		}
	}

	public class AvatarDetail{
		public string avatarID;
		public string avatarName;
		public string avatarDescription;
		public AvatarEffect avatarEffects;
		public string avatarType;
		public int avatarPriceType;
		public int avatarPrice;

		/// <summary>
		/// Maps a slot name such as "Hair" or "Accessory" to an index; the AvatarData getters look
		/// up these exact names.
		/// </summary>
		public Dictionary<string,int> avatarSlotIndex = new Dictionary<string,int>();

		public AvatarDetail(){

		}

		public void SetAvatarDetails(BsonDocument data){
			avatarID = data ["AvatarID"].AsString;
			avatarName = data ["AvatarName"].AsString;
			avatarDescription = data ["AvatarDescription"].AsString;
			avatarEffects = new AvatarEffect ();
			avatarEffects.SetAvatarEffect (data ["AvatarEffects"].AsBsonDocument);
			avatarType = data ["AvatarType"].AsString;
			avatarPriceType = data ["AvatarPriceType"].AsInt32;
			avatarPrice = data ["AvatarPrice"].AsInt32;

			for (int i = 0; i < data ["AvatarIndex"].AsBsonArray.Count; i++) {
				// Add throws ArgumentException on a repeated Slot name, so each slot may appear
				// once per entry. This runs once per AvatarDetail because SetAvatarData fills only
				// new entries.
				avatarSlotIndex.Add (data ["AvatarIndex"] [i] ["Slot"].AsString, data ["AvatarIndex"][i]["Index"].AsInt32);
			}
		}
	}

	public class AvatarEffect{
		public string effectType;
		public int effectValue;

		public AvatarEffect(){

		}

		public void SetAvatarEffect(BsonDocument data){
			effectType = data ["EffectType"].AsString;
			effectValue = data ["EffectValue"].AsInt32;
		}
	}
}
