/*
 * On each show, the friend notification is turned on only when PlayerData holds at least one
 * pending friend request.
 */
using CyroNix.UI;
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik.UI.MainMenu {
    public class HomeMenuUIController : BaseMenuUIController {
        [SerializeField]
        private GameObject friendNotification;

        public override void ShowMenu() {
            base.ShowMenu();
            if (PlayerData.FriendRequestList.Count > 0) {
                friendNotification.SetActive(true);
            } else {
                friendNotification.SetActive(false);
            }
        }
    }
}
