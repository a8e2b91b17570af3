/*
 * Runs a sprite-based touch button on top of the base touch handling, whose flags (isActive,
 * isOutOfPosition, isClickable, isClicking, isAsButton) gate every visual and event step here.
 * Press, hover and release switch a string state that SetSprite maps to one of four assigned
 * sprites. When isChangeSize is on, a press shrinks the object to 95% of the scale captured in
 * Awake, and release or exit restores it. A release that completes a click plays a click sound
 * chosen by audioType and broadcasts through Messenger under eventName, passing this button and a
 * ButtonState. Every broadcast has its own on/off flag.
 */
using UnityEngine;
using CyroNix.Utility;

namespace CyroNix.UI
{
    [RequireComponent(typeof(Collider))]
    public class ButtonHandler : TouchableObject
    {
        /// <summary>
        /// Can stay null when the object has no SpriteRenderer; SetSprite checks for this, so the
        /// button still reacts to touch but never changes its look.
        /// </summary>
        protected SpriteRenderer buttonSprite;
        protected Collider buttonCollider;

        [Header("Button Behaviour")]
        [SerializeField]
        protected bool isChangeSize = true;

        [SerializeField]
        protected bool hasPressState;
        [SerializeField]
        protected bool hasOverState;

        /// <summary>
        /// Awake overwrites this with the current localScale whenever isChangeSize is on, so a
        /// value set in the inspector only survives when size changes are off.
        /// </summary>
        [SerializeField]
        protected Vector3 originSize;

        [Header("Button Sprite")]
        [SerializeField]
        private Sprite normalSprite;
        [SerializeField]
        private Sprite pressedSprite;
        [SerializeField]
        private Sprite overSprite;
        [SerializeField]
        private Sprite inactiveSprite;

        [Header("Button Sprite")]
        [SerializeField]
        protected bool hasAudio = true;
        [SerializeField]
        protected ButtonAudioType audioType;

        [SerializeField]
        protected bool broadcastDownEvent;
        [SerializeField]
        protected bool broadcastUpEvent;
        [SerializeField]
        protected bool broadcastEnterEvent;
        [SerializeField]
        protected bool broadcastExitEvent;
        [SerializeField]
        protected bool broadcastHoldEvent;
        [SerializeField]
        protected bool broadcastMoveEvent;

        [Header("Event Broadcast")]
        [SerializeField]
        protected bool broadcastUpAsButtonEvent = true;
        [SerializeField]
        protected string eventName = "ButtonEvent";

        /// <summary>
        /// SetSprite matches the exact strings "Normal", "Press", "Over" and "Inactive"; any other
        /// value leaves the shown sprite unchanged.
        /// </summary>
        protected string spriteState = "Normal";

        private void Reset()
        {
            buttonSprite = GetComponent<SpriteRenderer>();
            buttonCollider = gameObject.GetComponent<Collider>();
        }

        protected virtual void Awake()
        {
            if (buttonSprite == null)
            {
                buttonSprite = GetComponent<SpriteRenderer>();
            }

            if (buttonCollider == null)
            {
                buttonCollider = gameObject.GetComponent<Collider>();
            }

            // Applies the sprite for the starting state, which is "Normal" unless something set
            // spriteState earlier.
            SetSprite();

            if (isChangeSize)
            {
                // Example: a scale of (2, 2, 1) is stored here, so a press later sets (1.9, 1.9,
                // 0.95).
                originSize = transform.localScale;
            }
        }

        public override void OnTouchDown(Vector3 touchPosition, int touchID)
        {
            base.OnTouchDown(touchPosition, touchID);
            // The base call runs first, so this check reads the flags as they stand after it.
            if (isActive && !isOutOfPosition && isClickable)
            {
                if (hasPressState && spriteState != "Press")
                {
                    spriteState = "Press";
                    SetSprite();
                }

                if (isChangeSize)
                {
                    transform.localScale = originSize * 0.95f;
                }
            }
        }

        /// <summary>
        /// The base is not called here. The visual reset runs whenever the button is active and in
        /// position. Sound and events need a click in progress.
        /// </summary>
        public override void OnTouchUp(int touchID)
        {
            if (isActive && !isOutOfPosition)
            {
                // Also reverts an "Over" state, so this runs even when hasPressState is off.
                if (spriteState != "Normal")
                {
                    spriteState = "Normal";
                    SetSprite();
                }

                if (isChangeSize)
                {
                    transform.localScale = originSize;
                }
            }

            if (isActive && !isOutOfPosition && isClicking)
            {
                if (isAsButton)
                {
                    if (hasAudio)
                    {
                        // An audioType without a case here plays no sound.
                        switch (audioType)
                        {
                            case ButtonAudioType.Neutral:
                                AudioManager.PlaySFX("ButtonClickNeutral");
                                break;
                            case ButtonAudioType.Positive:
                                AudioManager.PlaySFX("ButtonClickPositive");
                                break;
                            case ButtonAudioType.Negative:
                                AudioManager.PlaySFX("ButtonClickNegative");
                                break;
                        }
                    }

                    // The UpAsButton event always goes out before the Up event below.
                    DoTouchUpAsButtonEvent();
                }

                // Clearing isClickable means the next OnTouchDown shows no press until isClickable
                // is true again; ActivateObject does this, but only when the button was inactive.
                isAsButton = false;
                isClicking = false;
                isClickable = false;
                isCheckHold = false;
                DoTouchUpEvent();
            }
        }

