/*
 * Base popup driven by a PopupDetail. ShowPopup sets the message, enables the object and plays the
 * show effect. Only when that effect completes does ActivatePopup mark the popup active and
 * activate its PanelHandler. Clicks arrive through the messenger under eventName, registered in
 * Awake. While active, a click on the success or cancel button deactivates the popup, clears the
 * detail's callbacks, hides it with or without an effect, and runs the matching callback.
 * Subclasses override the handler and the effects.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

using TMPro;

namespace JalnoVik.UI.MainMenu
{
    public class BasePopupPanel : MonoBehaviour
    {
	    /// <summary>
	    /// Stays false during the show animation, so clicks and HidePopup are ignored until it
	    /// ends. A second ShowPopup in that window restarts the show with the new detail.
	    /// </summary>
	    protected bool isPopupActive;
	    protected PanelHandler panelHandler;

	    [SerializeField]
	    protected SpriteRenderer popupBG;
	    [SerializeField]
	    protected SpriteRenderer popupPanel;
	    [SerializeField]
	    protected TextMeshPro popupTextMessage;
	    [SerializeField]
	    protected PopupButtonHandler successButton;
	    [SerializeField]
	    protected PopupButtonHandler cancelButton;	    

	    /// <summary>
	    /// Read in Awake for the listener and passed to the buttons by SetButton, so both sides use
	    /// the same event name; a later change doesn't re-register the listener.
	    /// </summary>
	    [SerializeField]
	    protected string eventName = "PopupButtonEvent";
	    [SerializeField]
	    protected bool isShowEffect = true;
	    [SerializeField]
	    protected bool isSuccessEffect = true;
	    [SerializeField]
	    protected bool isCancelEffect = true;
	    
	    protected PopupDetail popupDetail;

	    protected virtual void Awake()
	    {
		    Messenger.AddListener<ButtonHandler, ButtonState>(eventName, PopupButtonEventHandler);
	    }

	    protected virtual void OnDestroy()
	    {
		    Messenger.RemoveListener<ButtonHandler, ButtonState>(eventName, PopupButtonEventHandler);
	    }

	    /// <summary>
	    /// Each button is null-checked, so a popup may have only one of them.
	    /// </summary>
	    public virtual void SetButton(string successLabel, string cancelLabel)
	    {
		    if(successButton != null)
		    {
			    successButton.SetPopupButton(eventName, successLabel);
		    }

		    if(cancelButton != null)
		    {
			    cancelButton.SetPopupButton(eventName, cancelLabel);
		    }
	    }

	    public virtual void ShowPopup(PopupDetail _popupDetail)
	    {
		    if(!isPopupActive)
		    {
			    // PopupDetail is a class, so the caller's object is stored by reference, and its
			    // callbacks are cleared on that same object after use.
			    popupDetail = _popupDetail;
			    popupTextMessage.text = popupDetail.message;

			    gameObject.SetActive(true);
			    DoShowEffect(ActivatePopup);
		    }
	    }

	    public virtual void HidePopup()
	    {
		    if(isPopupActive)
		    {
			    // Closing from code runs the success callback, never the cancel one, after clearing
			    // both so they can't fire twice; a callback that reopens this popup keeps its new ones.
			    DeactivatePopup();
			    gameObject.SetActive(false);
			    System.Action successCallback = popupDetail.successCallback;
			    popupDetail.successCallback = null;
			    popupDetail.cancelCallback = null;
			    if(successCallback != null) successCallback();
		    }
	    }

	    protected virtual void PopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
	    {
		    if(isPopupActive)
		    {
			    if(buttonObject == successButton || buttonObject == cancelButton)
			    {
				    DeactivatePopup();
				    // Cleared before use so a reused PopupDetail can't fire an old callback on a later
				    // click, while a callback that reopens this popup keeps its new ones.
				    System.Action successCallback = popupDetail.successCallback;
				    System.Action cancelCallback = popupDetail.cancelCallback;
				    popupDetail.successCallback = null;
				    popupDetail.cancelCallback = null;
				    if(buttonObject == successButton)
				    {
					    // The callback runs straight away, before the hide tween finishes and the
					    // object is disabled.
					    if(isSuccessEffect) DoHideEffect(()=> gameObject.SetActive(false));
					    else gameObject.SetActive(false);
					    if(successCallback != null) successCallback();
				    }
				    else
				    {
					    if(isCancelEffect) DoHideEffect(()=> gameObject.SetActive(false));
					    else gameObject.SetActive(false);
					    if(cancelCallback != null) cancelCallback();
				    }
			    }
		    }
	    }

	    protected virtual void DoShowEffect(System.Action completeCallback)
	    {
		    // Cancelling tweens and resetting the scale to 1 undoes an elastic hide, which leaves
		    // the panel at 0.75.
		    LeanTween.cancel(popupPanel.gameObject);
		    popupPanel.transform.localScale = Vector3.one;
		    if(isShowEffect)
		    {
			    switch(popupDetail.popupShowEffect)
			    {
				    case PopupEffect.Elastic:
					    DoElasticShow(completeCallback);
					    break;

				    default:
					    // Any effect other than Elastic completes immediately, without animation.
					    completeCallback();
					    break;
			    }
		    }
		    else completeCallback();
	    }

	    protected virtual void DoElasticShow(System.Action completeCallback)
	    {
		    // The panel starts at 0.8 and grows to 1.15 over 0.1 s, then settles to 1 over 0.2 s,
		    // so activation comes after about 0.3 s.
		    popupPanel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		    LeanTween.cancel(popupPanel.gameObject);
		    LeanTween.scale(popupPanel.gameObject, Vector3.one * 1.15f, 0.1f).setEase(LeanTweenType.easeOutQuad).setOnComplete
		    (
				() =>
				{
					LeanTween.scale(popupPanel.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeInQuad).setOnComplete
					(
						()=> completeCallback()
					);
				}
		    );
	    }

	    protected virtual void DoHideEffect(System.Action completeCallback)
	    {
		    // Unlike the show path, this doesn't check isShowEffect; callers decide whether to
		    // animate through isSuccessEffect and isCancelEffect.
		    switch(popupDetail.popupHideEffect)
		    {
				case PopupEffect.Elastic:
				    DoElasticHide(completeCallback);
				    break;

				default:
				    completeCallback();
				    break;
		    }
	    }

	    protected virtual void DoElasticHide(System.Action completeCallback)
	    {
		    LeanTween.cancel(popupPanel.gameObject);
		    LeanTween.scale(popupPanel.gameObject, Vector3.one * 1.15f, 0.1f).setEase(LeanTweenType.easeOutQuad).setOnComplete
		    (
				() =>
				{
					// After the 1.15 overshoot the panel shrinks to 0.75; disabling the object is
					// left to completeCallback.
					LeanTween.scale(popupPanel.gameObject, Vector3.one * 0.75f, 0.2f).setEase(LeanTweenType.easeInQuad).setOnComplete
					(
						()=> completeCallback()
					);
				}
		    );
	    }

	    public virtual void ActivatePopup()
	    {
		    isPopupActive = true;
		    // The PanelHandler is fetched lazily from this GameObject and cached, so one must sit
		    // on the same object.
		    if(panelHandler == null) panelHandler = GetComponent<PanelHandler>();
		    panelHandler.ActivatePanel();
	    }

	    public virtual void DeactivatePopup()
	    {
		    isPopupActive = false;
		    if(panelHandler == null) panelHandler = GetComponent<PanelHandler>();
		    panelHandler.DeactivatePanel();
	    }    
    }

    public class PopupDetail
    {
		public string message;
		public System.Action successCallback;
		public System.Action cancelCallback;
		public PopupEffect popupShowEffect;
		public PopupEffect popupHideEffect;

		/// <summary>
		/// Both effects default to Elastic; omitted callbacks are null and are skipped when a
		/// button is pressed.
		/// </summary>
		public void SetPopupDetail(string message, System.Action successCallback = null, System.Action cancelCallback = null, PopupEffect popupShowEffect = PopupEffect.Elastic, PopupEffect popupHideEffect = PopupEffect.Elastic)
		{
			this.message = message;
			this.successCallback = successCallback;
			this.cancelCallback = cancelCallback;
			this.popupShowEffect = popupShowEffect;
			this.popupHideEffect = popupHideEffect;
		}
    }
}
