/*
 * A button for a tournament card. Its release broadcast carries the linked TournamentPanel, and it
 * shrinks on press only when that panel is unlocked.
 */
namespace JalnoVik.UI.MainMenu.Tournament
{
    using CyroNix.UI;
    using CyroNix.Utility;
    using UnityEngine;

    public class TournamentPanelButtonHandler : ButtonHandler
    {
        [Header("")]
        [SerializeField]
        private TournamentPanel tournamentPanel;

        protected override void DoTouchUpAsButtonEvent()
        {
            if (broadcastUpAsButtonEvent)
            {
                // The panel is sent as a third argument so listeners on the event name know which
                // tournament was pressed.
                Messenger.Broadcast<ButtonHandler, ButtonState, TournamentPanel>(this.eventName, this, ButtonState.UpAsButton, this.tournamentPanel);
            }
        }

        public override void OnTouchDown(Vector3 touchPosition, int touchID)
        {
            // A touch is handled only when the button is active, in position and clickable.
            if (this.isActive && !this.isOutOfPosition && this.isClickable)
            {
                // Only the first touch-down of a press resets the hold timer and the start
                // positions and fires the touch-down event. Later calls during the same press skip
                // this.
                if (!this.isClicking)
                {
                    this.isClicking = true;
                    this.isAsButton = true;
                    this.isCheckHold = true;
                    this.currHoldTime = 0;
                    this.startPos = touchPosition;
                    this.currPos = this.startPos;
                    this.currDeltaPos = this.startPos;
                    DoTouchDownEvent();
                }

                if (this.hasPressState && this.spriteState != "Press")
                {
                    this.spriteState = "Press";
                    this.SetSprite();
                }

                // Locked cards keep full size. Unlocked ones shrink to 95% of their original size
                // while pressed.
                if (this.isChangeSize && this.tournamentPanel.IsUnlocked)
                {
                    Debug.Log("IsUnlocked");
                    this.transform.localScale = this.originSize * 0.95f;
                }
            }
        }
    }
}
