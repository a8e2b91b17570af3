/*
 * These tests check that simulated mouse input, cast through an orthographic camera's
 * CanvasTouchHandler, reaches buttons, checkboxes, sliders and text fields and comes out as
 * Messenger events. Each test creates a widget at the world origin with MakeWidget, subscribes a
 * listener to the widget's event name, and steps the engine once. It then drives a gesture through
 * Press and checks what the listener recorded or what the widget changed. The shared `received`
 * list collects button states across the presses in one test, so tests clear it between gestures.
 */
using System.Collections.Generic;
using CyroNix.UI;
using CyroNix.UI.Canvas;
using CyroNix.Utility;
using TMPro;
using UnityEngine;
using Xunit;

namespace JalnoVik.Tests.Framework
{
    /// <summary>
    /// Touches from the input device reach the widgets through CanvasTouchHandler's raycast
    /// and come out as Messenger events.
    /// </summary>
    public class TouchWidgetTests : EngineTest
    {
        private readonly Camera uiCamera;
        /// <summary>
        /// Listeners append every state they get, in arrival order, so an assertion can check both
        /// the states and how many arrived.
        /// </summary>
        private readonly List<ButtonState> received = new List<ButtonState>();

        public TouchWidgetTests()
        {
            GameObject cameraObject = new GameObject("UICamera");
            // Widgets are made at z 0, so the camera sits 10 units back from them along its
            // viewing axis, and orthographic projection keeps their screen size independent of
            // that distance.
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            uiCamera = cameraObject.AddComponent<Camera>();
            uiCamera.orthographic = true;
            CanvasTouchHandler touchHandler = cameraObject.AddComponent<CanvasTouchHandler>();
            // ~0 sets every bit of the mask, so the handler's raycast considers objects on any
            // layer, including the default layer of the new widgets.
            SetSerialized(touchHandler, "layerMask", (LayerMask)~0);
        }

        /// <summary>
        /// The widget is made at the world origin, and its serialized eventName is the Messenger
        /// key that a test's listener must use to hear it.
        /// </summary>
        private T MakeWidget<T>(string name, string eventName) where T : TouchableObject
        {
            GameObject widget = new GameObject(name);
            T component = widget.AddComponent<T>();
            SetSerialized(component, "eventName", eventName);
            return component;
        }

        private Vector3 ScreenPoint(Component widget)
        {
            return uiCamera.WorldToScreenPoint(widget.transform.position);
        }

        /// <summary>
        /// Each input phase gets its own engine step, so the down, any move, and the up land in
        /// separate frames. The move happens before the hold, so a drag followed by a hold is held
        /// at the moved point. The two frames after release let the up be handled and broadcast
        /// before the caller asserts.
        /// </summary>
        private void Press(Vector3 at, float holdSeconds = 0f, Vector3? releaseAt = null)
        {
            InputDevice.MouseDown(at);
            Engine.Step();
            if (releaseAt.HasValue)
            {
                InputDevice.MouseMove(releaseAt.Value);
                Engine.Step();
            }
            if (holdSeconds > 0f)
            {
                Engine.RunSeconds(holdSeconds);
            }
            InputDevice.MouseUp();
            Engine.RunFrames(2);
        }

        [Fact]
        public void TapOnButtonBroadcastsUpAsButton()
        {
            ButtonHandler button = MakeWidget<ButtonHandler>("PlayButton", "MenuButtonEvent");
            ButtonHandler sender = null;
            Messenger.AddListener<ButtonHandler, ButtonState>("MenuButtonEvent", (b, s) => { sender = b; received.Add(s); });
            // One frame passes between setup and the press, so the widget and listener exist for a
            // full update before input arrives.
            Engine.Step();

            Press(ScreenPoint(button));

            Assert.Same(button, sender);
            Assert.Equal(new[] { ButtonState.UpAsButton }, received);
        }

        [Fact]
        public void HoldSendsHoldAfterThreeSecondsAndDragIsNoClick()
        {
            ButtonHandler button = MakeWidget<ButtonHandler>("HoldButton", "HoldEvent");
            SetSerialized(button, "broadcastHoldEvent", true);
            Messenger.AddListener<ButtonHandler, ButtonState>("HoldEvent", (b, s) => received.Add(s));
            Engine.Step();

            // A 2.5 s hold is under the three-second hold time, so releasing still counts as a
            // plain tap.
            Press(ScreenPoint(button), holdSeconds: 2.5f);
            Assert.Equal(new[] { ButtonState.UpAsButton }, received);

            received.Clear();
            // At 3.1 s the hold threshold has passed, so Hold is the first state broadcast, ahead
            // of whatever the release sends.
            Press(ScreenPoint(button), holdSeconds: 3.1f);
            Assert.Equal(ButtonState.Hold, received[0]);

            // Moving 30 px from the press point turns the tap into a drag.
            received.Clear();
            Vector3 start = ScreenPoint(button);
            Press(start, releaseAt: start + new Vector3(30f, 0f, 0f));
            Assert.DoesNotContain(ButtonState.UpAsButton, received);
        }