        public override void OnTouchEnter(int touchID)
        {
            if (isActive && !isOutOfPosition)
            {
                if (hasOverState && spriteState != "Over")
                {
                    spriteState = "Over";
                    SetSprite();
                }
            }
        }

        public override void OnTouchOver(Vector3 touchPosition, int touchID)
        {
            base.OnTouchOver(touchPosition, touchID);

            // While a click is held but isAsButton is false, the shrink from OnTouchDown is
            // undone.
            if (isClicking && isChangeSize && !isAsButton)
            {
                transform.localScale = originSize;
            }
        }

        public override void OnTouchExit()
        {
            base.OnTouchExit();

            if (isActive && !isOutOfPosition)
            {
                if (spriteState != "Normal")
                {
                    spriteState = "Normal";
                    SetSprite();
                }

                if (isChangeSize)
                {
                    transform.localScale = originSize;
                }
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Each Do*Event sends the same eventName, so listeners tell the touches apart by
        /// ButtonState. By default only UpAsButton is broadcast.
        /// </summary>
        protected override void DoTouchDownEvent()
        {
            if (broadcastDownEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Down);
            }
        }

        protected override void DoTouchUpAsButtonEvent()
        {
            if (broadcastUpAsButtonEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.UpAsButton);
            }
        }

        protected override void DoTouchUpEvent()
        {
            if (broadcastUpEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Up);
            }
        }

        protected override void DoTouchEnterEvent()
        {
            if (broadcastEnterEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Enter);
            }
        }

        protected override void DoTouchMoveEvent()
        {
            if (broadcastMoveEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Moved);
            }
        }

        protected override void DoTouchExitEvent()
        {
            if (broadcastExitEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Exit);
            }
        }

        protected override void DoTouchHoldEvent()
        {
            if (broadcastHoldEvent)
            {
                Messenger.Broadcast(eventName, this, ButtonState.Hold);
            }
        }

        /// <summary>
        /// Acts only on an inactive-to-active change. It resets the click flags and clickDelayTime
        /// so a fresh press can register.
        /// </summary>
        public override void ActivateObject()
        {
            if (!isActive)
            {
                isActive = true;

                isClickable = true;
                isClicking = false;
                isAsButton = false;
                clickDelayTime = 0f;
            }
        }

        /// <summary>
        /// Leaves the sprite and scale as they are; SetInactive handles the sprite.
        /// </summary>
        public override void DeactivateObject()
        {
            if (isActive)
            {
                isActive = false;
            }
        }

        /// <summary>
        /// If the sprite for the current state is unassigned, the renderer keeps its present
        /// sprite. For example, a press with no pressedSprite keeps showing normalSprite.
        /// </summary>
        protected void SetSprite()
        {
            if (buttonSprite != null)
            {
                if (spriteState == "Normal" && normalSprite != null)
                {
                    buttonSprite.sprite = normalSprite;
                }
                else
                if (spriteState == "Press" && pressedSprite != null)
                {
                    buttonSprite.sprite = pressedSprite;
                }
                else
                if (spriteState == "Over" && overSprite != null)
                {
                    buttonSprite.sprite = overSprite;
                }
                else
                if (spriteState == "Inactive" && inactiveSprite != null)
                {
                    buttonSprite.sprite = inactiveSprite;
                }
            }
        }

        /// <summary>
        /// Sets the state before activating, then shows the sprite. The sprite is refreshed even
        /// when the button was already active.
        /// </summary>
        public void SetActive()
        {
            spriteState = "Normal";
            ActivateObject();
            SetSprite();
        }

        public void SetInactive()
        {
            spriteState = "Inactive";
            DeactivateObject();
            SetSprite();
        }

        /// <summary>
        /// Only stores the sprites; the display changes on the next SetSprite call. Leaving out an
        /// optional argument sets that sprite to null, so that state will then keep whatever sprite
        /// is showing.
        /// </summary>
        public void SetButtonSprite(Sprite normal, Sprite pressed=null, Sprite over = null, Sprite inactive = null)
        {
            normalSprite = normal;
            pressedSprite = pressed;
            overSprite = over;
            inactiveSprite = inactive;
        }

        /// <summary>
        /// Affects only broadcasts sent after this call.
        /// </summary>
        public void SetEventName(string name)
        {
            eventName = name;
        }
    }
}
