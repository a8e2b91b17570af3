/*
 * Builds and switches the news tabs. SetupNewsTab walks the server's news array, reusing existing
 * tabs by index and creating a tab button and a banner for each extra entry. It loads each tab's
 * active, inactive and banner sprites from the "ui/news" bundle by the entry's ID and names both
 * objects after that ID. SetNewsTab selects a tab by news ID and sets the action button label.
 * Hiding the menu broadcasts a request to show the Home menu.
 */
using System.Collections.Generic;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using MongoDB.Bson;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace JalnoVik.UI.MainMenu.News 
{
	public class NewsMenuUIController : BaseMenuUIController
	{
		[SerializeField]
		private GameObject newsTabGroupParent = null;
		[SerializeField]
		private TabComponent newsTabButtonPrefab = null;
		[SerializeField]
		private GameObject newsBannerParent = null;
		[SerializeField]
		private SpriteRenderer newsBannerPrefab = null;
		[SerializeField]
		private TabGroup newsTabGroup = null;
		[SerializeField]
		private List<SpriteRenderer> newsBanner = null;
		[SerializeField]
		private TextMeshPro newsButtonLabel = null;
		[SerializeField]
		private List<string> newsIDList = new List<string>();
		[SerializeField]
		public string currentTabID = null;

		private int newsCount = 0;

		public void Initialize()
		{
			newsTabGroup.InitializeTabGroup();
		}

		public void SetupNewsTab(BsonArray newsArray)
		{
			newsCount = newsArray.Count;
			List<TabComponent> newsTabList = new List<TabComponent>();
			newsIDList = new List<string>();
			for(int i = 0; i < newsArray.Count; i++)
			{
				TabComponent newsTabObject;
				SpriteRenderer newsBannerObject;
				// Reuse by position: with 3 existing tabs and 5 entries, indexes 0-2 reuse the
				// tabs and their banner objects, while 3 and 4 get new instances at the fixed
				// banner position (-3.5, -0.4, 0).
				if(newsTabGroup.TabList.Count <= i)
				{
					newsTabObject = Instantiate(newsTabButtonPrefab, newsTabGroupParent.transform);
					newsBannerObject =  Instantiate(newsBannerPrefab, new Vector3(-3.5f, -0.4f, 0f), Quaternion.identity, newsBannerParent.transform);
				}
				else
				{
					newsTabObject = newsTabGroup.TabList[i];
					newsBannerObject = newsTabGroup.TabList[i].TabObject.GetComponent<SpriteRenderer>();
				}

				// Sprite names are the ID plus a suffix; ID "N1" loads "N1TabBtnActive",
				// "N1TabBtn" and "N1Banner".
				newsTabObject.SetTabSprite(
					AssetBundleManager.RequestAsset<Sprite>(
						"ui/news",
						newsArray[i]["ID"].AsString + "TabBtnActive"
					),
					AssetBundleManager.RequestAsset<Sprite>(
						"ui/news",
						newsArray[i]["ID"].AsString + "TabBtn"
					)
				);

				newsTabObject.SetTabObject(newsBannerObject.gameObject);

				newsBannerObject.sprite = AssetBundleManager.RequestAsset<Sprite>(
						"ui/news",
						newsArray[i]["ID"].AsString + "Banner"
					);
				
				newsTabObject.transform.name = newsArray[i]["ID"].AsString;
				newsBannerObject.transform.name = newsArray[i]["ID"].AsString;
				newsTabList.Add(newsTabObject);
				newsBanner.Add(newsBannerObject);
				newsIDList.Add(newsArray[i]["ID"].AsString);
			}

			// The group receives exactly newsArray.Count tabs, the ones filled above.
			newsTabGroup.SetTabList(newsTabList);
			// Selects the first news item when there is one.
			if(newsArray.Count > 0)
			{
				SetNewsTab(newsArray[0]["ID"].AsString);
			}
		}

		public void SetNewsTab(string newsID)
		{
			currentTabID = newsID;
			// An ID that is not in newsIDList falls back to index 0.
			int index = 0;
			for(int i = 0; i < newsIDList.Count; i++)
			{
				if(newsIDList[i] == newsID)
				{
					index = i;
					break;
				}
			}
			
			// Only "NWS0001" gets the "SCAN QR" label. NewsMenuController reads currentTabID to
			// decide whether the button loads the QR scene.
			if(newsID == "NWS0001")
			{
				newsButtonLabel.text = "SCAN QR";
			}
			else
			{
				newsButtonLabel.text = string.Empty;
			}
			newsTabGroup.SelectTab(index);
		}

		public void ActivateInput()
		{
		}

		public void DeactivateInput()
		{
		}

		public override void HideMenu()
		{
			base.HideMenu();
			Messenger.Broadcast("ShowMenuEvent", "Home");
		}
	}
	
	public class NewsTabButtonHandler : ButtonHandler
	{
		public void SetTabButton(string _eventName)
		{
			eventName = _eventName;
		}
	}
}
