/*
 * Shows a popup of training choices for one sport, fills its auto-training panels with icon names,
 * requirements and costs, and closes it when a training button fires or its success or cancel
 * button is pressed. ShowPopup stores the PopupDetail and sport ID, and SetBookIcon then reads the
 * sport ID. After closing, both handlers null the stored callbacks, so each ShowPopup must supply
 * a fresh PopupDetail.
 */
using System.Collections.Generic;
using UnityEngine;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Training
{
    public class TrainingSelectionPopupPanel : BasePopupPanel
    {
        [SerializeField] private TrainingAutoPanel[] trainingAutoPanel;

        private int trainingSportID;

        public TrainingSelectionPopupPanel()
        {

        }

        public void Start()
        {
            // The manual and auto training events share one handler. OnDestroy must remove both
            // with the same signature.
            Messenger.AddListener<ButtonHandler, ButtonState>("TrainingManualButtonEvent", TrainingPlayEventHandler);
            Messenger.AddListener<ButtonHandler, ButtonState>("TrainingAutoButtonEvent", TrainingPlayEventHandler);
        }

        public void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("TrainingManualButtonEvent", TrainingPlayEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("TrainingAutoButtonEvent", TrainingPlayEventHandler);
        }

        private void TrainingPlayEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // Both training buttons close the popup at once, with no hide effect.
            if (this.isPopupActive)
            {
                this.DeactivatePopup();
                this.gameObject.SetActive(false);
                // Only the button named ManualButton runs the cancel callback. Any other training
                // button closes the popup without calling either callback.
                if (buttonObject.name == "ManualButton")
                    popupDetail.cancelCallback();
                popupDetail.successCallback = null;
                popupDetail.cancelCallback = null;
            }
        }

        public void ShowPopup(PopupDetail _popupDetail, int sportID)
        {
            // A second ShowPopup while the popup is open is ignored, so it cannot overwrite the
            // detail or sport ID in use.
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                trainingSportID = sportID;

                // Must run after trainingSportID is set, because the icon names are built from it.
                SetBookIcon();

                this.gameObject.SetActive(true);
                // ActivatePopup is handed to DoShowEffect instead of being called here.
                DoShowEffect(this.ActivatePopup);
            }
        }

        private void SetBookIcon()
        {
            List<string> trainingIconNames = new List<string>();
            for (int i = 0; i < 3; i++)
                trainingIconNames.Add("ITE" + (10f + trainingSportID / 10f - 1f) + ((i + 1) * 10));

            // Only three names are built, so trainingAutoPanel may hold at most three entries.
            // TrainingData.AutoTrainingRequirement and AutoTrainingCost need at least as many
            // entries as there are panels.
            for (int i = 0; i < trainingAutoPanel.Length; i++)
                trainingAutoPanel[i].SetTrainingAutoPanel(trainingIconNames[i], TrainingData.AutoTrainingRequirement[i], TrainingData.AutoTrainingCost[i]);
        }

        /// <summary>
        /// Runs only while the popup is active and only for its success or cancel button. The popup
        /// hides with an effect or at once, depending on the matching flag. The callback is invoked
        /// right after DoHideEffect is called, not from the lambda passed to it.
        /// </summary>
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
                            DoHideEffect(() => { this.gameObject.SetActive(false); });
                        else
                            this.gameObject.SetActive(false);
                        if (popupDetail.successCallback != null)
                            popupDetail.successCallback();
                    }
                    else
                    {
                        if (isCancelEffect)
                            DoHideEffect(() => { this.gameObject.SetActive(false); });
                        else
                            this.gameObject.SetActive(false);
                        if (popupDetail.cancelCallback != null)
                            popupDetail.cancelCallback();
                    }
                    popupDetail.successCallback = null;
                    popupDetail.cancelCallback = null;
                }
            }
        }
    }
}
