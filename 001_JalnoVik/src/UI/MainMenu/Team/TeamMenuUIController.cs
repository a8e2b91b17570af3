/*
 * Drives the team screen in two states, a sport picker and a unit list with a detail panel. The
 * current state is kept in currTeamMenu so that HideMenu knows whether to leave the screen or step
 * back to the sport picker. SetTeamMenuSport and SetTeamMenuUnit fill pooled SportBox and
 * CommonUnitBox instances that grow to the largest list seen and are reused afterwards.
 * SetUnitDetails fills the detail panel from a UnitData and ends by swapping in a male or female
 * avatar through SetAvatar. Box presses go out through event names set on the boxes' handlers, and
 * the popup methods only pass data on to their panels.
 */
using UnityEngine;
using UnityEngine.UI;
using CyroNix; using CyroNix.UI; using CyroNix.UI.Canvas; using CyroNix.Utility;
using TMPro;
using JalnoVik.Data;
using JalnoVik.Character;
using System.Collections.Generic;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.UI.MainMenu.Team
{
    public class TeamMenuUIController : BaseMenuUIController
    {
        #region TEAM SPORT
        [SerializeField]
        private GameObject sportParent;
        [SerializeField]
        private GameObject unitParent;
        [SerializeField]
        private GameObject unitDetailPanel;
        #endregion

        #region SPORT SELECT
        [Header("Team Sport Component")]
        [SerializeField]
        private CharacterController characterController;
        [SerializeField]
        private GameObject avatarHolder;
        [SerializeField]
        private GameObject sportBoxParent;
        [SerializeField]
        private SportBox sportBoxPrefab;

        /// <summary>
        /// Pool of sport boxes that only grows; boxes are reused on every visit to the sport
        /// picker.
        /// </summary>
        private List<SportBox> sportBoxList = new List<SportBox>();
        #endregion

        #region UNIT LIST
        [Header("Team Unit Component")]
        [SerializeField]
        private GameObject inTeamIcon;
        [SerializeField]
        private GameObject selectedUnitObject;
        [SerializeField]
        private GameObject unitBoxParent;
        [SerializeField]
        private CommonUnitBox unitBoxPrefab;
        [SerializeField]
        private CanvasLayout unitBoxLayout;
        [SerializeField]
        private TabGroup sortTabGroup;

        /// <summary>
        /// Pool of unit boxes shared by every SetTeamMenuUnit call; it grows to the longest list
        /// shown, and surplus boxes are deactivated rather than destroyed.
        /// </summary>
        private List<CommonUnitBox> unitBoxList = new List<CommonUnitBox>();
        #endregion

        #region UNIT DETAIL
        [Header("Team Unit Detail Component")]

        [SerializeField]
        private GameObject unitDetailAvatarHolder;
        /// <summary>
        /// Points at whichever of the two gender avatars is shown; while it is still null,
        /// SetAvatar creates any avatar that is missing.
        /// </summary>
        private CharacterController unitDetailCharacterController;
        private CharacterController unitDetailMaleCharacterController;
        private CharacterController unitDetailFemaleCharacterController;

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

        /// <summary>
        /// One icon per promotion step; SetUnitDetails lights the first RankUpCount of them.
        /// </summary>
        [SerializeField]
        private List<SpriteRenderer> promoteProgressIcon;
        [SerializeField]
        private TextMeshPro promoteText;
        [SerializeField]
        private TextMeshPro retireText;
        [SerializeField]
        private SpriteRenderer promoteMoneyIcon;
        [SerializeField]
        private TextMeshPro promoteCostText;
        [SerializeField]
        private TextMeshPro retireCostText;

        [SerializeField]
        private GameObject assignButton;
        [SerializeField]
        private GameObject assignedText;
        #endregion

        #region INPUT
        [Header("Input Component")]
        [SerializeField]
        private ScrollViewHandler unitBoxScrollView;
        [SerializeField]
        private List<ButtonHandler> teamButtons;
        #endregion

        #region POPUP
        [Header("Popup Component")]
        [SerializeField]
        private UnitPromotePopupPanel unitPromotePopupPanel;
        [SerializeField]
        private UnitRetirePopupPanel unitRetirePopupPanel;
        [SerializeField]
        private UseBookPopupPanel useBookPopupPanel;
        [SerializeField]
        private AttributesDescriptionPopupPanel attributesDescriptionPopupPanel;
        #endregion

        /// <summary>
        /// Holds either "SportSelect" or "UnitList", set by SetTeamMenuSport and SetTeamMenuUnit;
        /// HideMenu compares against this exact text, so any other value makes HideMenu do nothing.
        /// </summary>
        public string currTeamMenu = "SportSelect";

        /// <summary>
        /// Sets the popups' button labels and sorting layers and prepares the sort tabs; the
        /// promote, retire and book popups use "PopupLayer", while unit boxes are put on
        /// "MaskingLayer1".
        /// </summary>
        public void Initialize()
        {
            unitPromotePopupPanel.SetButton("PROMOTE", "CANCEL");
            unitPromotePopupPanel.SetSortingLayer("PopupLayer");
            unitRetirePopupPanel.SetButton("RETIRE", "CANCEL");
            unitRetirePopupPanel.SetSortingLayer("PopupLayer");
            useBookPopupPanel.SetButton("CONFIRM", string.Empty);
            useBookPopupPanel.SetSortingLayer("PopupLayer");
            attributesDescriptionPopupPanel.SetButton(string.Empty, "OK");
            sortTabGroup.InitializeTabGroup();
        }

        /// <summary>
        /// Replaces the avatar controller that SetTeamMenuSport animates, so it must run before
        /// that method unless the inspector value is meant to be used.
        /// </summary>
        public void InitializeAvatar(CharacterController character)
        {
            characterController = character;
        }

        /// <summary>
        /// Enables the unit scroll view and every team button; DeactivateInput turns off exactly
        /// the same set.
        /// </summary>
        public void ActivateInput()
        {
            unitBoxScrollView.ActivateObject();
            for (int i = 0; i < teamButtons.Count; i++) { teamButtons[i].ActivateObject(); }
        }

        public void DeactivateInput()
        {
            unitBoxScrollView.DeactivateObject();
            for (int i = 0; i < teamButtons.Count; i++) { teamButtons[i].DeactivateObject(); }
        }

        #region SPORT METHOD
        public void SetTeamMenuSport()
        {
            // Moves the shared avatar and enlarges it to 1.3x for the sport picker; HideMenu puts
            // it back at (0, 0, -1) with scale 1 when leaving the screen.
            avatarHolder.transform.localPosition = new Vector3(5.75f, 0f, -1f);
            avatarHolder.transform.localScale = Vector3.one * 1.3f;
            avatarHolder.SetActive(true);
            characterController.PlayAnimation("CommonIdleStandard", 0f);

            currTeamMenu = "SportSelect";

            sportParent.SetActive(true);
            unitParent.SetActive(false);

            // Collects every Sport value except 0, in enum order, as plain ints; the box at index
            // i shows the i-th such sport.
            System.Array sports = System.Enum.GetValues(typeof(Sport));
            List<int> sportList = new List<int>();

            for (int i = 0; i < sports.Length; i++)
            {
                if ((int)sports.GetValue(i) != 0) { sportList.Add((int)sports.GetValue(i)); }
            }

            // Creates only the boxes that are missing, so repeated visits reuse the pool; each new
            // box's handler gets the event name "TeamSportButtonEvent".
            while (sportBoxList.Count < sportList.Count)
            {
                SportBox newSportBox = Instantiate(sportBoxPrefab, sportBoxParent.transform);
                newSportBox.GetComponent<SportButtonHandler>().SetEventName("TeamSportButtonEvent");
                sportBoxList.Add(newSportBox);
            }

            for (int i = 0; i < sportList.Count; i++)
            {
                sportBoxList[i].SetSportBox(sportList[i]);
            }
        }
        #endregion


        #region UNIT METHOD
        /// <summary>
        /// Switches to the unit list and shows one box per unit in list order, hiding the sport
        /// picker and the shared avatar.
        /// </summary>
        public void SetTeamMenuUnit(List<UnitData> unitList)
        {
            currTeamMenu = "UnitList";
            avatarHolder.SetActive(false);
            sportParent.SetActive(false);
            unitParent.SetActive(true);

            // New boxes go on "MaskingLayer1", and their handlers get the event name
            // "TeamUnitButtonEvent".
            while (unitBoxList.Count < unitList.Count)
            {
                CommonUnitBox newUnitBox = Instantiate(unitBoxPrefab, unitBoxParent.transform);
                newUnitBox.SetSortingLayer("MaskingLayer1");
                newUnitBox.GetComponent<CommonUnitButtonHandler>().SetEventName("TeamUnitButtonEvent");
                unitBoxList.Add(newUnitBox);
            }

            if (unitBoxList.Count > unitList.Count)
            {
                for (int i = unitBoxList.Count; i < unitList.Count; i++)
                {
                    unitBoxList[i].gameObject.SetActive(false);
                }
            }

            // Ends up as the index of the last unit with InTeam set; if no unit is in the team it
            // stays 0, and the in-team icon goes on the first box.
            int inTeamIconIndex = 0;

            for (int i = 0; i < unitList.Count; i++)
            {
                unitBoxList[i].gameObject.SetActive(true);
                unitBoxList[i].SetUnitBoxData(unitList[i]);

                if (unitList[i].InTeam == true)
                {
                    inTeamIconIndex = i;
                }
            }

            // Hides pooled boxes left over from a longer earlier list; for example, 10 boxes
            // showing 7 units hides boxes 7 to 9.
            for (int i = unitList.Count; i < unitBoxList.Count; i++)
            {
                unitBoxList[i].gameObject.SetActive(false);
            }

            // Reparenting first makes the following localPosition an offset from the chosen box,
            // so the icon moves with that box. With an empty unitList but a non-empty pool, the
            // icon lands on box 0, which has just been hidden.
            if (unitBoxList.Count > 0)
            {
                inTeamIcon.transform.parent = unitBoxList[inTeamIconIndex].transform;
                inTeamIcon.transform.localPosition = new Vector3(-0.23f, 0.60f, 0f);
            }
        }

        private void SetAvatar(UnitData unitData)
        {
            // Both gender avatars are instantiated from CharacterFactory under the same holder
            // with the same scale, position and 180-degree Y rotation, so a change of gender only
            // toggles which one is active.
            if (unitDetailCharacterController == null)
            {
                // anyway prepare both male avatar and female avatar to handle gender change in detail.
                if (unitDetailMaleCharacterController == null)
                {
                    unitDetailMaleCharacterController = Instantiate(
                        CharacterFactory.GetCharacter(Gender.Male).GetComponent<CharacterController>(), unitDetailAvatarHolder.transform);

                    unitDetailMaleCharacterController.transform.localScale = new Vector3(3f, 3f, 3f);
                    unitDetailMaleCharacterController.transform.localPosition = new Vector3(0f, -3f, -2f);
                    unitDetailMaleCharacterController.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }
                if (unitDetailFemaleCharacterController == null)
                {
                    unitDetailFemaleCharacterController = Instantiate(
                        CharacterFactory.GetCharacter(Gender.Female).GetComponent<CharacterController>(), unitDetailAvatarHolder.transform);

                    unitDetailFemaleCharacterController.transform.localScale = new Vector3(3f, 3f, 3f);
                    unitDetailFemaleCharacterController.transform.localPosition = new Vector3(0f, -3f, -2f);
                    unitDetailFemaleCharacterController.transform.eulerAngles = new Vector3(0f, 180f, 0f);
                }
            }
            
            // Hides both avatars before showing one, so only the avatar matching the unit's gender
            // is visible; a gender other than Male or Female keeps the controller chosen before.
            unitDetailMaleCharacterController.gameObject.SetActive(false);
            unitDetailFemaleCharacterController.gameObject.SetActive(false);

            if (unitData.Gender == Gender.Male)
            {
                unitDetailCharacterController = unitDetailMaleCharacterController;
            }
            else if (unitData.Gender == Gender.Female)
            {
                unitDetailCharacterController = unitDetailFemaleCharacterController;
            }

            unitDetailCharacterController.gameObject.SetActive(true);
            // Re-initializes the reused avatar with this unit's ID and sport, then starts its idle
            // animation.
            unitDetailCharacterController.InitializeCharacter(unitData.UnitID, unitData.SportID);
            unitDetailCharacterController.SetIdleAnimation();
            unitDetailCharacterController.PlayAnimation("CommonIdleStandard", 0f);
        }
        #endregion
        
        /// <summary>
        /// Selects a sort tab by index on the tab group prepared in Initialize.
        /// </summary>
        public void SetSortTab(int index)
        {
            sortTabGroup.SelectTab(index);
        }

        /// <summary>
        /// Fills the detail panel for one unit and then its avatar. isAssigned swaps the assign
        /// button for the assigned label. A unitIndex other than the default -1 moves the selection
        /// marker to that box's layout position; with -1 the marker stays where it was.
        /// </summary>
        public void SetUnitDetails(bool isAssigned, UnitData unitData, int unitIndex = -1)
        {
            unitDetailPanel.SetActive(true);
            selectedUnitObject.SetActive(true);

            if (unitIndex != -1)
            {
                selectedUnitObject.transform.position = unitBoxLayout.GetLayoutPosition(unitIndex);
            }

            // Sprite names are built from the rank or gender name followed by "Icon".
            rankIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/rank", unitData.Rank + "Icon");
            nameText.text = unitData.UnitName;
            genderIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/gender", unitData.Gender.ToString() + "Icon");

            levelText.text = unitData.Level + "/" + unitData.MaxLevel;

            // The bar's x offset grows with progress up to 3.6; for example, 50 of 200 experience
            // gives 3.6 * 0.25 = 0.9. At max level the bar sits at 3.65 and the text reads MAX.
            if (unitData.Level != unitData.MaxLevel)
            {
                experienceBar.transform.localPosition = new Vector3(3.6f * ((float)unitData.Experience / (float)unitData.NextLevelExp), 0f, 0f);
                experienceText.text = unitData.Experience + " / " + unitData.NextLevelExp;
            }
            else
            {
                experienceBar.transform.localPosition = new Vector3(3.65f, 0f, 0f);
                experienceText.text = "MAX";
            }

            // Writes one value per entry of UnitSportStatus, so attributeValueText needs at least
            // that many elements.
            for (int i = 0; i < unitData.UnitSportStatus.Count; i++)
            {
                attributeValueText[i].text = unitData.CalculatedUnitStatus(i).ToString();
            }

            // Labels change only for the sports listed; any other SportID keeps the labels of the
            // unit shown before.
            switch ((Sport)unitData.SportID)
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

            // Icon names are 1-based: with RankUpCount 1 and three icons, the sprites are
            // Upgrade1Active, Upgrade2Inactive and Upgrade3Inactive.
            for (int i = 0; i < promoteProgressIcon.Count; i++)
            {
                if (i < unitData.RankUpCount)
                {
                    promoteProgressIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/team", "Upgrade"+(i+1).ToString()+"Active");
                }
                else
                {
                    promoteProgressIcon[i].sprite = AssetBundleManager.RequestAsset<Sprite>("ui/team", "Upgrade" + (i + 1).ToString() + "Inactive");
                }
            }

            // Below two rank-ups, the promote cost for the current rank is shown with the money
            // icon and the label is raised; from two on, the cost and icon are hidden and the
            // label is centered.
            if (unitData.RankUpCount < 2)
            {
                promoteText.transform.localPosition = new Vector3(0f, 0.2f, 0f);
                promoteMoneyIcon.gameObject.SetActive(true);
                promoteCostText.text = TransactionCostData.PromoteCost[(int)unitData.Rank].ToString();
            }
            else
            {
                promoteText.transform.localPosition = new Vector3(0f, 0.0f, 0f);
                promoteMoneyIcon.gameObject.SetActive(false);
                promoteCostText.text = string.Empty;
            }

            retireText.transform.localPosition = new Vector3(0f, 0.2f, 0f);

            // Both cost tables are indexed by the numeric UnitRank value, the same lookup the
            // popups use for their prices.
            retireCostText.text = TransactionCostData.RetireCost[(int)unitData.Rank].ToString();

            if (isAssigned)
            {
                assignButton.SetActive(false);
                assignedText.SetActive(true);
            }
            else
            {
                assignButton.SetActive(true);
                assignedText.SetActive(false);
            }

            SetAvatar(unitData);
        }
        #region POPUP METHOD
        /// <summary>
        /// Passes data straight to the panel; the promote and retire panels ignore the call while
        /// they are already open.
        /// </summary>
        public void ShowUnitPromotePopup(UnitData unitData, PopupDetail popupDetail)
        {
            unitPromotePopupPanel.ShowPopup(popupDetail, unitData);
        }

        public void ShowUnitRetirePopup(UnitData unitData, PopupDetail popupDetail)
        {
            unitRetirePopupPanel.ShowPopup(popupDetail, unitData);
        }

        public void ShowUseBookPopup(UnitData unitData, List<string> booksID, PopupDetail popupDetail)
        {
            useBookPopupPanel.ShowPopup(unitData, booksID, popupDetail);
        }

        public void ShowAttributesDescriptionPopup(Sport sport, PopupDetail popupDetail)
        {
            attributesDescriptionPopupPanel.ShowPopup(popupDetail, sport);
        }
        #endregion

        /// <summary>
        /// Back works by state. From the sport picker it closes the screen, asks for the Home menu
        /// and restores the avatar holder's default transform. From the unit list it hides the
        /// selection marker and detail panel, then returns to the sport picker with the header text
        /// TEAM.
        /// </summary>
        public override void HideMenu()
        {
            if (currTeamMenu == "SportSelect")
            {
                base.HideMenu();

                Messenger.Broadcast("ShowMenuEvent", "Home");
                avatarHolder.transform.localPosition = new Vector3(0f, 0f, -1f);
                avatarHolder.transform.localScale = Vector3.one;
            }
            else if (currTeamMenu == "UnitList")
            {
                selectedUnitObject.SetActive(false);
                unitDetailPanel.SetActive(false);
                SetTeamMenuSport();
                
                Messenger.Broadcast("ChangeHeaderTextEvent", "TEAM");
            }
        }
    }
}
