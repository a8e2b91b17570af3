/*
 * Logs in through the Facebook SDK and returns the user's profile as a BsonDocument through a
 * callback. The permission flags from configuration build the SDK permission list and the Graph
 * field path, but only when the SDK is not yet initialized. After that, login and the profile
 * request follow each other through SDK callbacks. A single callback field is shared, so the
 * latest call to InitializeFacebookLogin or GetFriendList decides who gets later results.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using UnityEngine;
using System;
using Facebook.Unity;

namespace CyroNix.SocialMedia
{
	public class FacebookHandler
	{
		private bool emailPermission = false;
		private bool friendPermission = false;
		private bool birthdayPermission = false;
		private bool publishActionPermission = false;
		private Action<ApplicationErrorCode,BsonDocument> callback;
		private List<string> permission = new List<string>();
		/// <summary>
		/// Fields are appended in SetupPermission; for example, email and birthday without friends
		/// gives "/me?fields=id,name,email,birthday".
		/// </summary>
		private string apiPath = "/me?fields=id,name";
		public void InitializeFacebookLogin(Action<ApplicationErrorCode,BsonDocument> callback)
		{
			this.callback = callback;
			MonoBehaviour.print("FacebookHandler InitializeFacebookLogin");
			
			// SetupPermission runs only here, so if the SDK was already initialized the permission
			// list and apiPath keep what an earlier run built.
			if(!FB.IsInitialized)
			{
				SetupPermission();
				FB.Init(FBInitCallback);
			}
				
			else
				FBInitCallback();
		}
		private void SetupPermission()
		{
			MonoBehaviour.print("FacebookHandler SetupPermission");
			emailPermission = ApplicationData.ApplicationConfigurationObject.facebookConfiguration.permissionList.emailPermission;
			friendPermission =  ApplicationData.ApplicationConfigurationObject.facebookConfiguration.permissionList.friendPermission;
			birthdayPermission =  ApplicationData.ApplicationConfigurationObject.facebookConfiguration.permissionList.birthdayPermission;
			publishActionPermission =  ApplicationData.ApplicationConfigurationObject.facebookConfiguration.permissionList.publishActionPermission;
			if(emailPermission)
			{
				permission.Add("email");
				apiPath += ",email";
			}
			if(friendPermission)
			{
				permission.Add("user_friends");
				apiPath += ",friends";
			}
			if(birthdayPermission)
			{
				permission.Add("user_birthday");
				apiPath += ",birthday";
			}
			if(publishActionPermission)
			{
				// publish_actions adds no Graph field, and it is requested through
				// LogInWithReadPermissions like the others.
				permission.Add("publish_actions");
			}
		}
		public void FBInitCallback()
		{
			FB.LogInWithReadPermissions(permission,LoginFBCallback);
		}
		private void LoginFBCallback(ILoginResult loginResult)
		{
			
			Debug.Log("login result " + loginResult.RawResult);
			Debug.Log(loginResult.Cancelled + "|" + loginResult.Error + "|" + FB.IsLoggedIn);
			// A successful result with FB.IsLoggedIn false calls no callback.
			if(!loginResult.Cancelled && loginResult.Error == null)
			{
				if(FB.IsLoggedIn)
				{
					// The SDK's raw JSON result is parsed into BSON to read declined_permissions.
					BsonDocument data = MongoDB.Bson.Serialization.BsonSerializer.Deserialize<BsonDocument>(loginResult.RawResult);
					// Any declined permission leads to another login with the same list, so the
					// user is asked again until none are declined.
					if(data["declined_permissions"] == string.Empty)
					{

						FB.API(apiPath, HttpMethod.GET, GetUserDataCallback);
					}
					else{
						// retry login to get permission

						FB.LogInWithReadPermissions(permission,LoginFBCallback);
					}
				}
			}
			else if(loginResult.Error != null)
			{
				callback(ApplicationErrorCode.InvalidMethod,BsonSerializer.Deserialize<BsonDocument>(loginResult.RawResult));
			}
			else if(loginResult.Cancelled)
			{
				Debug.Log("");
				callback(ApplicationErrorCode.InvalidMethod,new BsonDocument());
			}
		}
		private void GetUserDataCallback(IGraphResult result)
		{
			Debug.Log(result.Cancelled + " | " + result.Error);
			// A cancelled or failed request is repeated with no retry limit; the callback runs
			// only on success.
			if(result.Cancelled || !string.IsNullOrEmpty(result.Error))
			{
				Debug.Log("4");
				FB.API(apiPath, HttpMethod.GET, GetUserDataCallback);
			}
			else
			{
				Debug.Log("5");
				callback(ApplicationErrorCode.NoError,BsonSerializer.Deserialize<BsonDocument>(result.RawResult));
			}
		}
		public void LogoutFacebook()
		{
			if(FB.IsLoggedIn)
			{
				Debug.Log("fb logout");
				FB.LogOut();
			}
		}
		public void GetFriendList(Action<ApplicationErrorCode,BsonDocument> callback)
		{
			this.callback = callback;
			// Asks only for the friends field, whatever the configured permissions.
			FB.API("/me?fields=friends", HttpMethod.GET, GetFriendListCallback);
		}
		private void GetFriendListCallback(IGraphResult result)
		{
			if(result.Cancelled || !string.IsNullOrEmpty(result.Error))
			{
				FB.API("/me?fields=friends", HttpMethod.GET, GetFriendListCallback);
			}
			else
			{
				callback(ApplicationErrorCode.NoError,BsonSerializer.Deserialize<BsonDocument>(result.RawResult));
			}
		}
		public void SetProfilePicture(string userID, SpriteRenderer spriteRenderer, int width, int height)
		{
			if(FB.IsInitialized && FB.IsLoggedIn)
				FB.API("/" + userID + "/picture?type=large&width="+width+"&height="+height, HttpMethod.GET, 
					(IGraphResult result) =>
					{
						// Sprite.Create takes a width-by-height rectangle from the returned
						// texture, 100 by 100 by default, so the texture must be at least that
						// size.
						spriteRenderer.sprite = Sprite.Create(result.Texture,new Rect(0,0,width,height),new Vector2(0.5f, 0.5f));
					}
				);
		}
	}
}
