/*
 * Holds the store's three tab controllers and tab group, passes parsed goods data to the matching
 * shop, and shows one shop when a tab is picked. Hiding the store broadcasts a request to show the
 * Home menu.
 */
using UnityEngine;
using CyroNix.UI;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Store
{
	public class StoreMenuUIController : BaseMenuUIController
	{
		[SerializeField]
		private	TabGroup				storeTabGroup;

		[SerializeField]
		private	MainTabController		mainShop;

		[SerializeField]
		private	CostumeTabController	costumeShop;

		[SerializeField]
		private	AthleteTabController	athleteRecruit;

		public	StoreMenuUIController()
		{
		}

		public void Initialize()
		{
			mainShop.InitializeController();
			costumeShop.InitializeController();
			athleteRecruit.InitializeController();

			storeTabGroup.InitializeTabGroup();
		}

		public void SetupMainStoreData(AvatarSetGoodsData[] avatarGoodsData)
		{
			mainShop.SetupStoreData(avatarGoodsData);
		}

		public void SetupAvatarStoreData(AvatarPartGoodsData[] avatarGoodsData)
		{
			costumeShop.SetupStoreData(avatarGoodsData);
		}

		/// <summary>
		/// The tab group is always selected, but only indices 0 to 2 show a shop; the costume shop
		/// is opened with -1.
		/// </summary>
		public void SetStoreTab(int index)
		{
			storeTabGroup.SelectTab(index);

			if(index == 0)
			{
				mainShop.ShowMenu();
			}
			else if(index == 1)
			{
				costumeShop.ShowMenu(-1);
			}
			else if(index == 2)
			{
				athleteRecruit.ShowMenu();
			}
		}

		/// <summary>
		/// Input is switched on all three shops together, whichever tab is showing.
		/// </summary>
		public void ActivateInput()
		{
			mainShop.ActivateInput();
			costumeShop.ActivateInput();
			athleteRecruit.ActivateInput();
		}

		public void DeactivateInput()
		{
			mainShop.DeactivateInput();
			costumeShop.DeactivateInput();
			athleteRecruit.DeactivateInput();
		}

		public override void HideMenu()
		{
			base.HideMenu();

			CyroNix.Utility.Messenger.Broadcast<string>("ShowMenuEvent", "Home");
		}
	}
}
