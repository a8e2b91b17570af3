/*
 * Handles the home menu's buttons. After initialization it listens for "HomeMenuButtonEvent"
 * broadcasts and maps the pressed button's GameObject name to a menu name. It then broadcasts
 * "ShowMenuEvent" with that name and hides itself. The listener is removed when the object is
 * destroyed.
 */
using CyroNix.UI;
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.UI.MainMenu {
    public class HomeMenuController : BaseMenuController {
        private HomeMenuUIController homeMenuUIController;

        public override void InitializeController() {
            // The guard keeps repeat calls from registering the handler twice. The UI controller
            // is cast from the base field, so it is null if the assigned controller is another
            // type.
            if (!isInitialized) {
                base.InitializeController();
                homeMenuUIController = menuUIController as HomeMenuUIController;

                // Add Button Event Listener
                Messenger.AddListener<ButtonHandler, ButtonState>("HomeMenuButtonEvent", HomeMenuButtonEventHandler);
            }
        }

        /// <summary>
        /// Unregisters the handler so the messenger no longer calls it once the object is gone.
        /// </summary>
        private void OnDestroy() {
            // Remove Button Event Listener
            Messenger.RemoveListener<ButtonHandler, ButtonState>("HomeMenuButtonEvent", HomeMenuButtonEventHandler);
        }

        /// <summary>
        /// Buttons are matched by exact GameObject name. Note that the profile button is named
        /// "Profile", without a "Button" suffix.
        /// </summary>
        private void HomeMenuButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState) {
            if (AcceptInput) {
                if (buttonObject.name == "Profile") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Profile");
                } else if (buttonObject.name == "ConquestButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Conquest");
                } else if (buttonObject.name == "ChallengeButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Challenge");
                } else if (buttonObject.name == "TournamentButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Tournament");
                } else if (buttonObject.name == "TrainingButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Training");
                } else if (buttonObject.name == "NewsButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "News");
                } else if (buttonObject.name == "GymButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Gym");
                } else if (buttonObject.name == "StoreButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Store");
                } else if (buttonObject.name == "TeamButton") {
                    Messenger.Broadcast<string>("ShowMenuEvent", "Team");
                }

                // This runs whenever input is accepted, even when the name matched no button and
                // no menu event was sent.
                HideMenu();
            }
        }
    }
}
