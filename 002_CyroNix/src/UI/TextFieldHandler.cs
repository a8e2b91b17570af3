/*
 * A tappable text field that opens the on-screen keyboard and mirrors what is typed. When input is
 * done it keeps at most maxChar characters, stores the result and broadcasts eventName with itself
 * as sender. Password fields store the real text but display one asterisk per character.
 */
using CyroNix.UI.Canvas;
using CyroNix.Utility;
using TMPro;
using UnityEngine;

namespace CyroNix.UI
{
    [RequireComponent(typeof(Collider))]
    public class TextFieldHandler : TouchableObject
    {
        [SerializeField]
        private TextMeshPro textField;

        private string currentText = string.Empty;
        [SerializeField]
        private bool isPassword;

        private bool isInputActive;
        private TouchScreenKeyboard keyboard;

        [SerializeField]
        private string eventName = "EventName";

        /// <summary>
        /// Setting this stores the text as given, with no maxChar cap, and displays it masked when
        /// isPassword is set.
        /// </summary>
        public string Text
        {
            get
            {
                return currentText;
            }
            set
            {
                currentText = value;
                textField.text = currentText;
                if (isPassword)
                {
                    textField.text = string.Empty;
                    for (int i = 0; i < currentText.Length; i++)
                    {
                        textField.text += "*";
                    }
                }
            }
        }

        [SerializeField]
        private int maxChar = 12;

        protected override void DoTouchUpAsButtonEvent()
        {
            if (isActive)
            {
                isInputActive = true;
                if (isPassword)
                {
                    // The arguments turn off autocorrection and multiline and turn on secure
                    // entry, so the keyboard hides the password.
                    keyboard = TouchScreenKeyboard.Open(currentText, TouchScreenKeyboardType.Default, false, false, true);
                }
                else
                {
                    keyboard = TouchScreenKeyboard.Open(textField.text, TouchScreenKeyboardType.Default);
                }
                // For passwords the keyboard is seeded with the stored real text rather than the
                // asterisks on display.
                keyboard.text = isPassword ? currentText : textField.text;
            }
        }

        // Update is called once per frame
        protected override void Update()
        {
            base.Update();
            if (isInputActive)
            {
                // Mirrors the keyboard text live, masked for passwords. Length is capped only when
                // input is done, so the field can briefly show more than maxChar.
                string typed = keyboard.text;
                textField.text = isPassword ? new string('*', typed.Length) : typed;
                if (keyboard.done)
                {
                    // The unmasked text is put in the field so it can be cut to maxChar;
                    // FinishInputText masks it again in the same frame. For example, with maxChar
                    // 12, 15 typed characters keep the first 12.
                    textField.text = typed;
                    if (textField.text.Length > maxChar)
                    {
                        textField.text = textField.text.Substring(0, maxChar);
                    }
                    FinishInputText();
                }
            }
        }

        private void FinishInputText()
        {
            keyboard = null;
            isInputActive = false;
            // The stored text is the truncated one, so Text and listeners never see more than
            // maxChar characters from the keyboard.
            currentText = textField.text;
            Messenger.Broadcast( eventName, this);
            if (isPassword)
            {
                textField.text = string.Empty;
                for (int i = 0; i < currentText.Length; i++)
                {
                    textField.text += "*";
                }
            }
        }
    }
}
