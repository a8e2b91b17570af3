/*
 * On release, broadcasts its event name with itself, UpAsButton and the MailBox on the same
 * object, which is looked up when it is not assigned.
 */
using CyroNix.UI;
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class MailBoxButtonHandler : ButtonHandler
    {
        [SerializeField]
        private MailBox mailBox = null;

        protected override void DoTouchUpAsButtonEvent()
        {
            if (mailBox == null)
            {
                mailBox = gameObject.GetComponent<MailBox>();
            }
            Messenger.Broadcast(eventName, this as ButtonHandler, ButtonState.UpAsButton, mailBox);
        }
    }
}
