/*
 * Shows the experience and money gained from a conquest run through a PlayerResultPanel. The
 * cancel button acts as the OK button: it is hidden when the popup opens and shown again only by
 * ShowOKButton, which is passed to the result panel as its callback. Closing runs the matching
 * PopupDetail callback once; the cancel path also resets the header.
 */
using UnityEngine;

using TMPro;

using MongoDB.Bson;

using JalnoVik.Data;
using JalnoVik.Game;
using CyroNix.Networking;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.UI.MainMenu.Conquest
{
    public class ConquestExperiencePopupPanel : BasePopupPanel
    {
        [Header("Conquest Reward Component")]
        [SerializeField]
        private PlayerResultPanel playerResultPanel = null;

        public void ShowPopup(PopupDetail _popupDetail, int gainedExperience, int gainedMoney)
        {
            if (!isPopupActive)
            {
                // Hidden first, so the popup cannot be closed through this button until
                // ShowOKButton has run.
                cancelButton.gameObject.SetActive(false);
                popupDetail = _popupDetail;

                gameObject.SetActive(true);
                playerResultPanel.ShowGainExperience(gainedExperience, gainedMoney, ShowOKButton);
                DoShowEffect(ActivatePopup);                
            }
        }

        protected override void PopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (isPopupActive)
            {
                if (buttonObject == successButton || buttonObject == cancelButton)
                {
                    DeactivatePopup();
                    if (buttonObject == successButton)
                    {
                        if (isSuccessEffect)
                        {
                            DoHideEffect(() => { gameObject.SetActive(false); });
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                        if (popupDetail.successCallback != null)
                        {
                            popupDetail.successCallback();
                        }
                    }
                    else
                    {
                        if (isCancelEffect)
                        {
                            DoHideEffect(() => { gameObject.SetActive(false); });
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                        if (popupDetail.cancelCallback != null)
                        {
                            popupDetail.cancelCallback();
                        }

                        // Sent only on the cancel path, after the caller's cancel callback has
                        // run.
                        Messenger.Broadcast("HeaderEvent", "Reset");
                    }
                    // Cleared for both buttons, so a later press cannot run this popup detail's
                    // callbacks again.
                    popupDetail.successCallback = null;
                    popupDetail.cancelCallback = null;
                }
            }
        }

        private void ShowOKButton()
        {
            cancelButton.gameObject.SetActive(true);
        }
    }
}
