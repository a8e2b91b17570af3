/*
 * Runs the high jump round. Each frame it advances the player. A or D key presses and a "Run"
 * button add run speed, and Space or a "Jump" button launches the jump and shows the score. Button
 * presses arrive as Messenger events that are subscribed in Start and removed in OnDestroy. A
 * restart button reloads the scene.
 */
using UnityEngine;
using TMPro;
using CyroNix.Utility;
using CyroNix.UI;

namespace JalnoVik.Competition.HighJump
{
    public class HighJumpCompetition : MonoBehaviour
    {
        public HighJumpPlayer player;
        public TextMeshPro scoreText;

        void Start()
        {
            Messenger.AddListener<ButtonHandler,ButtonState>("HighJumpButtonEvent", HighJumpButtonHandler);
            Messenger.AddListener <ButtonHandler,ButtonState> ("RestartButtonEvent", RestartButtonHandlerEvent);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler,ButtonState>("HighJumpButtonEvent", HighJumpButtonHandler);
            Messenger.RemoveListener <ButtonHandler,ButtonState> ("RestartButtonEvent", RestartButtonHandlerEvent);
        }
        void Update()
        {
            // The player moves only through this call, once per frame.
            player.UpdateFunction();
            if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.D))
            {
                player.AddRunSpeed();
            }
            if(Input.GetKeyDown(KeyCode.Space))
            {
                player.DoHighJump();
                // The score is computed after DoHighJump because that call sets JumpPrecision.
                CalculateScore();
            }
        }

        /// <summary>
        /// Buttons are told apart by their GameObject name, and the button state is not checked.
        /// </summary>
        void HighJumpButtonHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if(buttonObject.name == "Run")
                player.AddRunSpeed();
            else if(buttonObject.name == "Jump")
            {
                player.DoHighJump();
                CalculateScore();
            }            
        }

        void CalculateScore()
        {
            // Example: runSpeed 0.05 with precision 1 gives 50 + (3 - 1) * 100 = 250. Landing
            // within 3 units of the jump point adds up to 300.
            float score = player.runSpeed * 1000;
			
			if(player.JumpPrecision < 3)
				score += (3 - player.JumpPrecision) * 100;

			scoreText.text  = string.Empty + score;
        }

        void RestartButtonHandlerEvent(ButtonHandler arg1, ButtonState arg2)
        {
            // Reloading the scene by name resets the player and the score.
            SceneController.LoadScene("HighJumpCompetition");
        }
    }
}
