/*
 * Fills a training sport card from a TrainingDetail: icon and title sprites from the "ui/training"
 * bundle, and a rich-text list of the weekdays the training runs. The card's button collider is
 * enabled only when today is one of those days. TrainingSportButtonHandler broadcasts the card's
 * sportID with its touch-up event, so listeners learn which sport was picked.
 */
using UnityEngine;
using TMPro;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Training
{
    public class TrainingSportBox : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer sportIcon;
        [SerializeField] private SpriteRenderer sportTitle;
        [SerializeField] private TextMeshPro availableDayText;
        [SerializeField] private GameObject availabilityIndicator;
        [SerializeField] private BoxCollider buttonCollider;

        /// <summary>
        /// True only when today's weekday appears in activeDay. It is recomputed on every
        /// SetSportBox call.
        /// </summary>
        private bool isAvailable;

        private TrainingDetail trainingDetail;
        public TrainingDetail TrainingDetail
        {
            get { return trainingDetail; }
        }

        public void SetSportBox(TrainingDetail _trainingDetail)
        {
            trainingDetail = _trainingDetail;

            // The sport enum name forms the sprite asset names, for example the name plus "Icon"
            // and the name plus "Title".
            string sportName = ((Sport)trainingDetail.sportID).ToString();
            string sportDesc = EnumHelper.GetCustomDescription<Sport>((Sport)trainingDetail.sportID).Value1;

            sportIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/training", sportName + "Icon");
            // Offsetting by half the sprite width puts the icon's left edge at the parent's
            // origin. The offset is read after the sprite is assigned, because the bounds depend
            // on it.
            sportIcon.transform.localPosition = new Vector2(sportIcon.bounds.size.x / 2, 0);

            sportTitle.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/training", sportName + "Title");
            // The title is shifted left by half its width, so its right edge meets the icon's left
            // edge at the origin.
            sportTitle.transform.localPosition = new Vector2(-(sportTitle.bounds.size.x / 2), 0); ;

            availableDayText.text = "Every ";
            isAvailable = false;
            // For activeDay {1, 3, 5} the text becomes "Every Monday, Wednesday and Friday", with
            // each day in red. A single day gives "Every Monday". An empty array leaves "Every "
            // and the card unavailable.
            for (int i = 0; i < trainingDetail.activeDay.Length; i++)
            {
                if (i != 0)
                {
                    if (i != trainingDetail.activeDay.Length - 1)
                        availableDayText.text += ", ";
                    else
                        availableDayText.text += " and ";
                }

                availableDayText.text += "<color=red>" + ((System.DayOfWeek)trainingDetail.activeDay[i]).ToString() + "</color>";
                
                // Values follow System.DayOfWeek, where 0 is Sunday. They are compared against the
                // local date.
                if ((int)System.DateTime.Today.DayOfWeek == trainingDetail.activeDay[i])
                    isAvailable = true;
            }

            // The indicator shows while the card is unavailable, and the disabled collider keeps
            // touches from reaching the button.
            availabilityIndicator.gameObject.SetActive(!isAvailable);
            buttonCollider.enabled = isAvailable;
        }
    }

    public class TrainingSportButtonHandler : ButtonHandler
    {
        [SerializeField] private TrainingSportBox sportBox;

        protected override void DoTouchUpAsButtonEvent()
        {
            // If no box is assigned in the inspector, falls back to the TrainingSportBox on the
            // same GameObject.
            if (sportBox == null)
                sportBox = gameObject.GetComponent<TrainingSportBox>();

            Messenger.Broadcast<ButtonHandler, ButtonState, int>(eventName, this, ButtonState.UpAsButton, sportBox.TrainingDetail.sportID);
        }
    }
}
