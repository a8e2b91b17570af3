/*
 * Draws the registration screens. It slides between two panels, moves highlight circles onto the
 * picked buttons, and keeps a male and a female avatar preview dressed in the current skin, hair
 * and clothes choices. The index fields remember the latest picks, so a gender switch can re-dress
 * the newly visible avatar. Initialize and SetupAvatar must run before any other call, because
 * they configure the error popup's button and choose the current avatar.
 */
using UnityEngine;
using TMPro;
using CyroNix;
using CyroNix.Utility;
using CyroNix.UI;
using JalnoVik.UI.MainMenu;
using JalnoVik.Character;

namespace JalnoVik.UI.Register
{
    public class RegisterSceneUIController : MonoBehaviour
    {
        [Header("Register Panel")]
        [SerializeField] private PanelHandler registerPanel1;
        [SerializeField] private PanelHandler registerPanel2;
        [SerializeField] private BasePopupPanel errorPopup;
        [SerializeField] private LoadingPanel loadingPopup;

        [Header("Nation")]
        [SerializeField] private GameObject selectedNationBox;
        [SerializeField] private TextMeshPro nationNameText;
        [SerializeField] private TextMeshPro playerNameText;

        [Header("Avatar")]
        [SerializeField] private AvatarController maleAvatar;
        [SerializeField] private AvatarController femaleAvatar;
        /// <summary>
        /// The avatar currently shown. It is null until SetupAvatar assigns it.
        /// </summary>
        private AvatarController characterAvatar;

        [Header("")]
        [SerializeField] private GameObject selectedGenderCircle;
        [SerializeField] private GameObject selectedSkinColorCircle;
        [SerializeField] private GameObject selectedHairCircle;
        [SerializeField] private GameObject selectedClothesCircle;

        /// <summary>
        /// Asset IDs for the chosen hair, body and pants. An index outside 0 to 2 leaves the
        /// previous ID in place.
        /// </summary>
        private string selectedHairID = string.Empty;
        private string selectedClothesID = string.Empty;
        private string selectedPantsID = string.Empty;

        /// <summary>
        /// Stored indices, used to re-dress whichever avatar becomes visible.
        /// </summary>
        private int selectedSkin;
        private int selectedHair;
        private int selectedClothes;

        public void Initialize()
        {
            errorPopup.SetButton(string.Empty, "OK");
        }

        public void SetupAvatar()
        {
            // Starts with the male avatar, matching the controller's default gender of 0.
            characterAvatar = maleAvatar;
            // Both avatars are initialised, so either can be shown later without setup.
            maleAvatar.InitializeAvatar();
            femaleAvatar.InitializeAvatar();

            characterAvatar.SetSkin(selectedSkin);

            characterAvatar.SetHair(selectedHair);
            // Eyes follow the hair index and pants and shoes follow the clothes index, so one pick
            // drives each pair of parts.
            characterAvatar.SetEyes(selectedHair);

            characterAvatar.SetClothes(selectedClothes);
            characterAvatar.SetPants(selectedClothes);
            characterAvatar.SetShoes(selectedClothes);
        }

        public void SetSelectedNation(GameObject nationFlag, CountryCode selectedCountry)
        {
            selectedNationBox.transform.position = nationFlag.transform.position;
            nationNameText.text = EnumHelper.GetDescriptionValue<CountryCode>(selectedCountry);
        }

        public void SetSelectedGender(Vector3 objectPos, int selectedGender)
        {
            selectedGenderCircle.transform.position = objectPos;
            // Gender 0 shows the male avatar. Any other value shows the female one.
            if (selectedGender == 0)
            {
                maleAvatar.gameObject.SetActive(true);
                femaleAvatar.gameObject.SetActive(false);
                characterAvatar = maleAvatar;
            }
            else
            {
                maleAvatar.gameObject.SetActive(false);
                femaleAvatar.gameObject.SetActive(true);
                characterAvatar = femaleAvatar;
            }

            // Each avatar holds its own look, so the stored picks are applied again to the newly
            // shown one.
            characterAvatar.SetSkin(selectedSkin);

            characterAvatar.SetHair(selectedHair);
            characterAvatar.SetEyes(selectedHair);

            characterAvatar.SetClothes(selectedClothes);
            characterAvatar.SetPants(selectedClothes);
            characterAvatar.SetShoes(selectedClothes);
        }

