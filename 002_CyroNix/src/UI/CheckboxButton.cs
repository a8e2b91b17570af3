/*
 * A button that toggles a checked flag on each tap and shows or hides a check-mark sprite to
 * match, then broadcasts the tap like other buttons.
 */
using CyroNix.UI;
using CyroNix.Utility;
using UnityEngine;

namespace CyroNix.UI
{
    public class CheckboxButton : ButtonHandler
    {
        [Header("Checkbox Component")]
        [SerializeField]
        private SpriteRenderer checkMark;
        [SerializeField]
        private bool isChecked;

        public bool IsChecked { get { return isChecked; } }

        /// <summary>
        /// Sets the state directly without broadcasting, for code that restores a saved value.
        /// </summary>
        public void SetCheckbox(bool val)
        {
            isChecked = val;
            if (isChecked)
            {
                checkMark.gameObject.SetActive(true);
            }
            else
            {
                checkMark.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Runs only for a tap that stayed a tap, so a drag does not toggle the box.
        /// </summary>
        protected override void DoTouchUpAsButtonEvent()
        {
            isChecked = !isChecked;
            if (isChecked)
            {
                checkMark.gameObject.SetActive(true);
            }
            else
            {
                checkMark.gameObject.SetActive(false);
            }
            // Listeners read the new state through IsChecked on the sender passed here.
            Messenger.Broadcast(eventName, this, ButtonState.UpAsButton);
        }
    }
}
