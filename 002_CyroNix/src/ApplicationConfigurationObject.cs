/*
 * Holds the settings other code reads through ApplicationData.ApplicationConfigurationObject, as
 * an asset made from the Assets create menu. QualetraNetworkManager opens no socket when isOffline
 * is set or useServer is cleared, and FacebookHandler turns the permission flags into SDK
 * permissions and Graph fields.
 */
using UnityEngine;

namespace CyroNix
{
	[CreateAssetMenu(fileName = "ApplicationConfiguration", menuName = "CyroNix/Application Configuration", order = 1)]
	public class ApplicationConfigurationObject : ScriptableObject 
	{
		public ApplicationConfiguration applicationConfiguration;
		public AssetBundleConfiguration assetBundleConfiguration;
		public NetworkConfiguration networkConfiguration;
		public FacebookConfiguration facebookConfiguration;
	}
	[System.Serializable]
	public class ApplicationConfiguration
	{
		public bool isOffline;
		public string applicationDataServerAddress = string.Empty;
		public string accountServerAddress = string.Empty;
		public string gameServerAddress = string.Empty;
	}
	[System.Serializable]
	public class AssetBundleConfiguration
	{
		public bool useAssetBundle;
		public string assetBundleServerAddress = string.Empty;
		public string localizationAssetBundleServerAddress = string.Empty;
	}
	[System.Serializable]
	public class NetworkConfiguration
	{
		public bool useServer;
		/// <summary>
		/// TCPConnection reads this with IPAddress.Parse, so it must be a literal IP; a host name
		/// fails and is reported as NetworkError.
		/// </summary>
		public string serverIPAddress = string.Empty;
		public int serverPort = 12345;
	}
	[System.Serializable]
	public class FacebookConfiguration
	{
		public FBPermissionList permissionList;
	}
	[System.Serializable]
	public class FBPermissionList
	{
		public bool publishActionPermission = false;
		/// <summary>
		/// With the defaults, login asks for "email" and "user_friends" and fetches
		/// "/me?fields=id,name,email,friends".
		/// </summary>
		public bool emailPermission = true;
		public bool friendPermission = true;
		public bool birthdayPermission = false;
	}
}