        public void SetSelectedSkinColor(Vector3 objectPos, int skinIndex)
        {
            selectedSkin = skinIndex;
            selectedSkinColorCircle.transform.position = objectPos;
            characterAvatar.SetSkin(skinIndex);
        }

        public void SetSelectedHair(Vector3 objectPos, int hairIndex)
        {
            selectedHair = hairIndex;
            // Index 0, 1 and 2 map to "HEA0001", "HEA0002" and "HEA0003". Eyes use the same ID as
            // the hair.
            if (selectedHair == 0)
                selectedHairID = "HEA0001";
            else if (selectedHair == 1)
                selectedHairID = "HEA0002";
            else if (selectedHair == 2)
                selectedHairID = "HEA0003";

            selectedHairCircle.transform.position = objectPos;
            characterAvatar.SetHair(selectedHairID);
            characterAvatar.SetEyes(selectedHairID);
        }

        public void SetSelectedClothes(Vector3 objectPos, int clothesIndex)
        {
            selectedClothes = clothesIndex;
            // Each index picks a matching body and pants ID, for example 1 gives "BOD0002" and
            // "PAN0002". Shoes reuse the pants ID.
            if (selectedClothes == 0)
            {
                selectedClothesID = "BOD0001";
                selectedPantsID = "PAN0001";
            }
            else if (selectedClothes == 1)
            {
                selectedClothesID = "BOD0002";
                selectedPantsID = "PAN0002";
            }
            else if (selectedClothes == 2)
            {
                selectedClothesID = "BOD0003";
                selectedPantsID = "PAN0003";
            }

            selectedClothesCircle.transform.position = objectPos;
            characterAvatar.SetClothes(selectedClothesID);
            characterAvatar.SetPants(selectedPantsID);
            characterAvatar.SetShoes(selectedPantsID);
        }

        public void ShowPage(int pageNum)
        {
            // Page 1 slides panel 1 to x 0 and panel 2 to x 19.2 over 0.25 seconds. Page 2 moves
            // panel 1 to -19.2 and panel 2 to 0. Any other page number does nothing.
            if (pageNum == 1)
            {
                LeanTween.moveLocalX(registerPanel1.gameObject, 0, 0.25f);
                LeanTween.moveLocalX(registerPanel2.gameObject, 19.2f, 0.25f);
            }
            else if (pageNum == 2)
            {
                // An empty team name blocks page 2. Panel 1 is deactivated while the error popup
                // is shown.
                if (playerNameText.text.Length == 0)
                {
                    registerPanel1.DeactivatePanel();
                    PopupDetail popupDetail = new PopupDetail();
                    // CancelPopupCallback is passed as the popup's cancel callback. It reactivates
                    // panel 1 so the name can be entered.
                    popupDetail.SetPopupDetail("Team name must not be empty", null, CancelPopupCallback, PopupEffect.Elastic, PopupEffect.Elastic);
                    errorPopup.ShowPopup(popupDetail);
                }
                else
                {
                    LeanTween.moveLocalX(registerPanel1.gameObject, -19.2f, 0.25f);
                    LeanTween.moveLocalX(registerPanel2.gameObject, 0, 0.25f);
                }
            }
        }

        private void CancelPopupCallback()
        {
            registerPanel1.ActivatePanel();
        }

        public void ShowLoading()
        {
            // Both panels are deactivated so no choice can change while the register request runs.
            registerPanel1.DeactivatePanel();
            registerPanel2.DeactivatePanel();
            loadingPopup.ShowLoading("Registering User");
        }

        public void ShowErrorPopup(string message)
        {
            registerPanel2.DeactivatePanel();
            // The loading popup is hidden before the error shows.
            loadingPopup.HideLoading();
            PopupDetail popupDetail = new PopupDetail();
            popupDetail.SetPopupDetail(message, null, () =>
            {
                // Closing the error clears all messenger listeners, then restarts from the loading
                // scene.
                Messenger.Cleanup();
                SceneController.LoadScene("LoadingScene");
            }, PopupEffect.Elastic, PopupEffect.Elastic);
            errorPopup.ShowPopup(popupDetail);
        }
    }
}
