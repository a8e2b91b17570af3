/*
 * Gives static entry points to the Facebook features, creating one FacebookHandler lazily and
 * forwarding calls to it. Each entry point checks instance directly rather than Instance, so calls
 * do nothing until Instance has been read and has created the manager.
 */
using System.Collections;
using System;
using MongoDB.Bson;
using CyroNix.Utility;
using UnityEngine;

namespace CyroNix.SocialMedia
{
	public class SocialMediaManager : Manager<SocialMediaManager> 
	{
		private FacebookHandler facebookHandler;
		/// <summary>
		/// Creates the handler on first use, so the permission setup and login state live in this
		/// single object.
		/// </summary>
		private static FacebookHandler FacebookHandler
		{
			get
			{
				if(Manager<SocialMediaManager>.instance.facebookHandler == null)
					Manager<SocialMediaManager>.instance.facebookHandler = new FacebookHandler();
				return Manager<SocialMediaManager>.instance.facebookHandler;
			}
		}
		public static SocialMediaManager Instance
		{
			get
			{
				if(instance == null)
					instance = new SocialMediaManager();

				return instance;
			}
		}
		/// <summary>
		/// Has no setup work; it only marks the manager as initialized and yields one frame.
		/// </summary>
		public IEnumerator InitializeSocialMediaManager()
		{
			initialized = true;
			yield return null;
		}
		// FACEBOOK
		public static void LoginFacebook(Action<ApplicationErrorCode,BsonDocument> callback)
		{
			if(Manager<SocialMediaManager>.instance != null)
				FacebookHandler.InitializeFacebookLogin(callback);
		}
		public static void LogoutFacebook()
		{
			if(Manager<SocialMediaManager>.instance != null)
				FacebookHandler.LogoutFacebook();
		}
		public static void GetFacebookFriend(Action<ApplicationErrorCode,BsonDocument> callback)
		{
			if(Manager<SocialMediaManager>.instance != null)
				FacebookHandler.GetFriendList(callback);
		}
		public static void SetFacebookProfilePicture(string userID, SpriteRenderer spriteRenderer, int width = 100, int height =100)
		{
			if(Manager<SocialMediaManager>.instance != null)
				FacebookHandler.SetProfilePicture(userID,spriteRenderer,width,height);
		}
	}
}
