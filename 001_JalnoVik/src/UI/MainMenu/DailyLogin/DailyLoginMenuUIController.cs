/*
 * Lays out a month of daily-login reward boxes as a calendar grid from the current reward table,
 * then marks claimed days and moves the claim button onto today's cell. Initialize must run before
 * ShowMenu or DoClaimAnimation, because both read dailyLoginTable and index dailyLoginBoxList,
 * which only SetDailyLoginBoxList fills. Empty placeholder cells pad the grid's start so day 1
 * lands in its weekday column, and ShowMenu recomputes that padding to find today's layout slot.
 * Hiding the menu also broadcasts "HidePopupMenuEvent".
 */
using System;
using System.Collections.Generic;
using CyroNix.UI.Canvas;
using CyroNix.Utility;
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.DailyLogin
{
    public class DailyLoginMenuUIController : BaseMenuUIController
    {
        [SerializeField]
        Transform dailyLoginBoxParent;
        [SerializeField]
        DailyLoginBox dailyLoginBoxPrefab;
        [SerializeField]
        CanvasLayout dailyLoginBoxLayout;
        [SerializeField]
        GameObject claimButton;

        /// <summary>
        /// Holds one box per day of the table's month, in day order, so index i is day i+1;
        /// placeholders are not added here.
        /// </summary>
        List<DailyLoginBox> dailyLoginBoxList = new List<DailyLoginBox>();
        DailyRewardTable dailyLoginTable;

        public void Initialize()
        {
            SetDailyLoginBoxList();
        }

        private void SetDailyLoginBoxList()
        {
            dailyLoginTable = DailyLoginData.Instance.GetDailyLoginTable();

            int daysInMonth = DateTime.DaysInMonth(dailyLoginTable.year, dailyLoginTable.month);

            DateTime firstOfMonth = new DateTime(dailyLoginTable.year, dailyLoginTable.month, 1);
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday; for example, a month
            // starting on a Wednesday gets 3 empty cells before day 1.
            int placeHolderCount = (int)firstOfMonth.DayOfWeek;

            for (int i = 0; i < placeHolderCount; i++)
            {
                // Each placeholder is an empty object with only a CanvasComponent, parented like
                // the boxes so the layout counts it as a cell.
                GameObject placeHolderObject = new GameObject();
                placeHolderObject.AddComponent<CanvasComponent>();
                placeHolderObject.transform.parent = dailyLoginBoxParent;
            }

            for (int i = 0; i < daysInMonth; i++)
            {
                DailyLoginBox tempDailyLoginBox = Instantiate(dailyLoginBoxPrefab,
                                                              dailyLoginBoxParent);
                dailyLoginBoxList.Add(tempDailyLoginBox);
                DailyRewardDetails rewardDataTemp = dailyLoginTable.GetRewardData(i);
                // The reward table is read with the zero-based index i, while the box is given the
                // one-based day number i+1.
                dailyLoginBoxList[i].SetDailyLoginItemBox(rewardDataTemp, i+1);
            }

        }

        public void ShowMenu(List<int> attendanceData)
        {
            base.ShowMenu();

            // Entry i stands for day i+1, and a nonzero value marks that box claimed; a zero entry
            // leaves the box's status as it was rather than clearing it.
            for (int i = 0; i < attendanceData.Count; i++)
            {
                if (attendanceData[i] != 0)
                {
                    dailyLoginBoxList[i].SetClaimStatus(true);
                }
            }

            DateTime firstOfMonth = new DateTime(dailyLoginTable.year, dailyLoginTable.month, 1);
            int placeHolderCount = (int)firstOfMonth.DayOfWeek;

            // The layout slot is today's day plus the padding minus one; for example, day 10 in a
            // month with 3 placeholders gives slot 12, the same cell as that day's box. Today
            // comes from the device's local clock.
            claimButton.transform.position = dailyLoginBoxLayout.GetLayoutPosition(DateTime.Now.Day + placeHolderCount - 1);
        }

        public void DoClaimAnimation()
        {
            // The box index uses the local clock's day of month, so day 1 maps to index 0.
            dailyLoginBoxList[DateTime.Now.Day - 1].DoClaimAnimation();
        }

        public override void HideMenu()
        {
            base.HideMenu();
            Messenger.Broadcast("HidePopupMenuEvent");
        }
    }
}
