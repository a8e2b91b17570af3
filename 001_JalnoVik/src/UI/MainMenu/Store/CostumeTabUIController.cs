/*
 * Draws the costume store tab. It has a pool of AvatarPartGoodsBox items under costumeBoxParent, a
 * preview character built once inside avatarHolder, category buttons showing the current head,
 * body, pants and accessory icons, and the buy popup. Initialize must run first, because ShowMenu,
 * SetAvatar and the animation calls all use the character and the AvatarController it creates.
 * CostumeTabController calls the public methods with the category index and the preview Avatar it
 * keeps.
 */
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using System.Collections.Generic;
using UnityEngine;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.UI.MainMenu.Store
{
    public class CostumeTabUIController : BaseTabUIController
    {
        [Header("Costume Component")]
        [SerializeField]
        private GameObject costumeBoxParent;
        [SerializeField]
        private AvatarPartGoodsBox costumeBoxPrefab;
        [SerializeField]
        private List<AvatarPartGoodsBox> goodsBoxes = new List<AvatarPartGoodsBox>();

        private CharacterController characterController;
        [SerializeField]
        private GameObject avatarHolder;
        private AvatarController avatarController;

        [SerializeField]
        private HeadIcon headButtonSprite;
        [SerializeField]
        private UpperBodyIcon bodyButtonSprite;
        [SerializeField]
        private LowerBodyIcon pantsButtonSprite;
        [SerializeField]
        private SpriteRenderer accessoryButtonSprite;

        [SerializeField]
        private BuyAvatarPopupPanel buyAvatarPopupPanel;

        public void Initialize()
        {
            // The character is built only on the first call. Later calls only reset the holder
            // position and the popup button labels.
            if (avatarController == null) {
                InitializeAvatar();
            }
            // Places the holder at a fixed local offset of x -5 each time the tab initializes.
            avatarHolder.transform.localPosition = new Vector3(-5.0f, 0.0f, -1.0f);

            buyAvatarPopupPanel.SetButton("BUY", "CANCEL");
        }

        private void InitializeAvatar()
        {
            // Clones the factory character for Gender.Null into avatarHolder, scales it four
            // times, lowers it 4 units and turns it 180 degrees about Y. It is then dressed in the
            // player's saved avatar and set to idle.
            characterController = Instantiate(CharacterFactory.GetCharacter(Gender.Null).GetComponent<CharacterController>(), avatarHolder.transform);
            avatarController = characterController.GetComponent<AvatarController>();
            characterController.transform.localScale = new Vector3(4.0f, 4.0f, 4.0f);
            characterController.transform.localPosition = new Vector3(0.0f, -4.0f, -2.0f);
            characterController.transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
            characterController.InitializeCharacter(JalnoVik.Data.PlayerData.PlayerAvatar);
            characterController.SetIdleAnimation();
            characterController.PlayAnimation("CommonIdleStandard", 0.0f);
        }

        private void AvatarMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // Plays a pose for the character's gender once and queues the standard idle to follow
            // it. Any gender other than Male gets the female pose.
            if (characterController.GetGender() == Gender.Male) {
                characterController.PlayAnimation("CommonIdlePoseMale", 0.0f);
                characterController.QueueAnimation("CommonIdleStandard");
            }
            else {
                characterController.PlayAnimation("CommonIdlePoseFemale", 0.0f);
                characterController.QueueAnimation("CommonIdleStandard");
            }
        }

        /// <summary>
        /// The box pool only grows: missing boxes are created, and spare boxes from a longer
        /// earlier list are hidden.
        /// </summary>
        public void SetupStore(List<AvatarPartGoodsData> _avatarGoodsData)
        {
            // Example: with 5 pooled boxes, a list of 7 creates 2 more boxes. A later list of 3
            // then fills boxes 0 to 2 and hides boxes 3 to 6, which stay pooled for reuse.
            while (_avatarGoodsData.Count > goodsBoxes.Count) {
                AvatarPartGoodsBox instantiateGoodsBox = GameObject.Instantiate(costumeBoxPrefab, costumeBoxParent.transform);
                goodsBoxes.Add(instantiateGoodsBox);
            }

            for (int i = 0; i < goodsBoxes.Count; i++) {
                bool isUsed = i < _avatarGoodsData.Count;
                goodsBoxes[i].gameObject.SetActive(isUsed);
                if (isUsed) {
                    goodsBoxes[i].SetGoodsBox(_avatarGoodsData[i]);
                }
            }
        }

        public void ShowMenu(JalnoVik.Data.Avatar currAvatar)
        {
            // Restarts the standard idle animation, then redraws the category icons and the model
            // from the same Avatar.
            characterController.PlayAnimation("CommonIdleStandard", 0.0f);
            SetAvatarButton(currAvatar);
            SetAvatar(currAvatar);
        }

        public void ShowBuyAvatarPopup(PopupDetail popupDetail, AvatarPartGoodsData purchasedAvatar)
        {
            buyAvatarPopupPanel.ShowPopup(popupDetail, purchasedAvatar);
        }

        private void SetAvatarButton(JalnoVik.Data.Avatar currAvatar)
        {
            headButtonSprite.SetAvatarIcon(currAvatar.HeadAvatar);
            bodyButtonSprite.SetAvatarIcon(currAvatar.BodyAvatar);
            pantsButtonSprite.SetAvatarIcon(currAvatar.PantsAvatar);
            // The accessory button is a plain SpriteRenderer, so its sprite is loaded directly by
            // avatar ID. The other three buttons use their icon components.
            accessoryButtonSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", currAvatar.AccessoryAvatar);
        }

        public void ChangeAvatarButton(int avatarType, string avatarID)
        {
            // Indexes match CostumeTabController's currAvatarType, and any other value changes
            // nothing.
            if (avatarType == 0) {
                headButtonSprite.SetAvatarIcon(avatarID);
            }
            else if (avatarType == 1) {
                bodyButtonSprite.SetAvatarIcon(avatarID);
            }
            else if (avatarType == 2) {
                pantsButtonSprite.SetAvatarIcon(avatarID);
            }
            else if (avatarType == 3) {
                accessoryButtonSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/avatar", avatarID);
            }
        }

        public void SetAvatar(JalnoVik.Data.Avatar currAvatar)
        {
            // Needs the avatarController that Initialize creates.
            avatarController.SetAvatar(currAvatar);
        }
    }
}
