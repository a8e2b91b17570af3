namespace JalnoVik.UI.MainMenu.Gym
{
	using JalnoVik.Character;
	using JalnoVik.Data;
	using System.Collections.Generic;
	using UnityEngine;
	using CyroNix.UI;

	public class GymMenuController : BaseMenuController
	{
		private GymMenuUIController gymMenuUIController;

		/// <summary>
		/// These fields are a snapshot of PlayerData.Gym. They are refreshed only in ShowMenu
		/// through SetGymData, which is why every success callback calls ShowMenu again.
		/// </summary>
		private int currentGymLevel;
		private int currentRoomCount;
		private Dictionary<int, GymEquipmentStatusData> currentEquipmentStatus;

		private int currentRoomIndex;

		private int currentEquipment;
		private int currentSportID;
		private List<UnitData> currentUnitList;

		private UnitData currentUnit;
		private string currentSortType;

		public GymMenuController() { }

		public override void InitializeController()
		{
			// Guards against registering the Messenger listeners twice. OnDestroy removes the same
			// seven, with matching type arguments.
			if (!this.isInitialized)
			{
				base.InitializeController();

				this.gymMenuUIController = this.menuUIController as GymMenuUIController;
				this.gymMenuUIController.Initialize();

				CyroNix.Utility.Messenger.AddListener<ButtonHandler, ButtonState>("GymButtonEvent", GymButtonEventHandler);
				CyroNix.Utility.Messenger.AddListener<ButtonHandler, ButtonState, GymRoomBox>("GymRoomButtonEvent", GymRoomButtonEventHandler);
				CyroNix.Utility.Messenger.AddListener<ButtonHandler, ButtonState, int>("GymSportButtonEvent", SportButtonEventHandler);
				CyroNix.Utility.Messenger.AddListener<ButtonHandler, ButtonState, string>("GymUnitButtonEvent", UnitButtonEventHandler);
				CyroNix.Utility.Messenger.AddListener<ButtonHandler, ButtonState>("GymUnitSelectButtonEvent", UnitSelectButtonEventHandler);
				CyroNix.Utility.Messenger.AddListener<ButtonHandler, ButtonState>("GymUnitSortButtonEvent", UnitSortButtonEventHandler);
				CyroNix.Utility.Messenger.AddListener<ButtonHandler, ButtonState, int>("GymEquipmentButtonEvent", EquipmentButtonEventHandler);
			}
		}

		/// <summary>
		/// Each RemoveListener must use exactly the event name and generic signature used in
		/// InitializeController.
		/// </summary>
		private void OnDestroy()
		{
			CyroNix.Utility.Messenger.RemoveListener<ButtonHandler, ButtonState>("GymButtonEvent", GymButtonEventHandler);
			CyroNix.Utility.Messenger.RemoveListener<ButtonHandler, ButtonState, GymRoomBox>("GymRoomButtonEvent", GymRoomButtonEventHandler);
			CyroNix.Utility.Messenger.RemoveListener<ButtonHandler, ButtonState, int>("GymSportButtonEvent", SportButtonEventHandler);
			CyroNix.Utility.Messenger.RemoveListener<ButtonHandler, ButtonState, string>("GymUnitButtonEvent", UnitButtonEventHandler);
			CyroNix.Utility.Messenger.RemoveListener<ButtonHandler, ButtonState>("GymUnitSelectButtonEvent", UnitSelectButtonEventHandler);
			CyroNix.Utility.Messenger.RemoveListener<ButtonHandler, ButtonState>("GymUnitSortButtonEvent", UnitSortButtonEventHandler);
			CyroNix.Utility.Messenger.RemoveListener<ButtonHandler, ButtonState, int>("GymEquipmentButtonEvent", EquipmentButtonEventHandler);
		}

		public void InitializeCharacter(JalnoVik.Character.CharacterController character)
		{
			this.gymMenuUIController.InitializeAvatar(character);
		}

		public override void ActivateInput()
		{
			base.ActivateInput();
			this.gymMenuUIController.ActivateInput();

			// Returning to input while the room list is open redraws the rooms, so timers and
			// occupancy reflect PlayerData.
			if (this.gymMenuUIController.CurrentGymMenu == "RoomSelect")
			{
				this.gymMenuUIController.SetGymRoom(PlayerData.Gym.ListOfRoom);
			}
		}

		public override void DeactivateInput()
		{
			base.DeactivateInput();
		}

		public override void ShowMenu()
		{
			// The snapshot must be taken before the base menu is shown, so the upgrade handler
			// never reads stale level or room values.
			this.SetGymData();
			base.ShowMenu();

			this.gymMenuUIController.SetGymRoom(PlayerData.Gym.ListOfRoom);
		}

		public override void HideMenu()
		{
			base.HideMenu();
		}

		private void SetGymData()
		{
			this.currentGymLevel = PlayerData.Gym.Level;
			this.currentEquipmentStatus = PlayerData.Gym.AllEquipmentStatus;
			this.currentRoomCount = PlayerData.Gym.GymRoomCount;
		}

		private void GymButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (this.AcceptInput)
			{
				if (buttonObject.name == "UpgradeButton")
				{
					// Levels at or above 37 are treated as the maximum, so there is no next-level
					// status to look up.
					if (this.currentGymLevel >= 37)
					{
						PopupDetail popupDetail = new PopupDetail();
						popupDetail.SetPopupDetail("Gym already at max level", null, () =>
						{
							CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
						}, PopupEffect.Elastic, PopupEffect.Elastic);

						CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
						CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
					}
					else
					{
						// Cost and gain come from the status of the next level, not the current
						// one.
						GymStatusData gymStatusData = GymData.GetGymStatus(this.currentGymLevel + 1);
						if (gymStatusData.cost <= PlayerData.Money)
						{
							PopupDetail popupDetail = new PopupDetail();
							popupDetail.SetPopupDetail(string.Empty, UpgradeCallback, () =>
							{
								CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
							}, PopupEffect.Elastic, PopupEffect.Elastic);
							if (gymStatusData.gainType == "Equipment")
							{
								// For an Equipment gain, gymStatusData.gain is used as a key into
								// the equipment status map, so the popup can show that equipment's
								// current level.
								this.gymMenuUIController.ShowUpgradePopup(popupDetail, gymStatusData, this.currentEquipmentStatus[gymStatusData.gain].level);
							}
							else if (gymStatusData.gainType == "Room")
							{
								// For a Room gain, the popup is given the room count cached by
								// SetGymData.
								this.gymMenuUIController.ShowUpgradePopup(popupDetail, gymStatusData, this.currentRoomCount);
							}

							CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
						}
						else
						{
							PopupDetail popupDetail = new PopupDetail();
							popupDetail.SetPopupDetail("Upgrade Gym", null, null, PopupEffect.Elastic, PopupEffect.Elastic);
							CyroNix.Utility.Messenger.Broadcast("ShowInsufficientResourcePopupEvent", "Money", popupDetail);
						}
					}
				}
			}
		}

		private void GymRoomButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, GymRoomBox gymRoomBox)
		{
			if (this.AcceptInput)
			{
				// The room index is remembered before branching, whether the room is busy or free.
				this.currentRoomIndex = gymRoomBox.Index;
				// An active room whose time has run out is collected straight away. One with time
				// left offers a diamond skip. An inactive room starts the sport, unit and
				// equipment selection path.
				if (gymRoomBox.GymTrainingRoom.IsActive)
				{
					if (gymRoomBox.TrainingTime > 0)
					{
						this.currentUnit = gymRoomBox.GymTrainingRoom.UnitData;
						PopupDetail popupDetail = new PopupDetail();
						popupDetail.SetPopupDetail("Would you like to skip this training session?", ForceCompleteTrainGymCallback, () =>
						{
							CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
						}, PopupEffect.Elastic, PopupEffect.Elastic);

						// Skip price in diamonds: 10 per started block of 1800 units of remaining
						// training time, rounded up. For example, 2000 left gives CeilToInt(1.11)
						// = 2, so 20 diamonds.
						this.gymMenuUIController.ShowSkipDialog(popupDetail, gymRoomBox.GymTrainingRoom.UnitData, Mathf.CeilToInt(gymRoomBox.TrainingTime / 1800f) * 10);
					}
					else
					{
						this.currentUnit = gymRoomBox.GymTrainingRoom.UnitData;
						this.CompleteTrainGym();
					}

					// Main menu input stays off until a popup's close action, or the server
					// reply's popup, turns it back on.
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
				}
				else
				{
					this.gymMenuUIController.SetGymMenuSport();
				}
			}
		}

		private void SportButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, int sportID)
		{
			if (this.AcceptInput)
			{
				this.currentSportID = sportID;
				// Units for the chosen sport are copied into a list because the dictionary has no
				// order to sort by.
				Dictionary<string, UnitData> unitList = PlayerData.GetAllUnit(this.currentSportID);

				this.currentUnitList = new List<UnitData>();
				foreach (KeyValuePair<string, UnitData> item in unitList)
				{
					currentUnitList.Add(item.Value);
				}
				
				// Each new sport starts sorted by name, with the first tab highlighted, whatever
				// sort was used before.
				this.currentUnitList.Sort(GetSortType("Name"));
				this.gymMenuUIController.SetSortTab(0);
				this.currentSortType = "SortByName";
				this.gymMenuUIController.SetGymMenuUnit(this.currentUnitList);

				// Selection resets to the unit equipped for this sport after every list rebuild.
				this.SetUnitDetails(PlayerData.GetEquippedUnit(this.currentSportID));
			}
		}

		private void UnitButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, string unitID)
		{
			if (this.AcceptInput)
			{
				this.SetUnitDetails(unitID);
			}
		}

		private void UnitSortButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (this.AcceptInput)
			{
				if (buttonObject.name == "SortByName")
				{
					this.currentUnitList.Sort(GetSortType("Name"));
					this.gymMenuUIController.SetSortTab(0);
				}
				else if (buttonObject.name == "SortByLevel")
				{
					this.currentUnitList.Sort(GetSortType("Level"));
					this.gymMenuUIController.SetSortTab(1);
				}
				else if (buttonObject.name == "SortByRank")
				{
					this.currentUnitList.Sort(GetSortType("Rank"));
					this.gymMenuUIController.SetSortTab(2);
				}

				// The sort type is stored as the button name, so it matches the "SortBy..." values
				// set elsewhere.
				this.currentSortType = buttonObject.name;

				this.gymMenuUIController.SetGymMenuUnit(this.currentUnitList);
				// After re-sorting, the equipped unit is looked up again, because its index in the
				// list may have changed.
				this.SetUnitDetails(PlayerData.GetEquippedUnit(this.currentSportID));
			}
		}

		/// <summary>
		/// Any value other than "Name" or "Level" falls through to sorting by rank.
		/// </summary>
		private IComparer<UnitData> GetSortType(string sortBy)
		{
			if (sortBy == "Name")
			{
				UnitData_SortByName sortType = new UnitData_SortByName();
				return sortType;
			}
			else if (sortBy == "Level")
			{
				UnitData_SortByLevel sortType = new UnitData_SortByLevel();
				return sortType;
			}
			else
			{
				UnitData_SortByRank sortType = new UnitData_SortByRank();
				return sortType;
			}
		}

		private void SetUnitDetails(string unitID)
		{
			int unitIndex = -1;
			// Linear search by UnitID. The index found is passed to the UI so it can highlight
			// that row.
			for (int i = 0; i < this.currentUnitList.Count; i++)
			{
				if (this.currentUnitList[i].UnitID == unitID)
				{
					unitIndex = i;
					break;
				}
			}

			this.currentUnit = this.currentUnitList[unitIndex];
			this.gymMenuUIController.SetUnitDetails(this.currentUnit, unitIndex);
		}

		private void UnitSelectButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (this.AcceptInput)
			{
				// A unit already placed in any active room cannot be put on a second piece of
				// equipment.
				bool available = this.CheckUnitAvailability(this.currentUnit.UnitID);
				if (available)
				{
					this.gymMenuUIController.SetGymEquipment(this.currentEquipmentStatus);
				}
				else
				{
					PopupDetail popupDetail = new PopupDetail();
					popupDetail.SetPopupDetail("Unit is currently training", null, null, PopupEffect.Elastic, PopupEffect.Elastic);
					CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
				}
			}
		}

		private void EquipmentButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, int equipmentID)
		{
			if (this.AcceptInput)
			{
				// Kept for TrainGymCallback, which sends it as TrainingID when the player
				// confirms.
				this.currentEquipment = equipmentID;
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(string.Empty, TrainGymCallback, () =>
				{
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);

				// The int equipment ID is cast to GymEquipment, so IDs must line up with that
				// enum's values.
				this.gymMenuUIController.ShowUsePopup(popupDetail, this.currentUnit, (GymEquipment)this.currentEquipment);

				CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "DeactivateMainMenuInput");
			}
		}

		private void UpgradeCallback()
		{
			MongoDB.Bson.BsonDocument data = new MongoDB.Bson.BsonDocument();
			CyroNix.Networking.HttpNetwork.Post(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/gym/upgrade"), data, UpgradeDataCallback);
			CyroNix.Utility.Messenger.Broadcast("ShowLoadingEvent", "Upgrading gym...");
		}

		private void UpgradeDataCallback(MongoDB.Bson.BsonDocument data)
		{
			// Local state changes only when the server reports success. On failure nothing is
			// charged and the level stays the same.
			if (data["Result"].AsBoolean)
			{
				PlayerData.Gym.LevelUp();
				this.currentGymLevel = PlayerData.Gym.Level;

				// Runs after LevelUp, so currentGymLevel is already the new level. That makes this
				// the same cost that was checked against Money before upgrading (the level + 1
				// entry).
				PlayerData.ExpendResources(ResourceType.Money, GymData.GetGymStatus(this.currentGymLevel).cost);

				// Resets the header so the lowered money total is shown.
				CyroNix.Utility.Messenger.Broadcast("HeaderEvent", "Reset");

				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail("Upgrade Gym Success", null, () =>
				{
					this.ShowMenu();
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.None, PopupEffect.Elastic);

				CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}
			else
			{
				// A failed reply without an ErrorMessage shows no popup. Only the loading overlay
				// is hidden.
				if (data.Contains("ErrorMessage"))
				{
					PopupDetail popupDetail = new PopupDetail();
					popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, () =>
					{
						CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
					}, PopupEffect.Elastic, PopupEffect.Elastic);

					CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
				}
			}

			CyroNix.Utility.Messenger.Broadcast("HideLoadingEvent");
		}

		private void TrainGymCallback()
		{
			MongoDB.Bson.BsonDocument data = new MongoDB.Bson.BsonDocument();
			// Equipment, unit and sport come from the selections stored by the earlier handlers.
			data["TrainingID"] = this.currentEquipment;
			data["UnitID"] = this.currentUnit.UnitID;
			data["SportID"] = this.currentSportID;

			CyroNix.Networking.HttpNetwork.Post(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/gym/train"), data, TrainGymDataCallback);
			CyroNix.Utility.Messenger.Broadcast("ShowLoadingEvent", "Starting training");
		}

		private void TrainGymDataCallback(MongoDB.Bson.BsonDocument data)
		{
			if (data["Result"].AsBoolean)
			{
				// The unit is marked as training locally only after the server accepts it.
				PlayerData.Gym.AddUnitToGym(this.currentUnit, (GymEquipment)this.currentEquipment);

				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail("Training Success, come back later.", null, () =>
				{
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
					this.ShowMenu();
				}, PopupEffect.None, PopupEffect.Elastic);
				CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}
			else
			{
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, () =>
				{
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
				}, PopupEffect.Elastic, PopupEffect.Elastic);
				CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}

			CyroNix.Utility.Messenger.Broadcast("HideLoadingEvent");
		}

		private void CompleteTrainGym()
		{
			MongoDB.Bson.BsonDocument data = new MongoDB.Bson.BsonDocument();
			// Only the unit ID is sent. The server identifies the room and works out the
			// experience.
			data["UnitID"] = this.currentUnit.UnitID;

			CyroNix.Networking.HttpNetwork.Post(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/gym/train-complete"), data, CompleteTrainGymDataCallback);
			CyroNix.Utility.Messenger.Broadcast("ShowLoadingEvent", "Completing Training");
		}

		private void CompleteTrainGymDataCallback(MongoDB.Bson.BsonDocument data)
		{
			if (data["Result"].AsBoolean)
			{
				// The unit leaves its room before experience is added. Experience comes from the
				// server's Exp field, not from a local value.
				PlayerData.Gym.RemoveUnitFromGym(this.currentUnit);

				PlayerData.AddExperienceUnit(this.currentUnit.UnitID, this.currentUnit.SportID, data["Exp"].AsInt32);
				// Each collected session adds one to the TrainUnit achievement counter, whether it
				// ran to the end or was skipped.
				PlayerData.Achievement.AddConditionValue("TrainUnit", 1);
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail("Training has been completed!", null, () =>
				{
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
					this.ShowMenu();
				}, PopupEffect.Elastic, PopupEffect.Elastic);

				CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}
			else
			{
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, () =>
				{
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");

				}, PopupEffect.Elastic, PopupEffect.Elastic);
				CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}

			CyroNix.Utility.Messenger.Broadcast("HideLoadingEvent");
		}

		private void ForceCompleteTrainGymCallback()
		{
			MongoDB.Bson.BsonDocument data = new MongoDB.Bson.BsonDocument();
			data["UnitID"] = this.currentUnit.UnitID;

			// Same payload as normal completion, but sent to the force endpoint, which charges
			// diamonds.
			CyroNix.Networking.HttpNetwork.Post(Assets.Script.JalnoVik.ServerUrls.GetUrl("/api/gym/train-complete-force"), data, ForceCompleteTrainGymDataCallback);
			CyroNix.Utility.Messenger.Broadcast("ShowLoadingEvent", "Fast Forward Training");
		}

		private void ForceCompleteTrainGymDataCallback(MongoDB.Bson.BsonDocument data)
		{
			if (data["Result"].AsBoolean)
			{
				for (int i = 0; i < PlayerData.Gym.ListOfRoom.Count; i++)
				{
					if (PlayerData.Gym.ListOfRoom[i].IsActive && PlayerData.Gym.ListOfRoom[i].UnitData.UnitID == this.currentUnit.UnitID)
					{
						// The diamond charge is worked out again from the room's remaining time
						// when the server replies, with the same formula as the skip dialog. It is
						// not the figure shown to the player earlier. Only the first active room
						// holding this unit is charged.
						PlayerData.ExpendResources(ResourceType.Diamond, Mathf.CeilToInt(PlayerData.Gym.ListOfRoom[i].GetTrainingTime() / 1800f) * 10);
						break;
					}
				}

				PlayerData.Gym.RemoveUnitFromGym(this.currentUnit);

				PlayerData.AddExperienceUnit(this.currentUnit.UnitID, this.currentUnit.SportID, data["Exp"].AsInt32);
				PlayerData.Achievement.AddConditionValue("TrainUnit", 1);

				// Resets the header so the lowered diamond count is shown.
				CyroNix.Utility.Messenger.Broadcast("HeaderEvent", "Reset");

				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail("Force Complete success!", null, () =>
				{
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");
					this.ShowMenu();
				}, PopupEffect.Elastic, PopupEffect.Elastic);

				CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}
			else
			{
				PopupDetail popupDetail = new PopupDetail();
				popupDetail.SetPopupDetail(data["ErrorMessage"].AsString, null, () =>
				{
					CyroNix.Utility.Messenger.Broadcast("MainMenuEvent", "ActivateMainMenuInput");

				}, PopupEffect.Elastic, PopupEffect.Elastic);
				CyroNix.Utility.Messenger.Broadcast("ShowPopupEvent", popupDetail);
			}

			CyroNix.Utility.Messenger.Broadcast("HideLoadingEvent");
		}


		/// <summary>
		/// Returns false if any active room holds this unit ID, and true when no room matches,
		/// including when there are no rooms.
		/// </summary>
		private bool CheckUnitAvailability(string unitID)
		{
			for (int i = 0; i < PlayerData.Gym.ListOfRoom.Count; i++)
			{
				if (PlayerData.Gym.ListOfRoom[i].IsActive)
				{
					if (PlayerData.Gym.ListOfRoom[i].UnitData.UnitID == unitID)
					{
						return false;
					}
				}
			}

			return true;
		}

		// Update is called once per frame
		private void Update()
		{
			// Room countdowns only tick while this menu accepts input.
			if (this.AcceptInput)
			{
				if (this.gymMenuUIController != null)
				{
					this.gymMenuUIController.UpdatePanelTimer();
				}
			}
		}
	}
}
