/*
 * Keeps a count of how many copies of one owned book to use, between zero and the owned quantity,
 * driven by minus and plus button events on a configurable event name. A press steps the count
 * once; holding a button for more than half a second steps it once per frame until release. Each
 * change refreshes the "n / max" label and broadcasts UpdateExperienceBar. Nothing reacts until
 * ActivateObject is called, and isReachMaxLevel blocks increases.
 */
using UnityEngine;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Team
{
	public class TeamBookBox : MonoBehaviour
	{
		[SerializeField]
		private	string					eventName;

		[SerializeField]
		private	PopupButtonHandler		minusButton;

		[SerializeField]
		private	PopupButtonHandler		plusButton;

		[SerializeField]
		private	SpriteRenderer			bookSprite;

		[SerializeField]
		private	TMPro.TextMeshPro		quantityText;

		private int						maxBookAmount;
		private int						currentBookAmount;
		private bool					isActive;
		private bool					isQuantityButtonHold;
		private bool					isTweeningQuantity;

		/// <summary>
		/// When true, the plus button stops raising the count; decreasing still works.
		/// </summary>
		public	bool					isReachMaxLevel;

		private ButtonHandler			currPressedQuantityButton;

		public	int						CurrentBookAmount
		{
			get
			{
				return currentBookAmount;
			}
		}

		private void Start()
		{
			Messenger.AddListener<ButtonHandler, ButtonState>(eventName, QuantityButtonEventHandler);
		}

		private void OnDestroy()
		{
			Messenger.RemoveListener<ButtonHandler, ButtonState>(eventName, QuantityButtonEventHandler);
		}

		/// <summary>
		/// Both buttons send on the same event name, and the handler tells them apart by GameObject
		/// name.
		/// </summary>
		public void SetQuantityButton()
		{
			minusButton.SetPopupButton(eventName, string.Empty);
			plusButton.SetPopupButton(eventName, string.Empty);
		}

		/// <summary>
		/// Resets the count to zero and caps it at the owned quantity; owning 5 copies shows "0 /
		/// 5".
		/// </summary>
		public void SetBookBox(string bookID)
		{
			OwnedItem itemData	= PlayerData.GetItem(bookID);
			bookSprite.sprite	= CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/item", bookID);

			currentBookAmount = 0;
			maxBookAmount = itemData.quantity;
			quantityText.text = currentBookAmount + " / " + maxBookAmount;
		}

		public void ActivateObject()
		{
			isActive = true;
		}

		public void DeactivateObject()
		{
			isActive = false;
		}

		private void QuantityButtonEventHandler(ButtonHandler buttonHandler, ButtonState buttonState)
		{
			if(isActive == true)
			{
				// Down steps the count once straight away and starts hold tracking; Up or Exit
				// ends the hold and the repeat.
				if(buttonState == ButtonState.Down)
				{
					currPressedQuantityButton = buttonHandler;
					isQuantityButtonHold	= true;

					if(buttonHandler.name == "MinusButton")
					{
						if(currentBookAmount > 0)
						{
							currentBookAmount--;
						}
					}
					else if(buttonHandler.name == "PlusButton")
					{
						if(currentBookAmount < maxBookAmount && isReachMaxLevel == false)
						{
							currentBookAmount++;
						}
					}

					quantityText.text = currentBookAmount + " / " + maxBookAmount;

					Messenger.Broadcast("UpdateExperienceBar");
				}
				else if(buttonState == ButtonState.Up ||
						buttonState == ButtonState.Exit)
				{
					currPressedQuantityButton	= null;
					isQuantityButtonHold		= false;
					isTweeningQuantity			= false;
				}
			}
		}

		private void Update()
		{
			if(isActive == true)
			{
				if(isQuantityButtonHold == true)
				{
					// The repeat is per frame, so at 60 frames per second a held plus button adds
					// about 60 per second until it reaches the maximum.
					if(currPressedQuantityButton.CurrHoldTime > 0.5f && isTweeningQuantity == false)
					{
						isTweeningQuantity = true;
					}

					if(isTweeningQuantity == true)
					{
						if(currPressedQuantityButton.name == "MinusButton")
						{
							if(currentBookAmount > 0)
							{
								currentBookAmount--;
							}
							else
							{
								currentBookAmount = 0;
							}
						}
						else if(currPressedQuantityButton.name == "PlusButton")
						{
							if(isReachMaxLevel == false)
							{
								if(currentBookAmount < maxBookAmount)
								{
									currentBookAmount++;
								}
								else
								{
									currentBookAmount = maxBookAmount;
								}
							}
						}

						quantityText.text = currentBookAmount + " / " + maxBookAmount;

						Messenger.Broadcast("UpdateExperienceBar");
					}
				}
			}
		}
	}
}
