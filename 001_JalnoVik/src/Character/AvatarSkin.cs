/*
 * Holds lookup tables from an integer index to a name string, loaded from BSON arrays of documents
 * with AvatarIndex and AvatarName fields. AvatarComponentData does the work. AvatarSkin,
 * AvatarHair, AvatarEyes, AvatarClothes, AvatarPants, AvatarShoes and AvatarAccessories each keep
 * their own static AvatarComponentData and forward every call to it, so each class keeps a
 * separate table. Each static LoadData creates its table on first use, so it must run before any
 * getter of the same class, whose instance is null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using MongoDB.Bson;

namespace JalnoVik.Character{
	public class AvatarComponentData{
		/// <summary>
		/// Keyed by AvatarIndex, and the keys need not be contiguous; later loads add or overwrite
		/// entries but never remove them.
		/// </summary>
		private Dictionary<int, string> avatarDetailList = new Dictionary<int, string>();
		public AvatarComponentData () {

		}

		public void LoadData(BsonArray avatarData) {
			for (int i = 0; i < avatarData.Count; i++) {
				// Indexer assignment is used rather than Add, so a repeated AvatarIndex, within
				// one array or across loads, replaces the earlier name instead of throwing.
				avatarDetailList[avatarData[i]["AvatarIndex"].AsInt32] = avatarData [i]["AvatarName"].AsString;
			}
		}

		public string GetAvatarValue(int avatarIndex) {
			// The dictionary indexer throws KeyNotFoundException for an index that was never
			// loaded.
			return avatarDetailList [avatarIndex];
		}

		public int GetAvatarCount(){
			int avatarCount = 0;
			foreach (var entry in avatarDetailList) {
				// Only keys below 4000 are counted: keys 0, 1, 2 and 4001 give a count of 3.
				if (entry.Key < 4000) {
					avatarCount++;
				}
			}

			return avatarCount;
		}

		public int GetRandomAvatar(){
			// Unity's integer Range excludes its maximum, so a count of 3 gives 0, 1 or 2. The
			// result is a number in that range, not a key drawn from the table.
			return UnityEngine.Random.Range (0, GetAvatarCount());
		}
	}

	public class AvatarSkin {
		public static AvatarComponentData instance;
		public AvatarSkin () {
		}

		public static void LoadData(BsonArray avatarData) {
			if (instance == null) {
				instance = new AvatarComponentData ();
			}

			instance.LoadData (avatarData);
		}

		public static string GetAvatarValue(int avatarIndex) {
			return instance.GetAvatarValue (avatarIndex);
		}

		public static int GetAvatarCount(){
			return instance.GetAvatarCount ();
		}

		public static int GetRandomAvatar(){
			return instance.GetRandomAvatar ();
		}
	}

	public class AvatarHair {
		/// <summary>
		/// Separate from AvatarSkin.instance, so hair entries never mix with skin entries even when
		/// their indices overlap.
		/// </summary>
		public static AvatarComponentData instance;
		public AvatarHair () {
		}

		public static void LoadData(BsonArray avatarData) {
			if (instance == null) {
				instance = new AvatarComponentData ();
			}

			instance.LoadData (avatarData);
		}

		public static string GetAvatarValue(int avatarIndex) {
			return instance.GetAvatarValue (avatarIndex);
		}

		public static int GetAvatarCount(){
			return instance.GetAvatarCount ();
		}

		public static int GetRandomAvatar(){
			return instance.GetRandomAvatar ();
		}
	}

	public class AvatarEyes {
		public static AvatarComponentData instance;
		public AvatarEyes () {
		}

		public static void LoadData(BsonArray avatarData) {
			if (instance == null) {
				instance = new AvatarComponentData ();
			}

			instance.LoadData (avatarData);
		}

		public static string GetAvatarValue(int avatarIndex) {
			return instance.GetAvatarValue (avatarIndex);
		}

		public static int GetAvatarCount(){
			return instance.GetAvatarCount ();
		}

		public static int GetRandomAvatar(){
			return instance.GetRandomAvatar ();
		}
	}

	public class AvatarClothes {
		public static AvatarComponentData instance;
		public AvatarClothes () {
		}

		public static void LoadData(BsonArray avatarData) {
			if (instance == null) {
				instance = new AvatarComponentData ();
			}

			instance.LoadData (avatarData);
		}

		public static string GetAvatarValue(int avatarIndex) {
			return instance.GetAvatarValue (avatarIndex);
		}

		public static int GetAvatarCount(){
			return instance.GetAvatarCount ();
		}

		public static int GetRandomAvatar(){
			return instance.GetRandomAvatar ();
		}
	}

	public class AvatarPants {
		public static AvatarComponentData instance;
		public AvatarPants () {
		}

		public static void LoadData(BsonArray avatarData) {
			if (instance == null) {
				instance = new AvatarComponentData ();
			}

			instance.LoadData (avatarData);
		}

		public static string GetAvatarValue(int avatarIndex) {
			return instance.GetAvatarValue (avatarIndex);
		}

		public static int GetAvatarCount(){
			return instance.GetAvatarCount ();
		}

		public static int GetRandomAvatar(){
			return instance.GetRandomAvatar ();
		}
	}

	public class AvatarShoes {
		public static AvatarComponentData instance;
		public AvatarShoes () {
		}

		public static void LoadData(BsonArray avatarData) {
			if (instance == null) {
				instance = new AvatarComponentData ();
			}

			instance.LoadData (avatarData);
		}

		public static string GetAvatarValue(int avatarIndex) {
			return instance.GetAvatarValue (avatarIndex);
		}

		public static int GetAvatarCount(){
			return instance.GetAvatarCount ();
		}

		public static int GetRandomAvatar(){
			return instance.GetRandomAvatar ();
		}
	}

	public class AvatarAccessories {
		public static AvatarComponentData instance;
		public AvatarAccessories () {
		}

		public static void LoadData(BsonArray avatarData) {
			if (instance == null) {
				instance = new AvatarComponentData ();
			}

			instance.LoadData (avatarData);
		}

		public static string GetAvatarValue(int avatarIndex) {
			return instance.GetAvatarValue (avatarIndex);
		}

		public static int GetAvatarCount(){
			return instance.GetAvatarCount ();
		}

		public static int GetRandomAvatar(){
			return instance.GetRandomAvatar ();
		}
	}
}
