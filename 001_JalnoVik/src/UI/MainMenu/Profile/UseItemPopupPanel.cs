/*
 * A popup that presents one inventory item, with its name in green, its description, and buttons
 * that depend on the item's effect type. ShowPopup fills in the content, picks the buttons and
 * runs the show effect, and ActivatePopup follows when that effect ends. The overridden button
 * handler closes the popup and runs the success or cancel callback from the PopupDetail given to
 * ShowPopup.
 */
using CyroNix.UI;
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class UseItemPopupPanel : BasePopupPanel
    {
        [SerializeField]
        private CommonItemBox itemBox = null;

        [SerializeField]
        private TextMeshPro itemDescriptionText = null;

        [SerializeField]
        private GameObject okButton = null;

        public void ShowPopup(PopupDetail _popupDetail, ItemDetail itemDetail)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;

                itemBox.SetItemBoxData(itemDetail, -1);
                popupTextMessage.text = "<color=green>" + itemDetail.itemName + "</color>";
                itemDescriptionText.text = itemDetail.itemDescription;

                gameObject.SetActive(true);

                // Items with the effect type "expBook" or "tourTicket" get a single OK button
                // instead of the success and cancel pair; every other type gets the pair.
                if (itemDetail.itemEffectType == "expBook" || itemDetail.itemEffectType == "tourTicket")
                {
                    successButton.gameObject.SetActive(false);
                    cancelButton.gameObject.SetActive(false);
                    okButton.SetActive(true);
                }
                else
                {
                    successButton.gameObject.SetActive(true);
                    cancelButton.gameObject.SetActive(true);
                    okButton.SetActive(false);
                }

                DoShowEffect(() => { ActivatePopup(); });
            }
        }

        protected override void PopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (isPopupActive)
            {
                // okButton is a plain GameObject, not a ButtonHandler, so it is matched through
                // the sender's GameObject; presses from any other button are ignored.
                if (buttonObject == successButton || buttonObject == cancelButton || buttonObject.gameObject == okButton)
                {
                    // Deactivated first, so a second press that arrives before the hide effect
                    // finishes fails the isPopupActive check.
                    DeactivatePopup();

                    // Callbacks are cleared before use so a stale PopupDetail cannot fire them
                    // again, while a callback that reopens this popup keeps its new ones.
                    var successCallback = popupDetail.successCallback;
                    var cancelCallback = popupDetail.cancelCallback;
                    popupDetail.successCallback = null;
                    popupDetail.cancelCallback = null;

                    if (buttonObject == successButton)
                    {
                        // With the effect on, the object is disabled only when the hide animation
                        // ends, but the callback below runs right away.
                        if (isSuccessEffect)
                        {
                            DoHideEffect(() => { gameObject.SetActive(false); });
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }

                        if (successCallback != null)
                        {
                            successCallback();
                        }
                    }
                    else
                    {
                        // The OK button also lands here: it plays the cancel hide effect and runs
                        // the cancel callback.
                        if (isCancelEffect)
                        {
                            DoHideEffect(() => { gameObject.SetActive(false); });
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }

                        if (cancelCallback != null)
                        {
                            cancelCallback();
                        }
                    }
                }
            }
        }
    }
}
