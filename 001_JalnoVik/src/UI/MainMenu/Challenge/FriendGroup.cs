/*
 * Displays one friend row: name, level, status icon and, for full friend data, a rank badge. The
 * row also keeps the user ID, username, status and blocked flag so the menu can read them back.
 * One overload fills it from a FriendData held by PlayerData, and the other from a BsonDocument in
 * a server reply. Rows are reused, so each setup overwrites the previous friend's values.
 */
using System;

using UnityEngine;
using TMPro;

using JalnoVik.Data;
using MongoDB.Bson;

using CyroNix;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Challenge
{
	[Serializable]
	public class FriendGroup : MonoBehaviour
	{
		[SerializeField] private TextMeshPro nameText;
		[SerializeField] private TextMeshPro levelText;
		[SerializeField] private SpriteRenderer avatarSprite;
		[SerializeField] private SpriteRenderer flagSprite;
		[SerializeField] private SpriteRenderer badgeSprite;
		[SerializeField] private SpriteRenderer friendStatusOnlineSprite;
		[SerializeField] private SpriteRenderer friendStatusBusySprite;
		[SerializeField] private SpriteRenderer friendStatusOfflineSprite;

		private string userID;
		private string username;
		private bool isBlocked;
		/// <summary>
		/// Status stored as an int and compared against FriendStatus values. It only decides which
		/// status sprite is visible.
		/// </summary>
		private int friendStatus;

		public string UserID
		{
			get { return userID; }
		}

		public string Username
		{
			get { return username; }
		}

		public bool IsBlocked
		{
			get { return isBlocked; }
			// The setter lets the blocked state change on the row without running setup again.
			set { isBlocked = value; }
		}

		public void SetupFriendGroup(FriendData friendData)
		{
			userID = friendData.UserID;
			username = friendData.Username;
			friendStatus = friendData.UserStatus;
			isBlocked = friendData.IsBlocked;

			nameText.text = friendData.Username;
			// Level is shown as the bare number here, while the BsonDocument overload prefixes it
			// with "Lv. ".
			levelText.text = friendData.Level.ToString();

			// The badge is chosen from the friend's rank. Spaces are stripped from the rank
			// description to form the asset name in "ui/badge", e.g. "Gold League" becomes
			// "GoldLeague".
			string playerRankName = EnumHelper.GetDescriptionValue<PlayerRank>((PlayerRank)friendData.Rank);
			playerRankName = playerRankName.Replace(" ", string.Empty);

			badgeSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge", playerRankName);

			// Only the online sprite is null-checked, so rows without a status display must leave
			// all three sprites unset. A status that matches none of the three cases leaves the
			// sprites as the previous friend left them.
			if (friendStatusOnlineSprite != null)
			{
				if (friendStatus == (int)FriendStatus.ONLINE)
				{
					friendStatusOnlineSprite.gameObject.SetActive(true);
					friendStatusBusySprite.gameObject.SetActive(false);
					friendStatusOfflineSprite.gameObject.SetActive(false);
				}
				else if (friendStatus == (int)FriendStatus.BUSY)
				{
					friendStatusOnlineSprite.gameObject.SetActive(false);
					friendStatusBusySprite.gameObject.SetActive(true);
					friendStatusOfflineSprite.gameObject.SetActive(false);
				}
				else if (friendStatus == (int)FriendStatus.OFFLINE)
				{
					friendStatusOnlineSprite.gameObject.SetActive(false);
					friendStatusBusySprite.gameObject.SetActive(false);
					friendStatusOfflineSprite.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Fills the row from a server reply document, which must hold UserID, Username, UserStatus
		/// and Level. A missing or differently typed field throws. This overload sets no badge and
		/// leaves isBlocked unchanged.
		/// </summary>
		public void SetupFriendGroup(BsonDocument friendData)
		{
			userID = friendData["UserID"].AsString;
			username = friendData["Username"].AsString;
			friendStatus = friendData["UserStatus"].AsInt32;

			nameText.text = friendData["Username"].AsString;
			levelText.text = "Lv. " + friendData["Level"].AsInt32;

			if (friendStatusOnlineSprite != null)
			{
				if (friendStatus == (int)FriendStatus.ONLINE)
				{
					friendStatusOnlineSprite.gameObject.SetActive(true);
					friendStatusBusySprite.gameObject.SetActive(false);
					friendStatusOfflineSprite.gameObject.SetActive(false);
				}
				else if (friendStatus == (int)FriendStatus.BUSY)
				{
					friendStatusOnlineSprite.gameObject.SetActive(false);
					friendStatusBusySprite.gameObject.SetActive(true);
					friendStatusOfflineSprite.gameObject.SetActive(false);
				}
				else if (friendStatus == (int)FriendStatus.OFFLINE)
				{
					friendStatusOnlineSprite.gameObject.SetActive(false);
					friendStatusBusySprite.gameObject.SetActive(false);
					friendStatusOfflineSprite.gameObject.SetActive(true);
				}
			}
		}
	}
}