        [Fact]
        public void CheckboxTogglesAndShowsItsMark()
        {
            CheckboxButton checkbox = MakeWidget<CheckboxButton>("TutorialCheckbox", "SettingsEvent");
            GameObject mark = new GameObject("CheckMark");
            SetSerialized(checkbox, "checkMark", mark.AddComponent<SpriteRenderer>());
            bool? state = null;
            // The listener reads IsChecked when the event fires, so `state` shows the value after
            // each toggle.
            Messenger.AddListener<CheckboxButton, ButtonState>("SettingsEvent", (c, s) => state = c.IsChecked);
            Engine.Step();

            Press(ScreenPoint(checkbox));
            Assert.True(state);
            Assert.True(mark.activeSelf);

            Press(ScreenPoint(checkbox));
            Assert.False(state);
            Assert.False(mark.activeSelf);
        }

        [Fact]
        public void SliderHandleFollowsThePointerWithinItsRange()
        {
            SliderHandler slider = MakeWidget<SliderHandler>("VolumeSlider", "VolumeEvent");
            // Stretching the widget to 6 units wide keeps the pointer on it across the -2 to 2
            // handle range.
            slider.transform.localScale = new Vector3(6f, 1f, 1f);
            GameObject canvasObject = new GameObject("SliderCanvas");
            CanvasComponent sliderCanvas = canvasObject.AddComponent<CanvasComponent>();
            CameraHandler cameraHandler = uiCamera.gameObject.AddComponent<CameraHandler>();
            sliderCanvas.cameraHandler = cameraHandler;
            CanvasComponent handleCanvas = new GameObject("Handle").AddComponent<CanvasComponent>();
            handleCanvas.transform.SetParent(canvasObject.transform);
            SetSerialized(slider, "sliderHandlerCanvas", sliderCanvas);
            SetSerialized(slider, "handleCanvas", handleCanvas);
            SetSerialized(slider, "horizontalSlide", true);
            SetSerialized(slider, "minXPos", -2f);
            SetSerialized(slider, "maxXPos", 2f);
            SetSerialized(slider, "broadcastUpEvent", true);
            float? value = null;
            Messenger.AddListener<SliderHandler, ButtonState>("VolumeEvent", (s, state) => value = s.SliderValue);
            Engine.Step();

            Vector3 start = ScreenPoint(slider);
            Vector3 right = uiCamera.WorldToScreenPoint(new Vector3(1f, 0f, 0f));
            Press(start, releaseAt: right);
            // With the range -2 to 2, releasing at x 1 gives (1 - (-2)) / (2 - (-2)) = 3 / 4 =
            // 0.75.
            Assert.Equal(0.75f, value.Value, 2);

            Vector3 farRight = uiCamera.WorldToScreenPoint(new Vector3(2.9f, 0f, 0f));
            // The target x of 2.9 lies past maxXPos, so the handle stops at 2 and the value clamps
            // to (2 + 2) / 4 = 1.
            Press(right, releaseAt: farRight);
            Assert.Equal(1f, value.Value, 2);
        }

        [Fact]
        public void CanvasElementMovedUnderACameraAwayFromTheOriginStaysWhereItIsPut()
        {
            uiCamera.transform.position = new Vector3(3f, 2f, -10f);
            uiCamera.gameObject.AddComponent<CameraHandler>();
            GameObject canvas = new GameObject("Canvas");
            // With worldPositionStays false, the canvas takes the camera's position as its origin,
            // not the world's.
            canvas.transform.SetParent(uiCamera.transform, false);
            canvas.AddComponent<CanvasHandler>();
            CanvasComponent element = new GameObject("Element").AddComponent<CanvasComponent>();
            element.transform.SetParent(canvas.transform, false);
            // Two frames let the camera, canvas and element handlers set up before the element is
            // moved.
            Engine.RunFrames(2);

            element.transform.localPosition = new Vector3(1f, 0.5f, 0f);
            Engine.RunFrames(2);

            // Camera (3, 2) plus local (1, 0.5) gives world (4, 2.5). z sits the camera's
            // cameraDistance in front of its -10.
            Assert.Equal(new Vector3(4f, 2.5f, -10f + uiCamera.GetComponent<CameraHandler>().cameraDistance), element.transform.position);
        }

        [Fact]
        public void TextFieldTakesTypedTextAndMasksPasswords()
        {
            TextFieldHandler field = MakeWidget<TextFieldHandler>("PasswordTextField", "LoginTextEvent");
            TextMeshPro shown = new GameObject("PasswordText").AddComponent<TextMeshPro>();
            // The shown text starts empty, so after typing it holds only the masked characters.
            shown.text = string.Empty;
            SetSerialized(field, "textField", shown);
            SetSerialized(field, "isPassword", true);
            string typed = null;
            Messenger.AddListener<TextFieldHandler>("LoginTextEvent", f => typed = f.Text);
            Engine.Step();

            Press(ScreenPoint(field));
            // The press comes first, so the field has been tapped before the device types into it.
            // The assert requires that the typed text was accepted.
            Assert.True(InputDevice.TypeText("secret-password"));
            Engine.RunFrames(2);

            // The field keeps at most maxChar (12) characters and shows one '*' per character.
            Assert.Equal("secret-passw", typed);
            Assert.Equal("************", shown.text);
        }
    }
}
