/*
 * Fills one gym equipment card from an equipment ID and its status data. Icon and title sprites
 * are loaded from the "ui/gym" bundle by the equipment's enum name plus a suffix. The card's
 * button handler is told which equipment it represents. A nonzero level shows the level, time cost
 * and experience range and enables the button. Level 0 blanks those texts, shows the inactive
 * notice and disables the button.
 */
using CyroNix.UI;
using JalnoVik.UI.MainMenu.Gym;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Gym
{
    [RequireComponent(typeof(GymEquipmentButtonHandler))]
    public class GymEquipmentBox : MonoBehaviour
    {
        /// <summary>
        /// Replaced on every SetEquipmentBox call; the level and experience fields shown on the
        /// card are read from it.
        /// </summary>
        public Data.GymEquipmentStatusData equipmentStatus;

        [SerializeField]
        SpriteRenderer boxSprite;
        [SerializeField]
        SpriteRenderer equipmentIcon;
        [SerializeField]
        SpriteRenderer equipmentName;
        [SerializeField]
        TMPro.TextMeshPro equipmentLevel;
        [SerializeField]
        TMPro.TextMeshPro timeCost;
        [SerializeField]
        TMPro.TextMeshPro experienceGain;
        [SerializeField]
        GameObject timeIcon;
        [SerializeField]
        GameObject inactiveNotification;

        [SerializeField]
        GymEquipmentButtonHandler buttonHandler;

        GymEquipment gymEquipment;

        public void SetEquipmentBox(int equipmentID, Data.GymEquipmentStatusData _equipmentStatus)
        {
            equipmentStatus = _equipmentStatus;
            // The raw ID is cast to the enum, so the asset names come from the enum name; for a
            // defined value such as Treadmill the sprites requested are "TreadmillIcon" and
            // "TreadmillTitle".
            gymEquipment = (GymEquipment)equipmentID;

            equipmentIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/gym", gymEquipment + "Icon");
            equipmentName.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/gym", gymEquipment + "Title");

            // Left-aligns the title by placing its centre half its rendered width right of x =
            // -1.75; a title 2 units wide gets x = -0.75. The bounds are read after the new sprite
            // is assigned, so the width is the new title's.
            equipmentName.transform.localPosition = new Vector2(-1.75f + equipmentName.bounds.size.x / 2, 0.3f);


            buttonHandler.SetEquipment(gymEquipment);

            if (equipmentStatus.level != 0)
            {
                equipmentLevel.text = "Lv. " + equipmentStatus.level.ToString();
                // The time cost is looked up by the raw integer ID rather than the status data,
                // and is formatted from seconds.
                timeCost.text = CyroNix.Utility.TimeConverter.ConvertSeconds(Data.GymData.GetEquipmentTimeCost(equipmentID), true);
                experienceGain.text = equipmentStatus.minExperienceGain + " - " + equipmentStatus.maxExperienceGain + " EXP";
                timeIcon.SetActive(true);

                inactiveNotification.SetActive(false);
                // SetActiveState comes before SetActive, since ActivateObject in the handler
                // refuses to activate when the state is false.
                buttonHandler.SetActiveState(true);
                buttonHandler.SetActive();


            }
            else
            {
                equipmentLevel.text = string.Empty;
                timeCost.text = string.Empty;
                experienceGain.text= string.Empty;
                timeIcon.SetActive(false);

                inactiveNotification.SetActive(true);
                // The flag is cleared after SetInactive, so later ActivateObject calls on the
                // handler do nothing until the box is set again with a nonzero level.
                buttonHandler.SetInactive();
                buttonHandler.SetActiveState(false);

            }
        }
    }
}
