/*
 * A scroll-view button that, on touch up, broadcasts its event name with itself, the Up state and
 * the SportGroup set in the inspector, so listeners learn which sport was picked.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Challenge
{
    public class SportButtonHandler : ScrollViewButton
    {
        [Header("")]
        [SerializeField]
        private SportGroup sportGroup = null;

        protected override void DoTouchUpAsButtonEvent()
        {
            Messenger.Broadcast<ButtonHandler, ButtonState, SportGroup>(eventName, this, ButtonState.Up, sportGroup);
        }
    }
}
