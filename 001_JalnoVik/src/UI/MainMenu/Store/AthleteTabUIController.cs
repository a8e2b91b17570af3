/*
 * Shows either the free-recruit button or a countdown to the next local midnight. It also holds
 * the recruit confirmation popup, whose labels are set once in Initialize. SetFreeRecruitTimer
 * picks a mode: the countdown takes its length from the clock once and Update then counts it down
 * per frame. When the countdown reaches zero, Update switches back to the button.
 */
using System;
using CyroNix;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Store
{
    public class AthleteTabUIController : BaseTabUIController
    {
        [SerializeField]
        RecruitAthletePopupPanel recruitAthletePopupPanel;

        [SerializeField] GameObject freeRecruitButton;
        [SerializeField] TextMeshPro freeRecruitCooldownText;

        bool isCooldown;
        float cooldownTime;

        /// <summary>
        /// Seconds from now to tomorrow at 00:00 local time; at 22:30 this is 5400.
        /// </summary>
        float TimeUntilMidnight
        {
            get
            {
                DateTime today = DateTime.Today.AddDays(1);
                Debug.Log(today);
                return (float)(today - DateTime.Now).TotalSeconds;
            }
        }

        public void Initialize()
        {
            // Labels are set once here rather than each time the popup opens.
            recruitAthletePopupPanel.SetButton("RECRUIT", "CANCEL");
        }

        public void ShowMenu()
        {

        }

        public void ShowRecruitAthletePopup(PopupDetail popupDetail, LootboxGoodsData purchasedLootbox)
        {
            recruitAthletePopupPanel.ShowPopup(popupDetail, purchasedLootbox);
        }

        public void SetFreeRecruitTimer(bool _isCooldown)
        {
            if (_isCooldown)
            {
                ShowRecruitTimer();
            }
            else
            {
                ShowRecruitButton();
            }
        }

        public void ShowRecruitTimer()
        {
            // The clock is read only here; after that the value falls by frame time, not by
            // re-reading DateTime.
            cooldownTime = TimeUntilMidnight;
            freeRecruitButton.SetActive(false);
            freeRecruitCooldownText.gameObject.SetActive(true);

            this.isCooldown = true;
        }

        public void ShowRecruitButton()
        {
            freeRecruitButton.SetActive(true);
            freeRecruitCooldownText.gameObject.SetActive(false);
            this.isCooldown = false;
        }

        public void Update()
        {
            if (isCooldown)
            {
                cooldownTime -= Time.deltaTime;
                if (cooldownTime > 0f)
                {
                    // Each frame the remaining seconds are reformatted; once they reach zero the
                    // button returns and isCooldown is cleared, so Update stops counting.
                    freeRecruitCooldownText.text = TimeConverter.ConvertSeconds(cooldownTime, true);
                }
                else
                {
                    ShowRecruitButton();
                }
            }
        }
    }
}
