/*
 * Drives the gym section of the main menu as four screens (room, sport, unit and equipment),
 * tracked by the string in currGymMenu. Each Set* entry point first calls SetCurrentMenu(false) to
 * hide every panel and the main avatar, then stores the new screen name, then calls
 * SetCurrentMenu(true) to show only that screen's panel. HideMenu walks back one screen at a time:
 * equipment to unit, unit to sport, sport to room, and room out to the home menu. Box lists are
 * pools: prefabs are instantiated only when a list is too short, and existing boxes are refilled
 * on later calls. Popups are passed straight to their panels, and UpdatePanelTimer passes a timer
 * tick to every room box.
 */
using System.Collections.Generic;
using UnityEngine;
using CyroNix;
using CyroNix.UI;
using CyroNix.UI.Canvas;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using TMPro;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.UI.MainMenu.Gym
{
    public class GymMenuUIController : BaseMenuUIController
    {
        [SerializeField]
        private GameObject roomParent;
        [SerializeField]
        private TextMeshPro gymLevelText;
        [SerializeField]
        private GameObject equipmentParent;
        [SerializeField]
        private GameObject sportParent;
        [SerializeField]
        private GameObject unitParent;
        [SerializeField]
        private GameObject unitDetailPanel;

        [Header("Gym Room Component")]
        [SerializeField]
        private GameObject currentEquipmentObject;
        [SerializeField]
        private GameObject gymRoomBoxParent;
        [SerializeField]
        private GymRoomBox gymRoomBoxPrefab;
        /// <summary>
        /// Pooled room cards. The list only grows, so after a long room list is shown, later
        /// shorter lists leave the extra cards in place.
        /// </summary>
        private List<GymRoomBox> gymRoomBoxList = new List<GymRoomBox>();
        [SerializeField]
        private ScrollViewHandler gymRoomScrollView;

        [Header("Gym Equipment Component")]
        [SerializeField]
        private GameObject equipmentBoxParent;
        [SerializeField]
        private GymEquipmentBox equipmentBoxPrefab;
        private List<GymEquipmentBox> equipmentBoxList = new List<GymEquipmentBox>();
        [SerializeField]
        private ScrollViewHandler equipmentScrollView;

        [Header("Gym Sport Component")]
        [SerializeField]
        private CharacterController characterController;
        [SerializeField]
        private GameObject avatarHolder;
        [SerializeField]
        private GameObject sportBoxParent;
        [SerializeField]
        private SportBox sportBoxPrefab;
        private List<SportBox> sportBoxList = new List<SportBox>();

        [Header("Gym Unit Component")]
        [SerializeField]
        private GameObject selectedUnitObject;
        [SerializeField]
        private GameObject unitBoxParent;
        [SerializeField]
        private CommonUnitBox unitBoxPrefab;
        private List<CommonUnitBox> unitBoxList = new List<CommonUnitBox>();
        [SerializeField]
        private CanvasLayout unitBoxLayout;
        [SerializeField]
        private TabGroup sortTabGroup;

        [Header("Team Unit Detail Component")]
        [SerializeField]
        private GameObject unitDetailAvatarHolder;
        /// <summary>
        /// Points at whichever of the two detail models below is shown. It stays null until the
        /// first SetUnitDetails, and SetCurrentMenu uses that null to skip the idle animation.
        /// </summary>
        private CharacterController unitDetailCharacterController = null;
        private CharacterController unitDetailMaleCharacterController = null;
        private CharacterController unitDetailFemaleCharacterController = null;
        [SerializeField]
        private SpriteRenderer rankIcon;
        [SerializeField]
        private TextMeshPro nameText;
        [SerializeField]
        private SpriteRenderer genderIcon;
        [SerializeField]
        private TextMeshPro levelText;
        [SerializeField]
        private GameObject experienceBar;
        [SerializeField]
        private TextMeshPro experienceText;
        [SerializeField]
        private List<TextMeshPro> attributeLabelText;
        [SerializeField]
        private List<TextMeshPro> attributeValueText;
        [SerializeField]
        private List<SpriteRenderer> promoteProgressIcon;

        [Header("Popup Component")]
        [SerializeField]
        private GymUpgradePopupPanel gymUpgradePopupPanel;
        [SerializeField]
        private GymSkipPopupPanel gymSkipPopupPanel;
        [SerializeField]
        private GymUsePopupPanel gymUsePopupPanel;

        /// <summary>
        /// Holds "RoomSelect", "SportSelect", "UnitSelect" or "EquipmentSelect". While it is empty,
        /// SetCurrentMenu(true) and HideMenu match no branch and do nothing beyond hiding.
        /// </summary>
        private string currGymMenu = string.Empty;
        public string CurrentGymMenu { get => currGymMenu; }

        /// <summary>
        /// Sets the confirm and cancel labels on the three popups and prepares the sort tabs. Call
        /// it before any popup is shown or SetSortTab is used.
        /// </summary>
        public void Initialize ()
        {
            gymUpgradePopupPanel.SetButton("UPGRADE", "CANCEL");
            gymSkipPopupPanel.SetButton("SKIP", "CANCEL");
            gymUsePopupPanel.SetButton("TRAIN", "CANCEL");

            sortTabGroup.InitializeTabGroup();
        }

        /// <summary>
        /// Replaces the serialized main avatar. Whichever controller is held here is hidden on
        /// every screen change and shown only on the sport screen, so it must be non-null before
        /// any Set* or HideMenu call.
        /// </summary>
        public void InitializeAvatar (CharacterController character)
        {
            this.characterController = character;
        }

        #region GymRoomMenu
        /// <summary>
        /// With false, hides every screen panel, the unit detail panel and the main avatar, and
        /// refreshes the gym level text. Every screen change goes through this path first, so the
        /// level text is always current. With true, shows only the panel that matches currGymMenu.
        /// </summary>
        private void SetCurrentMenu (bool isShow)
        {
            if (!isShow)
            {
                roomParent.SetActive(false);

                // Levels of 37 or more read "Gym Level : Max". Level 12, for example, reads "Gym
                // Level : 12".
                if (PlayerData.Gym.Level >= 37)
                    gymLevelText.text = "Gym Level : Max";
                else
                    gymLevelText.text = "Gym Level : " + PlayerData.Gym.Level;

                sportParent.SetActive(false);
                unitParent.SetActive(false);
                unitDetailPanel.SetActive(false);
                equipmentParent.SetActive(false);

                characterController.gameObject.SetActive(false);
            }
            else
            {
                if (currGymMenu == "RoomSelect")
                {
                    roomParent.SetActive(isShow);

                    // Restarts the training animation on every pooled card. Each card ignores the
                    // call unless its room was active when it was last filled.
                    for (int i = 0; i < gymRoomBoxList.Count; i++)
                    {
                        gymRoomBoxList[i].PlayAnimation();
                    }
                }
                else if (currGymMenu == "SportSelect")
                {
                    sportParent.SetActive(isShow);
                }
                else if (currGymMenu == "UnitSelect")
                {
                    unitParent.SetActive(isShow);
                    // The detail panel is shown together with the unit list. The detail avatar
                    // resumes its idle animation only if SetUnitDetails has already picked one.
                    unitDetailPanel.SetActive(true);

                    if (unitDetailCharacterController != null)
                        unitDetailCharacterController.PlayAnimation("CommonIdleStandard");
                }
                else if (currGymMenu == "EquipmentSelect")
                {
                    equipmentParent.SetActive(isShow);
                }
            }
        }

        /// <summary>
        /// Fills one card per room, in list order. Initialize(i) resets the index and marks the
        /// card free before SetRoomBox applies the room's real state, so this order must be kept or
        /// a busy room could keep showing its train button.
        /// </summary>
        public void SetGymRoom (List<GymTrainingRoom> listOfRoom)
        {
            SetCurrentMenu(false);
            currGymMenu = "RoomSelect";
            SetCurrentMenu(true);

            // Grows the pool until there is one card per room.
            while (gymRoomBoxList.Count < listOfRoom.Count)
            {
                GymRoomBox roomBox = Instantiate(gymRoomBoxPrefab, gymRoomBoxParent.transform);

                gymRoomBoxList.Add(roomBox);
            }

            for (int i = 0; i < listOfRoom.Count; i++)
            {
                gymRoomBoxList[i].Initialize(i);
                gymRoomBoxList[i].SetRoomBox(listOfRoom[i]);
            }

            // Scrolling is off for up to four rooms and on from five. For example, 4 rooms means
            // inactive and 5 means active.
            if (listOfRoom.Count <= 4)
            {
                gymRoomScrollView.isActive = false;
            }
            else
            {
                gymRoomScrollView.isActive = true;
            }
        }
        #endregion

        #region GymSportMenu
        /// <summary>
        /// Shows the sport picker, with the main avatar enlarged and moved to the side.
        /// </summary>
        public void SetGymMenuSport ()
        {
            SetCurrentMenu(false);
            currGymMenu = "SportSelect";
            SetCurrentMenu(true);

            // Places the avatar holder at (5.75, 0, -1) and scales it by 1.3. HideMenu's room
            // branch puts it back to (0, 0, -1) at scale 1.
            avatarHolder.transform.localPosition = new Vector3(5.75f, 0f, -1f);
            avatarHolder.transform.localScale = Vector3.one * 1.3f;

            //======================== Avatar ==========================
            characterController.gameObject.SetActive(true);
            characterController.PlayAnimation("CommonIdleStandard");
            //======================= Avatar end =======================

            var sportArray = System.Enum.GetValues(typeof (Sport));
            List<int> sportList = new List<int>();
            for (int i = 0; i < sportArray.Length; i++)
            {
                if ((int) sportArray.GetValue(i) != (int) Sport.Null)
                    sportList.Add((int) sportArray.GetValue(i));
            }

            while (sportBoxList.Count < sportList.Count)
            {
                SportBox sportBox = Instantiate(sportBoxPrefab, sportBoxParent.transform);
                // The event name is set only when a box is created, so every pooled sport box
                // broadcasts "GymSportButtonEvent".
                sportBox.GetComponent<SportButtonHandler>().SetEventName("GymSportButtonEvent");

                sportBoxList.Add(sportBox);
            }

            for (int i = 0; i < sportList.Count; i++)
            {
                sportBoxList[i].SetSportBox(sportList[i]);
            }

            sportParent.SetActive(true);
            unitParent.SetActive(false);
        }
        #endregion

        #region GymUnitMenu
        /// <summary>
        /// Shows the unit list from the pool. Boxes past the end of the list are hidden, not
        /// destroyed. For example, with 10 pooled boxes and 6 units, boxes 0 to 5 are shown and
        /// filled, and boxes 6 to 9 are deactivated.
        /// </summary>
        public void SetGymMenuUnit (List<UnitData> unitList)
        {
            SetCurrentMenu(false);
            currGymMenu = "UnitSelect";
            SetCurrentMenu(true);

            sportParent.SetActive(false);
            unitParent.SetActive(true);

            while (unitBoxList.Count < unitList.Count)
            {
                CommonUnitBox commonUnitBox = Instantiate(unitBoxPrefab, unitBoxParent.transform);
                // New boxes go on "MaskingLayer1" and broadcast "GymUnitButtonEvent". Both are set
                // once, when the box is created.
                commonUnitBox.SetSortingLayer("MaskingLayer1");
                commonUnitBox.GetComponent<CommonUnitButtonHandler>().SetEventName("GymUnitButtonEvent");

                unitBoxList.Add(commonUnitBox);
            }

            for (int i = 0; i < unitList.Count; i++)
            {
                unitBoxList[i].gameObject.SetActive(true);
                unitBoxList[i].SetUnitBoxData(unitList[i]);
            }

            for (int i = unitList.Count; i < unitBoxList.Count; i++)
            {
                unitBoxList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Creates one male and one female detail model the first time only, since
        /// unitDetailCharacterController is null only before the first call. After that it just
        /// swaps between them. Each model sits under unitDetailAvatarHolder at scale 3 and local
        /// position (0, -3, -2), turned 180 degrees about Y.
        /// </summary>
        private void SetAvatar (UnitData unitData)
        {
            if (unitDetailCharacterController == null)
            {
                if (unitDetailMaleCharacterController == null)
                {
                    unitDetailMaleCharacterController = Instantiate(CharacterFactory.GetCharacter(Gender.Male).GetComponent<CharacterController>(), unitDetailAvatarHolder.transform);
                    unitDetailMaleCharacterController.transform.localScale = new Vector3(3f, 3f, 3f);
                    unitDetailMaleCharacterController.transform.localPosition = new Vector3(0f, -3f, -2f);
                    unitDetailMaleCharacterController.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }

                if (unitDetailFemaleCharacterController == null)
                {
                    unitDetailFemaleCharacterController = Instantiate(CharacterFactory.GetCharacter(Gender.Female).GetComponent<CharacterController>(), unitDetailAvatarHolder.transform);
                    unitDetailFemaleCharacterController.transform.localScale = new Vector3(3f, 3f, 3f);
                    unitDetailFemaleCharacterController.transform.localPosition = new Vector3(0f, -3f, -2f);
                    unitDetailFemaleCharacterController.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }
            }

            // Both models are hidden before the chosen one is shown, so only one is ever visible.
            unitDetailMaleCharacterController.gameObject.SetActive(false);
            unitDetailFemaleCharacterController.gameObject.SetActive(false);

            // Only Male and Female pick a model. Any other gender keeps the model chosen last
            // time.
            if (unitData.Gender == Gender.Male)
                unitDetailCharacterController = unitDetailMaleCharacterController;
            else if (unitData.Gender == Gender.Female)
                unitDetailCharacterController = unitDetailFemaleCharacterController;

            unitDetailCharacterController.gameObject.SetActive(true);
            // Loads the unit's look for its sport, then switches it to the idle set before playing
            // the standing idle clip.
            unitDetailCharacterController.InitializeCharacter(unitData.UnitID, unitData.SportID);
            unitDetailCharacterController.SetIdleAnimation();
            unitDetailCharacterController.PlayAnimation("CommonIdleStandard");
        }

        public void SetSortTab (int index)
        {
            sortTabGroup.SelectTab(index);
        }

        /// <summary>
        /// Fills the detail panel for one unit and moves the selection marker to the layout slot at
        /// unitIndex. The avatar is set last, after all the text and icons.
        /// </summary>
        public void SetUnitDetails (UnitData unitData, int unitIndex)
        {
            unitDetailPanel.SetActive(true);

            selectedUnitObject.SetActive(true);
            selectedUnitObject.transform.position = unitBoxLayout.GetLayoutPosition(unitIndex);

            // Sprites are loaded by name from asset bundles. The rank sprite is the rank value
            // followed by "Icon", from "ui/rank".
            rankIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/rank", unitData.Rank + "Icon");
            nameText.text = unitData.UnitName;

            genderIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/gender", unitData.Gender.ToString() + "Icon");

            // Shows the level as "Level/MaxLevel", for example "12/30".
            levelText.text = unitData.Level + "/" + unitData.MaxLevel;

            if (unitData.Level != unitData.MaxLevel)
            {
                // The bar's x position grows with the fraction of experience earned. For example,
                // 50 of 200 gives 3.6 × 0.25 = 0.9. At max level it is fixed at 3.65 with the text
                // "MAX".
                experienceBar.transform.localPosition = new Vector3(3.6f * ((float) unitData.Experience / (float) unitData.NextLevelExp), 0f, 0f);
                experienceText.text = unitData.Experience + " / " + unitData.NextLevelExp;
            }
            else
            {
                experienceBar.transform.localPosition = new Vector3(3.65f, 0f, 0f);
                experienceText.text = "MAX";
            }
            
            // One value per sport status entry, computed by CalculatedUnitStatus.
            // attributeValueText needs at least as many entries as UnitSportStatus.
            for (int i = 0; i < unitData.UnitSportStatus.Count; i++)
            {
                attributeValueText[i].text = unitData.CalculatedUnitStatus(i).ToString();
            }

            // Writes three stat labels chosen by the unit's sport. A sport with no case here
            // leaves the labels from the previous unit.
            switch ((Sport) unitData.SportID)
            {
                case Sport.Archery:
                    attributeLabelText[0].text = "Grip Strength";
                    attributeLabelText[1].text = "Thrusting";
                    attributeLabelText[2].text = "Accuracy";
                    break;
                case Sport.Badminton:
                    attributeLabelText[0].text = "Footwork";
                    attributeLabelText[1].text = "Smash";
                    attributeLabelText[2].text = "Swing Skill";
                    break;
                case Sport.Football:
                    attributeLabelText[0].text = "Dribble Speed";
                    attributeLabelText[1].text = "Stamina";
                    attributeLabelText[2].text = "Move Cooldown";
                    break;
                case Sport.PencakSilat:
                    attributeLabelText[0].text = "Endurance";
                    attributeLabelText[1].text = "Damage";
                    attributeLabelText[2].text = "Instinct";
                    break;
                case Sport.PoleVault:
                    attributeLabelText[0].text = "Sprint Speed";
                    attributeLabelText[1].text = "Jump Power";
                    attributeLabelText[2].text = "Foot Balance";
                    break;
                case Sport.Rowing:
                    attributeLabelText[0].text = "Paddling Speed";
                    attributeLabelText[1].text = "Hydrodynamics";
                    attributeLabelText[2].text = "Paddling Strength";
                    break;
                case Sport.SynchronizeSwimming:
                    attributeLabelText[0].text = "Concentration";
                    attributeLabelText[1].text = "Lung Capacity";
                    attributeLabelText[2].text = "Memory";
                    break;
                case Sport.Trampoline:
                    attributeLabelText[0].text = "Acrobatic";
                    attributeLabelText[1].text = "Jumping Power";
                    attributeLabelText[2].text = "Rotate Skill";
                    break;
            }

            // Icons with an index below RankUpCount use the active sprite, and the rest use the
            // inactive one. For example, RankUpCount 2 with four icons gives Upgrade1Active,
            // Upgrade2Active, Upgrade3Inactive and Upgrade4Inactive.
            for (int i = 0; i < promoteProgressIcon.Count; i++)
            {
                if (i < unitData.RankUpCount)
                    promoteProgressIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/team", "Upgrade" + (i + 1).ToString() + "Active");
                else
                    promoteProgressIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/team", "Upgrade" + (i + 1).ToString() + "Inactive");
            }

            SetAvatar(unitData);
        }
        #endregion

        #region GymEquipmentMenu
        /// <summary>
        /// Shows one box per GymEquipment value except Null. The dictionary indexer throws
        /// KeyNotFoundException if equipmentStatus has no key for any of those values.
        /// </summary>
        public void SetGymEquipment (Dictionary<int, GymEquipmentStatusData> equipmentStatus)
        {
            SetCurrentMenu(false);
            currGymMenu = "EquipmentSelect";
            SetCurrentMenu(true);

            var equipmentArray = System.Enum.GetValues(typeof(GymEquipment));
            List<int> equipmentList = new List<int>();
            for (int i = 0; i < equipmentArray.Length; i++)
            {
                if ((int) equipmentArray.GetValue(i) != (int) GymEquipment.Null)
                    equipmentList.Add((int) equipmentArray.GetValue(i));
            }

            while (equipmentBoxList.Count < equipmentList.Count)
            {
                GymEquipmentBox equipmentBox = Instantiate(equipmentBoxPrefab, equipmentBoxParent.transform);
                
                equipmentBoxList.Add(equipmentBox);
            }

            for (int i = 0; i < equipmentList.Count; i++)
            {
                equipmentBoxList[i].SetEquipmentBox(equipmentList[i], equipmentStatus[equipmentList[i]]);
            }

            // The scroll view is activated for more than eight pieces of equipment and deactivated
            // for eight or fewer.
            if (equipmentList.Count > 8)
            {
                equipmentScrollView.ActivateObject();
            }
            else
            {
                equipmentScrollView.DeactivateObject();
            }
        }
        #endregion

        /// <summary>
        /// Reapplies the scroll view state on the equipment screen, based on the size of the
        /// equipment box pool. The other screens do nothing here.
        /// </summary>
        public void ActivateInput ()
        {
            if (currGymMenu == "RoomSelect")
            {

            }
            else if (currGymMenu == "SportSelect") { }
            else if (currGymMenu == "UnitSelect") { }
            else if (currGymMenu == "EquipmentSelect")
            {
                if (equipmentBoxList.Count > 8)
                {
                    equipmentScrollView.ActivateObject();
                }
                else
                {
                    equipmentScrollView.DeactivateObject();
                }
            }
        }

        /// <summary>
        /// Each room box subtracts Time.deltaTime per call, so calling this once per frame makes
        /// the room timers count down in real seconds.
        /// </summary>
        public void UpdatePanelTimer ()
        {
            for (int i = 0; i < gymRoomBoxList.Count; i++)
            {
                gymRoomBoxList[i].UpdateTime();
            }
        }

        #region GymPopup
        /// <summary>
        /// The three Show* methods only forward to their panels. Each panel ignores the call while
        /// it is already open.
        /// </summary>
        public void ShowUpgradePopup (PopupDetail popupDetail, GymStatusData gymStatusData, int currentValue = -1)
        {
            gymUpgradePopupPanel.ShowPopup(popupDetail, gymStatusData, currentValue);
        }

        public void ShowSkipDialog (PopupDetail popupDetail, UnitData unitData, int skipCost)
        {
            gymSkipPopupPanel.ShowPopup(popupDetail, unitData, skipCost);
        }

        public void ShowUsePopup (PopupDetail popupDetail, UnitData unitData, GymEquipment gymEquipment)
        {
            gymUsePopupPanel.ShowPopup(popupDetail, unitData, gymEquipment);
        }
        #endregion

        /// <summary>
        /// Back navigation. Every branch reads the screen name after SetCurrentMenu(false) has
        /// hidden everything. From the room screen it leaves the gym, asking the home menu to show
        /// through "ShowMenuEvent" and restoring the avatar holder's position and scale. Every
        /// other screen steps back one level.
        /// </summary>
        public override void HideMenu ()
        {
            SetCurrentMenu(false);

            if (currGymMenu == "RoomSelect")
            {
                base.HideMenu();
                Messenger.Broadcast("ShowMenuEvent", "Home");

                avatarHolder.transform.localPosition = new Vector3(0f, 0f, -1f);
                avatarHolder.transform.localScale = Vector3.one;
            }
            else if (currGymMenu == "SportSelect")
            {
                currGymMenu = "RoomSelect";
                SetCurrentMenu(true);
            }
            else if (currGymMenu == "UnitSelect")
            {
                currGymMenu = "SportSelect";
                SetCurrentMenu(true);

                // The avatar has to be re-enabled here, because SetCurrentMenu(true) for the sport
                // screen only shows the sport panel.
                characterController.gameObject.SetActive(true);
                characterController.PlayAnimation("CommonIdleStandard");
            }
            else if (currGymMenu == "EquipmentSelect")
            {
                currGymMenu = "UnitSelect";
                SetCurrentMenu(true);
            }
        }
    }
}
