/*
 * Drives the profile tab. While the tab is active, it forwards each frame's Update to the UI
 * controller's UpdateTime and passes boost removals, which arrive as RemoveBoostEvent with the
 * boost type, to the UI controller. The listeners are added once in InitializeController and
 * removed in OnDestroy.
 */
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Data;
using MongoDB.Bson;
using System;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class ProfileTabController : BaseTabController
    {
        private ProfileTabUIController profileTabUIController = null;

        public override void InitializeController()
        {
            if (!isInitialized)
            {
                base.InitializeController();

                profileTabUIController = tabUIController as ProfileTabUIController;

                Messenger.AddListener<ButtonHandler, ButtonState>("ProfileMenuButtonEvent", ProfileButtonEventHandler);
                Messenger.AddListener<String>("RemoveBoostEvent", RemoveBoostEventHandler);
            }
        }
        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ProfileMenuButtonEvent", ProfileButtonEventHandler);
            Messenger.RemoveListener<String>("RemoveBoostEvent", RemoveBoostEventHandler);
        }
        public override void ShowMenu()
        {
            profileTabUIController.ShowMenu();
        }

        private void ProfileButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                if (buttonObject.name != String.Empty)
                {
                }
            }
        }

        private void RemoveBoostEventHandler(string boostType)
        {
            // A removal that arrives while the tab is inactive is dropped, not queued.
            if (isActive)
            {
                profileTabUIController.RemoveBoost(boostType);
            }
        }

        public void Update()
        {
            // Unity calls Update every frame, and this gate means the UI controller's UpdateTime
            // is not called while the tab is inactive.
            if (isActive)
            {
                profileTabUIController.UpdateTime();
            }
        }

    }
}
