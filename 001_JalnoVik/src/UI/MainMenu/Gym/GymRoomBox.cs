/*
 * One room card in the gym room list. A busy room shows its trainee working on the room's
 * equipment, a countdown and the sport title. A free room shows the train button and the inactive
 * indicator. The controller calls Initialize and then SetRoomBox to fill the card, PlayAnimation
 * when the list is shown, and UpdateTime every tick. The remaining time is copied once in
 * SetRoomBox and then counted down locally. A male and a female model are created on first use and
 * swapped as needed.
 */
using UnityEngine;
using UnityEngine.UI;
using JalnoVik.Data;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using TMPro;

namespace JalnoVik.UI.MainMenu.Gym
{
    public class GymRoomBox : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer sportTitle;
        [SerializeField]
        private GameObject avatarHolder;
        [SerializeField]
        private GameObject inactiveIndicator;
        [SerializeField]
        private TextMeshPro trainingTimeText;
        /// <summary>
        /// Whichever of the two models below is currently shown, or null before any room with a
        /// unit is set.
        /// </summary>
        private Character.CharacterController characterController;
        private Character.CharacterController maleCharacterController;
        private Character.CharacterController femaleCharacterController;
        [SerializeField]
        private GymEquipmentController gymEquipmentController;
        [SerializeField]
        private GameObject trainButton;
        /// <summary>
        /// Serialized, but overwritten by Initialize.
        /// </summary>
        [SerializeField]
        private int index;

        private GymTrainingRoom gymTrainingRoom;
        /// <summary>
        /// Remaining training time in seconds, because UpdateTime subtracts Time.deltaTime from it.
        /// </summary>
        private float trainingTime;
        private bool isAvailable;
        public bool isFinished;
        /// <summary>
        /// Copied from the room in SetRoomBox. PlayAnimation and UpdateTime act only while it is
        /// true.
        /// </summary>
        public bool isActive;

        public int Index { get => index; }
        public GymTrainingRoom GymTrainingRoom { get => gymTrainingRoom; }
        public float TrainingTime { get => trainingTime; }
        public bool IsAvailable { get => isAvailable; }

        /// <summary>
        /// Sets the card's position and shows it as free. SetRoomBox then applies the room's real
        /// state.
        /// </summary>
        public void Initialize (int _index)
        {
            index = _index;

            SetAvailability(true);
        }

        /// <summary>
        /// Reads the time and active flag from the room, sets up the avatar and equipment, and
        /// toggles the busy or free visuals. A free room also has its title sprite cleared.
        /// </summary>
        public void SetRoomBox (GymTrainingRoom trainingRoom = null)
        {
            gymTrainingRoom = trainingRoom;
            trainingTime = gymTrainingRoom.GetTrainingTime();
            isActive = gymTrainingRoom.IsActive;

            if (isActive)
            {
                SetAvatar();
                SetAvailability(false);

                string sport = ((Sport) gymTrainingRoom.UnitData.SportID).ToString();
                string sportName = ((Sport) gymTrainingRoom.UnitData.SportID).GetCustomDescription().Value1;

                sportTitle.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/training", sport + "Title");
                // Moves the title right by half its rendered width. For example, a title 4 units
                // wide gets x = 2.
                sportTitle.transform.localPosition = new Vector2(sportTitle.bounds.size.x / 2, 0);
            }
            else
            {
                SetAvatar();
                SetAvailability(true);

                sportTitle.sprite = null;
            }
        }

        /// <summary>
        /// Plays the character clip named after the room's equipment value, and the equipment's own
        /// animation when a controller is assigned.
        /// </summary>
        public void PlayAnimation ()
        {
            if (isActive)
            {
                characterController.PlayAnimation(gymTrainingRoom.Equipment.ToString());

                if (gymEquipmentController != null)
                    gymEquipmentController.PlayAnimation();
            }
        }

        /// <summary>
        /// Creates both models once under avatarHolder, at scale 2.5 and local position (0, -3,
        /// -2), turned 180 degrees about Y. It then hides both and, if the room has a unit, shows
        /// the one matching the unit's gender.
        /// </summary>
        private void SetAvatar ()
        {
            if (characterController == null)
            {
                if (maleCharacterController == null)
                {
                    maleCharacterController = Instantiate(Character.CharacterFactory.GetCharacter(Character.Gender.Male).GetComponent<Character.CharacterController>(), avatarHolder.transform);
                    maleCharacterController.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
                    maleCharacterController.transform.localPosition = new Vector3(0f, -3f, -2f);
                    maleCharacterController.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }

                if (femaleCharacterController == null)
                {
                    femaleCharacterController = Instantiate(Character.CharacterFactory.GetCharacter(Character.Gender.Female).GetComponent<Character.CharacterController>(), avatarHolder.transform);
                    femaleCharacterController.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
                    femaleCharacterController.transform.localPosition = new Vector3(0f, -3f, -2f);
                    femaleCharacterController.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }
            }

            maleCharacterController.gameObject.SetActive(false);
            femaleCharacterController.gameObject.SetActive(false);

            if (gymTrainingRoom.UnitData != null)
            {
                if (gymTrainingRoom.UnitData.Gender == Character.Gender.Male)
                    characterController = maleCharacterController;
                else if (gymTrainingRoom.UnitData.Gender == Character.Gender.Female)
                    characterController = femaleCharacterController;

                characterController.gameObject.SetActive(true);
                characterController.InitializeCharacter(gymTrainingRoom.UnitData.UnitID, gymTrainingRoom.UnitData.SportID);
                characterController.SetGymAnimation();
                // Re-parents the equipment to this card before resetting it and binding it to the
                // shown character.
                gymEquipmentController.transform.parent = this.transform;
                gymEquipmentController.Reset();
                gymEquipmentController.SetGymEquipment(gymTrainingRoom.Equipment, characterController);
                characterController.PlayAnimation(gymTrainingRoom.Equipment.ToString());
            }
            else
            {
                // With no unit in the room, the last shown model is switched back to the gym
                // animation set and hidden, and the equipment is reset.
                if (characterController != null)
                {
                    characterController.SetGymAnimation();
                    characterController.gameObject.SetActive(false);
                }

                gymEquipmentController.Reset();
            }
        }

        /// <summary>
        /// Free means the train button and inactive indicator are shown and the timer is hidden.
        /// Busy is the reverse.
        /// </summary>
        private void SetAvailability (bool _isAvailable)
        {
            isAvailable = _isAvailable;

            trainButton.SetActive(isAvailable);
            trainingTimeText.gameObject.SetActive(!isAvailable);
            inactiveIndicator.gameObject.SetActive(isAvailable);
        }

        private void FinishTraining ()
        {
            
        }

        /// <summary>
        /// Counts the copied time down by one frame's worth per call. For example, 90 s with a 0.02
        /// s frame gives 89.98. While the time is above zero the text shows the formatted end time.
        /// At zero or below it shows "Training Finished" and calls FinishTraining on every later
        /// call.
        /// </summary>
        public void UpdateTime ()
        {
            if (isActive)
            {
                trainingTime -= Time.deltaTime;

                if (trainingTime > 0)
                {
                    trainingTimeText.text = "End Time " + TimeConverter.ConvertSeconds(trainingTime, true);
                }
                else
                {
                    trainingTimeText.text = "Training Finished";
                    FinishTraining();
                }
            }
        }
    }
}
