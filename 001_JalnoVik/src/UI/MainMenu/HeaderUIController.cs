/*
 * Drives the main-menu header bar from the static PlayerData values. SetHeaderData fills the
 * profile, rank badge and resource readouts, and loads the two header background sprites.
 * SetHeaderMenu switches between the Home layout (profile shown) and a titled sub-menu layout with
 * a back button. An energy countdown is armed by SetHeaderData or FinishEnergyTimer, and Update
 * ticks it each frame. When PlayerData.NextEnergyTimer reaches zero, the count is refreshed and
 * the timer is either re-armed or hidden.
 */
using CyroNix;
using CyroNix.SocialMedia;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using System;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu {
    public class HeaderUIController : MonoBehaviour {
        [SerializeField]
        private GameObject headerObject;
        [SerializeField]
        private SpriteRenderer headerSprite;
        [SerializeField]
        private TextMeshPro headerText;

        [SerializeField]
        private GameObject profileObject;

        [SerializeField]
        private PanelHandler panelHandler;

        [Header("Profile Component")]
        [SerializeField]
        private SpriteRenderer avatarSprite;
        [SerializeField]
        private TextMeshPro usernameText;
        [SerializeField]
        private TextMeshPro levelText;
        [SerializeField]
        private SpriteRenderer flagSprite;
        [SerializeField]
        private GameObject experienceBar;
        [SerializeField]
        private GameObject messageNotification;

        [Header("Badge Component")]
        [SerializeField]
        private TextMeshPro badgeText;
        [SerializeField]
        private TextMeshPro starText;
        [SerializeField]
        private SpriteRenderer badgeSprite;

        [Header("Resource Component")]
        [SerializeField]
        private TextMeshPro moneyText;
        [SerializeField]
        private TextMeshPro diamondText;
        [SerializeField]
        private TextMeshPro energyText;
        [SerializeField]
        private GameObject energyTimerIcon;
        [SerializeField]
        private TextMeshPro energyTimerText;
        /// <summary>
        /// Shared timer state. isActiveTimer gates the per-frame work in Update. The two floats are
        /// set whenever the timer is armed, but the displayed time reads PlayerData.NextEnergyTimer
        /// directly.
        /// </summary>
        private Boolean isActiveTimer;
        private float energyTimeMax;
        private float energyTime;

        [Header("")]
        [SerializeField]
        private GameObject backButton;

        private Sprite headerMainSprite, headerSubSprite;

        /// <summary>
        /// Nothing is updated unless PlayerData.Instance exists, and that includes the header
        /// sprites that SetHeaderMenu relies on.
        /// </summary>
        public void SetHeaderData() {
            if (PlayerData.Instance != null) {
                usernameText.text = String.Empty + PlayerData.Username;
                levelText.text = "Lv. " + PlayerData.Level;
                flagSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/flag", ((CountryCode)PlayerData.Nationality).ToString());
                // Moves the bar along x in proportion to progress, 2.1 units at full. For example,
                // 50 of 200 experience gives 2.1 × 0.25 = 0.525.
                experienceBar.transform.localPosition = new Vector3(2.1f * ((float)PlayerData.Experience / (float)PlayerData.ExperienceNeeded), 0f, 0f);
                if (PlayerData.MailList.Count > 0) {
                    messageNotification.SetActive(true);
                } else {
                    messageNotification.SetActive(false);
                }

                // The badge sprite name is the rank description with spaces removed, so "A B"
                // loads sprite "AB", while the badge text keeps the spaces.
                var rankDescription = EnumHelper.GetDescriptionValue((PlayerRank)PlayerData.Rank);
                rankDescription = rankDescription.Replace(" ", String.Empty);
                badgeSprite.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/badge", rankDescription);
                badgeText.text = String.Empty + EnumHelper.GetDescriptionValue((PlayerRank)PlayerData.Rank);
                starText.text = "x " + PlayerData.RankStar;

                moneyText.text = String.Empty + PlayerData.Money;
                diamondText.text = String.Empty + PlayerData.Diamond;
                energyText.text = String.Empty + PlayerData.Energy + "/" + PlayerData.MaxEnergy;
                // A nonzero EnergyTimer arms the countdown and shows its icon and text. Zero hides
                // both and stops the work in Update.
                if (PlayerData.EnergyTimer != 0) {
                    energyTimeMax = PlayerData.EnergyTimer;
                    energyTime = PlayerData.NextEnergyTimer;
                    energyTimerIcon.gameObject.SetActive(true);
                    energyTimerText.gameObject.SetActive(true);
                    isActiveTimer = true;
                } else {
                    energyTimerIcon.gameObject.SetActive(false);
                    energyTimerText.gameObject.SetActive(false);
                    isActiveTimer = false;
                }

                // The avatar is only requested when a Facebook ID is stored, at 100×100.
                if (PlayerData.FacebookID != String.Empty) {
                    SocialMediaManager.SetFacebookProfilePicture("me", avatarSprite, 100, 100);
                }

                // Cached here and only swapped in by SetHeaderMenu, so SetHeaderData must run
                // first or the header sprite is set to null.
                headerMainSprite = AssetBundleManager.RequestAsset<Sprite>("ui/header", "HeaderMainSprite");
                headerSubSprite = AssetBundleManager.RequestAsset<Sprite>("ui/header", "HeaderSubSprite");
            }
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. Any other string becomes an upper-cased
        /// title with the back button showing.
        /// </summary>
        public void SetHeaderMenu(String menuName) {
            if (menuName != "Home") {
                profileObject.SetActive(false);
                headerText.gameObject.SetActive(true);
                headerText.text = menuName.ToUpper();
                backButton.SetActive(true);
                headerSprite.sprite = headerSubSprite;
            } else {
                profileObject.SetActive(true);
                headerText.gameObject.SetActive(false);
                backButton.SetActive(false);
                headerSprite.sprite = headerMainSprite;
            }
        }

        /// <summary>
        /// Changes only the title text. The profile, back button and background are left as they
        /// are.
        /// </summary>
        public void SetHeaderText(String menuName) {
            headerText.gameObject.SetActive(true);
            headerText.text = menuName.ToUpper();
        }

        public void ActivateHeader() {
            panelHandler.ActivatePanel();
        }

        public void DeactivateHeader() {
            panelHandler.DeactivatePanel();
        }

        /// <summary>
        /// Called from Update when the countdown ends. If energy is still below max, the timer is
        /// re-armed from PlayerData. Otherwise it is hidden.
        /// </summary>
        public void FinishEnergyTimer() {
            energyText.text = String.Empty + PlayerData.Energy + "/" + PlayerData.MaxEnergy;
            if (PlayerData.Energy < PlayerData.MaxEnergy) {
                energyTimeMax = PlayerData.EnergyTimer;
                energyTime = PlayerData.NextEnergyTimer;
                energyTimerIcon.gameObject.SetActive(true);
                energyTimerText.gameObject.SetActive(true);
                isActiveTimer = true;
            } else {
                energyTimerIcon.gameObject.SetActive(false);
                energyTimerText.gameObject.SetActive(false);
                isActiveTimer = false;
            }
        }

        /// <summary>
        /// Unity calls this when the app gains or loses focus. On regaining focus, only the energy
        /// count is refreshed, and the timer state is left untouched.
        /// </summary>
        public void OnApplicationFocus(Boolean focus) {
            if (focus) {
                energyText.text = String.Empty + PlayerData.Energy + "/" + PlayerData.MaxEnergy;
            }
        }

        /// <summary>
        /// Each frame while armed, the text shows PlayerData.NextEnergyTimer formatted by
        /// TimeConverter. A value of zero or below ends the countdown through FinishEnergyTimer.
        /// </summary>
        public void Update() {
            if (isActiveTimer) {
                energyTime -= Time.deltaTime;
                if (PlayerData.NextEnergyTimer > 0) {
                    energyTimerText.text = TimeConverter.ConvertSeconds(PlayerData.NextEnergyTimer, false);
                } else {
                    FinishEnergyTimer();
                }
            }
        }
    }
}
