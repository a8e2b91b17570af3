/*
 * Adds an optional exit button to the base popup. The new SetButton overload shows either the
 * cancel button or the exit button. The overridden click handler also accepts the exit button and
 * treats it like cancel: it runs the cancel callback, and it animates the hide when either the
 * cancel or the exit effect flag is set.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu
{
    public class CommonPopupPanel : BasePopupPanel
    {
		[SerializeField]
		protected PopupButtonHandler exitButton;
		[SerializeField]
		protected bool isExitEffect = true;
	    
		/// <summary>
		/// On a CommonPopupPanel reference, a two-argument call binds here with useExit false,
		/// because C# prefers the derived class's applicable overload; through a BasePopupPanel
		/// reference the base version runs and exit visibility is left unchanged.
		/// </summary>
		public void SetButton(string successLabel, string cancelLabel, bool useExit = false)
		{
			base.SetButton(successLabel, cancelLabel);

			if(useExit)
			{
				if(cancelButton != null) cancelButton.gameObject.SetActive(false);
				if(exitButton != null) exitButton.gameObject.SetActive(true);
			}
			else
			{
				if(cancelButton != null) cancelButton.gameObject.SetActive(true);
				if(exitButton != null) exitButton.gameObject.SetActive(false);
			}
		}

		protected override void PopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
		{
    		if(isPopupActive)
		    {
				if(buttonObject == successButton || buttonObject == cancelButton || buttonObject == exitButton)
				{
					DeactivatePopup();
					// Cleared before use, so a callback that reopens this popup keeps its new ones.
					System.Action successCallback = popupDetail.successCallback;
					System.Action cancelCallback = popupDetail.cancelCallback;
					popupDetail.successCallback = null;
					popupDetail.cancelCallback = null;
					if(buttonObject == successButton)
					{
						if(isSuccessEffect) DoHideEffect(()=> gameObject.SetActive(false));
						else gameObject.SetActive(false);
						if(successCallback != null) successCallback();
					}
					else
					{
						// Example: with isCancelEffect false and isExitEffect true, a cancel click
						// still plays the hide effect.
						if(isCancelEffect || isExitEffect) DoHideEffect(()=> gameObject.SetActive(false));
						else gameObject.SetActive(false);
						if(cancelCallback != null) cancelCallback();
					}
				}
			}
		}
    }
}
