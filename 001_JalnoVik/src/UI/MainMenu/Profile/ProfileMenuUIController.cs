/*
 * UI for the profile screen. It holds a working copy of the avatar that the avatar tab edits, a
 * tab group with five tab controllers, and icon buttons for each avatar slot. SetProfileTab
 * selects a tab and shows its controller, and for the avatar tab it also records which slot is
 * being edited. ChangeAvatar then writes a chosen ID into that slot, updates the slot's icon and
 * redresses the character. IsDataChanged compares the working copy with PlayerData and commits it
 * when they differ. ShowMenu rebuilds the working copy and shifts the avatar holder, and HideMenu
 * moves the holder back and requests the Home menu.
 */
using UnityEngine;

using CyroNix.Utility;
using CyroNix.UI;

using JalnoVik.Character;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ProfileMenuUIController : BaseMenuUIController
    {
        #region AVATAR_COMPONENT
        [SerializeField]
        private GameObject avatarHolder;
        [SerializeField]
        private AvatarController avatarController;
        /// <summary>
        /// Replaced by a new instance on each ShowMenu and filled from PlayerData.PlayerAvatar;
        /// edits go here until IsDataChanged writes them back.
        /// </summary>
        private JalnoVik.Data.Avatar currAvatar;
        #endregion

        #region TAB_COMPONENT
        [SerializeField]
        private TabGroup profileTabGroup;
        [SerializeField]
        private ProfileTabController profileTabController;
        [SerializeField]
        private AvatarTabController avatarTabController;
        [SerializeField]
        private TrophyTabController trophyTabController;
        [SerializeField]
        private MailTabController mailTabController;
        [SerializeField]
        private InventoryTabController inventoryTabController;
        #endregion

        #region AVATAR_BUTTON
        [SerializeField]
        private HeadIcon headButtonSprite;
        [SerializeField]
        private UpperBodyIcon bodyButtonSprite;
        [SerializeField]
        private LowerBodyIcon pantsButtonSprite;
        [SerializeField]
        private SpriteRenderer accessoryButtonSprite;
        #endregion


        /// <summary>
        /// The slot that ChangeAvatar edits: 0 head, 1 body, 2 pants, 3 accessory. Any other value,
        /// such as the -1 default, updates no slot but still reapplies the avatar to the character.
        /// </summary>
        private int currAvatarType;

        #region OVERRIDE_METHOD
        public override void ShowMenu()
        {
            base.ShowMenu();
            currAvatar = new JalnoVik.Data.Avatar();
            // The holder sits at x -5 while the profile is open; HideMenu moves it back to x 0.
            avatarHolder.transform.localPosition = new Vector3(-5, 0, -1);
            currAvatar.SetAvatar(PlayerData.PlayerAvatar);
            SetAvatarButton();
            profileTabGroup.InitializeTabGroup();
            SetProfileTab(0);
        }


		/// <summary>
		/// Initializes all five tab controllers, then refreshes the slot buttons and shows the
		/// profile tab, without touching the working avatar copy.
		/// </summary>
		public void Initialize()
		{
			Debug.Log("<color=red>ProfileMenuUIController Initialize!!</color>");
			profileTabController.InitializeController();
			avatarTabController.InitializeController();
			trophyTabController.InitializeController();
			mailTabController.InitializeController();
			inventoryTabController.InitializeController();
			SetAvatarButton();
			profileTabGroup.InitializeTabGroup();
			SetProfileTab(0);

		}

        /// <summary>
        /// Replaces the serialized avatarController with the one on the given character;
        /// ChangeAvatar dresses that one from then on.
        /// </summary>
        public void InitializeAvatar(JalnoVik.Character.CharacterController character)
        {
            avatarController = character.GetComponent<AvatarController>();
        }


        /// <summary>
        /// Example: BodyButton calls SetProfileTab(1, 1). It selects tab 1, sets currAvatarType to
        /// 1, opens the avatar tab on the current body ID, and calls ChangeAvatar with that same
        /// ID, which refreshes the icon and character without changing any data. An index outside 0
        /// to 4 only selects the tab.
        /// </summary>
        public void SetProfileTab(int index, int avatarIndex = -1)
        {
            profileTabGroup.SelectTab(index);
            if (index == 0)
            {
                profileTabController.ShowMenu();
            }
            else if (index == 1)
            {
                // Must be stored before ChangeAvatar runs, because ChangeAvatar uses it to choose
                // the slot.
                currAvatarType = avatarIndex;
                if (avatarIndex == 0)
                {
                    avatarTabController.ShowMenu(currAvatarType, currAvatar.HeadAvatar);
                    ChangeAvatar(currAvatar.HeadAvatar);
                }
                else if (avatarIndex == 1)
                {
                    avatarTabController.ShowMenu(currAvatarType, currAvatar.BodyAvatar);
                    ChangeAvatar(currAvatar.BodyAvatar);
                }
                else if (avatarIndex == 2)
                {
                    avatarTabController.ShowMenu(currAvatarType, currAvatar.PantsAvatar);
                    ChangeAvatar(currAvatar.PantsAvatar);
                }
                else if (avatarIndex == 3)
                {
                    avatarTabController.ShowMenu(currAvatarType, currAvatar.AccessoryAvatar);
                    ChangeAvatar(currAvatar.AccessoryAvatar);
                }

            }
            else if (index == 2)
            {
                trophyTabController.ShowMenu();
            }
            else if (index == 3)
            {
                mailTabController.ShowMenu();
            }
            else if (index == 4)
            {
                inventoryTabController.ShowMenu();
            }
        }

        public void ActivateTabInput()
        {
            profileTabController.ActivateInput();
            avatarTabController.ActivateInput();
            trophyTabController.ActivateInput();
            mailTabController.ActivateInput();
            inventoryTabController.ActivateInput();
        }

        public void DeactivateTabInput()
        {
            profileTabController.DeactivateInput();
            avatarTabController.DeactivateInput();
            trophyTabController.DeactivateInput();
            mailTabController.DeactivateInput();
            inventoryTabController.DeactivateInput();
        }

        private void SetAvatarButton()
        {
            // The buttons show the saved avatar in PlayerData, not the working copy.
            headButtonSprite.SetAvatarIcon(PlayerData.PlayerAvatar.HeadAvatar);
            bodyButtonSprite.SetAvatarIcon(PlayerData.PlayerAvatar.BodyAvatar);
            pantsButtonSprite.SetAvatarIcon(PlayerData.PlayerAvatar.PantsAvatar);
            // The accessory has no icon component, so its sprite is loaded directly from the
            // "ui/avatar" bundle using the avatar ID as the asset name.
            accessoryButtonSprite.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/avatar", PlayerData.PlayerAvatar.AccessoryAvatar);
        }

        public void ChangeAvatar(string avatarID)
        {
            if (currAvatarType == 0)
            {
                currAvatar.HeadAvatar = avatarID;
                headButtonSprite.SetAvatarIcon(avatarID);
            }
            else if (currAvatarType == 1)
            {
                currAvatar.BodyAvatar = avatarID;
                bodyButtonSprite.SetAvatarIcon(avatarID);
            }
            else if (currAvatarType == 2)
            {
                currAvatar.PantsAvatar = avatarID;
                pantsButtonSprite.SetAvatarIcon(avatarID);
            }
            else if (currAvatarType == 3)
            {
                currAvatar.AccessoryAvatar = avatarID;
                accessoryButtonSprite.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/avatar", avatarID);
            }

            // The whole working copy is applied to the character, whichever slot changed.
            avatarController.SetAvatar(currAvatar);
        }

        public bool IsDataChanged()
        {
            // This check has a side effect: a difference commits the working copy into PlayerData,
            // so an immediate second call returns false.
            if (!currAvatar.IsSame(PlayerData.PlayerAvatar))
            {
                PlayerData.PlayerAvatar.SetAvatar(currAvatar);
                return true;
            }
            return false;
        }


        public override void HideMenu()
        {
            base.HideMenu();
            // Asks for the Home menu through the messenger, then restores the avatar holder's
            // position.
            Messenger.Broadcast<string>("ShowMenuEvent", "Home");
            avatarHolder.transform.localPosition = new Vector3(0, 0, -1);
        }
        #endregion
    } 
}
