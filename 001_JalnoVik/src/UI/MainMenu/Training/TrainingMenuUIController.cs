/*
 * Builds the training menu's sport boxes and fronts its two popups for the controller. Initialize
 * lays out one box per Sport value and prepares the popups. The show and hide methods pass
 * straight through, and HideMenu always returns to the home menu.
 */
using System.Collections.Generic;
using UnityEngine;

using CyroNix.Utility;
using CyroNix.UI;

using MongoDB.Bson;

using JalnoVik.Game;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Training
{
    public class TrainingMenuUIController : BaseMenuUIController
	{
		[SerializeField] private List<TrainingSportBox> sportBoxList;
		[SerializeField] private GameObject sportBoxParent;
		[SerializeField] private TrainingSportBox sportBoxPrefab;
		[SerializeField] TrainingSelectionPopupPanel trainingSelectionPopupPanel;

		[SerializeField]
		TrainingAutoResultPopupPanel trainingAutoResultPopupPanel;

		#region Public Methods
		public void Initialize() 
		{
			SetSportList ();

			trainingSelectionPopupPanel.SetButton (string.Empty, string.Empty);
			// The result popup's item box sprite order is updated here, before that popup is first
			// shown.
			trainingAutoResultPopupPanel.Initialize();
			trainingAutoResultPopupPanel.SetButton(string.Empty, "OK");
		}

		private void SetSportList ()
		{
			System.Array sportArray = System.Enum.GetValues (typeof(Sport));
			List<int> tempSportArray = new List<int> ();
			for(int i = 0; i < sportArray.Length; i++)
			{
				// Sport.Null gets no box; every other Sport value does, in enum order.
				if((int)sportArray.GetValue(i) != (int)Sport.Null)
				{
					tempSportArray.Add ((int)sportArray.GetValue (i));
				}
			}

			// Boxes placed in the inspector are reused, and prefab copies are added under
			// sportBoxParent only to cover the shortfall; boxes beyond the sport count are left
			// untouched.
			while(sportBoxList.Count < tempSportArray.Count)
			{
				TrainingSportBox trainingSport = Object.Instantiate (sportBoxPrefab, sportBoxParent.transform);
				sportBoxList.Add (trainingSport);
			}

			for (int i = 0; i < tempSportArray.Count; i++)
			{
				// Box i shows the training detail of the i-th non-Null sport, so with values Null,
				// A and B, box 0 shows A and box 1 shows B.
				sportBoxList[i].SetSportBox(TrainingData.GetTrainingDetail(tempSportArray[i]));
			}
		}

		public void ShowTrainingSelectionPopup (PopupDetail popupDetail, int sportID)
		{
			trainingSelectionPopupPanel.ShowPopup (popupDetail, sportID);
		}

		public void HideTrainingSelectionPopup ()
		{
			trainingSelectionPopupPanel.HidePopup ();
		}

		public void ShowTrainingAutoResultPopup (PopupDetail popupDetail, ItemDetail itemDetail)
		{
			trainingAutoResultPopupPanel.ShowPopup(popupDetail, itemDetail);
		}

		public void SetTrainingSelectionPopup (bool isActive = true)
		{
			if (isActive)
			{
				trainingSelectionPopupPanel.ActivatePopup ();
			}
			else
			{
				trainingSelectionPopupPanel.DeactivatePopup ();
			}
		}

		public override void HideMenu ()
		{
			base.HideMenu ();
			Messenger.Broadcast<string>("ShowMenuEvent", "Home");
		}
		#endregion
	}
}
