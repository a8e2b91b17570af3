/*
 * Runs the daily login menu: a bit-packed attendance code from the server is unpacked into a
 * per-day list, and today's reward is claimed from the server when that day is not yet marked.
 * SetAttendance fills attendanceData, ShowMenu or the reward box button posts the claim, and
 * ClaimRequestCallback grants the reward, plays the animation and marks today. The claimPending
 * flag stays set from posting until the callback runs, so only one claim request is in flight at a
 * time. Button listeners are added once in InitializeController and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using UnityEngine;
using UnityEngine.UI;
using CyroNix.Utility;
using CyroNix.UI;
using CyroNix.Networking;
using JalnoVik.Data;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.MainMenu.DailyLogin
{
	public class DailyLoginMenuController : BaseMenuController
	{
		private DailyLoginMenuUIController dailyLoginMenuUIController;
		private int attendanceCode;
		private List<int> attendanceData;

		private int todaysDate = -1;

		private bool claimPending;

		/// <summary>
		/// The day of the month (1 to 31) is read on first use and then cached, so it serves as a
		/// 1-based index into attendanceData and stays fixed even if the menu outlives midnight.
		/// </summary>
		private int TodaysDate => todaysDate == -1 ? todaysDate = DateTime.Now.Day : todaysDate;

		public override void InitializeController()
		{
			if (!isInitialized)
			{
                base.InitializeController();

                dailyLoginMenuUIController = this.menuUIController as DailyLoginMenuUIController;
                dailyLoginMenuUIController.Initialize();

                Messenger.AddListener<ButtonHandler, ButtonState>(StringValues.kDailyLoginBoxButtonEvent, this.DailyLoginBoxButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>(StringValues.kDailyLoginButtonEvent, this.DailyLoginButtonEventHandler);
            }
		}

        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>(StringValues.kDailyLoginBoxButtonEvent, DailyLoginBoxButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>(StringValues.kDailyLoginButtonEvent, DailyLoginButtonEventHandler);
        }

        public override void HideMenu()
		{
			Messenger.Broadcast<string> ("MainMenuEvent", StringValues.kActivateMainMenuInput);
			base.HideMenu();
		}

		public override void ShowMenu()
		{
			Debug.Log("DailyLogin ShowMenu");

			dailyLoginMenuUIController.ShowMenu(this.attendanceData);

			// A null attendanceData means no code has been unpacked yet, and the claim is sent
			// without checking today's entry.
			if (!this.claimPending && (this.attendanceData == null || this.attendanceData[this.TodaysDate - 1] != 1))
			{
				this.claimPending = true;
				var request = new BsonDocument();

				HttpNetwork.Post(ServerUrls.GetUrl("/api/daily-login/claim"), request, this.ClaimRequestCallback);
			}
        }

		/// <summary>
		/// Bit i of the code, lowest first, becomes the entry for day i+1, so code 5 (binary 101)
		/// gives [1,0,1]: days 1 and 3 attended.
		/// </summary>
		public void SetAttendance(int attendanceCode, Action requestDailyLoginCallback)
		{
			this.attendanceData = new List<int>();

			// A do-while always emits at least one entry before the final bit, so code 1 yields
			// [1,0] and code 0 yields [0,0].
			do
			{
				if (IsOdd(attendanceCode))
				{
					this.attendanceData.Add(1);
				}
				else
				{
					this.attendanceData.Add(0);
				}
				attendanceCode = attendanceCode >> 1;
			} while (attendanceCode > 1);

			if (IsOdd(attendanceCode))
			{
				this.attendanceData.Add(1);
			}
			else
			{
				this.attendanceData.Add(0);
			}

            // Padding with zeros guarantees index TodaysDate - 1 exists even when the code has
            // fewer bits than today's day number.
            while (this.attendanceData.Count < this.TodaysDate)
            {
                this.attendanceData.Add(0);
            }

            // The caller's callback runs only when today is still unmarked.
            if(this.attendanceData[this.TodaysDate - 1] != 1)
            {
                requestDailyLoginCallback.Invoke();
            }
		}

		private void DailyLoginButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (AcceptInput)
			{
				if (buttonObject.name == "CloseButton")
				{
					this.HideMenu();
				}
			}
		}

		private void DailyLoginBoxButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
			if (AcceptInput)
			{
				// Unlike ShowMenu, this indexes attendanceData without a null check, so
				// SetAttendance must have run first.
				if(!this.claimPending && this.attendanceData[this.TodaysDate - 1] != 1)
				{
                    buttonObject.gameObject.SetActive(false);


					this.claimPending = true;
					var request = new BsonDocument();
                    HttpNetwork.Post(ServerUrls.GetUrl("/api/daily-login/claim"), request, this.ClaimRequestCallback);
				}
			}
		}

		private void ClaimRequestCallback(BsonDocument data)
		{
			// The flag is cleared before the result is read, so a failed claim can be sent again.
			this.claimPending = false;
            if (data[StringValues.Components.kResult].AsBoolean)
            {
                var DailyLoginReward = new DailyRewardDetails();
                DailyLoginReward.SetReward(data["DailyLoginReward"].AsBsonDocument);

                if (DailyLoginReward.rewardType == StringValues.Rewards.kItem)
                {
                    PlayerData.AddItem(DailyLoginReward.itemDetail, DailyLoginReward.quantity);
                }
                else if (DailyLoginReward.rewardType == StringValues.Rewards.kResources)
                {
                    if (DailyLoginReward.rewardID == StringValues.ResourceTypes.kDiamond)
                    {
                        PlayerData.AddResources(ResourceType.Diamond, DailyLoginReward.quantity);
                    }
                    else if (DailyLoginReward.rewardID == StringValues.ResourceTypes.kMoney)
                    {
                        PlayerData.AddResources(ResourceType.Money, DailyLoginReward.quantity);
                    }

                    // The header reset is broadcast only for resource rewards.
                    Messenger.Broadcast<string>(StringValues.kHeaderEvent, StringValues.kReset);
                }


                dailyLoginMenuUIController.DoClaimAnimation();

                PlayerData.Achievement.AddConditionValue("DailyLogin", 1);

                // Marking today locally stops ShowMenu and the box button from posting another
                // claim.
                this.attendanceData[this.TodaysDate - 1] = 1;
            }
            else
            {
                var message = string.Empty;
                // When the server sends no error text, the popup falls back to a generic network
                // message.
                if (data.Contains("ErrorMessage"))
                {
                    message = data["ErrorMessage"].AsString;
                }
                else
                {
                    message = "Network Error";
                }
                var popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(message, null, null, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>(StringValues.PopupEvents.kShowPopupEvent, popupDetail);
            }
        }

		private bool IsOdd(int value)
		{
			// C# remainder keeps the dividend's sign, so -3 % 2 is -1, and negative odd values
			// still count as odd.
			return ((value % 2) != 0);
		}
	}
}
