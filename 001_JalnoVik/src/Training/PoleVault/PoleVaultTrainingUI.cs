using System;
using TMPro;
using UnityEngine;
using CyroNix.Utility;

namespace JalnoVik.Training.PoleVault
{
    public class PoleVaultTrainingUI : MonoBehaviour
    {
        [SerializeField] private TextMeshPro gameTimeText;
        [SerializeField] private TextMeshPro playerScoreText;
        [SerializeField] private GameObject hitBox;
        [SerializeField] private SpriteRenderer hitBoxSprite;
        [SerializeField] private SpriteRenderer jumpingPowerBar;
        [SerializeField] private SpriteRenderer clickedPowerBar;

        /// <summary>
        /// Be used when updating the game clock for Pole Vault.
        /// </summary>
        /// <param name="_gameTime">Game time.</param>
        public void UpdateGameTime(float _gameTime)
        {
            this.gameTimeText.text = TimeConverter.ConvertSeconds(_gameTime, false).ToString();
        }

        public void UpdateScore(float score)
        {
            // The scale pulse plays only when the shown text would change, so redrawing the same
            // score does not pulse it.
            if(playerScoreText.text != score.ToString())
            {
                LeanTween.scale(playerScoreText.gameObject, Vector3.one * 1.5f, 0.25f).setOnComplete(() =>
                {
                    LeanTween.scale(playerScoreText.gameObject, Vector3.one, 0.25f);
                });
            }
            playerScoreText.text = score.ToString();
        }

        /// <summary>
        /// Set the ratio ahead of the jump interface
        /// </summary>
        /// <param name="hitBoxPosY">Vault Box Which The Player Jump At.</param>
        /// <param name="hitBoxSize">Range Amount Between Mix And Max Power Of The Jump.</param>
        public void SetJumpInterface(float hitBoxPosY, float hitBoxSize)
        {
            // The window sits at the needed power along the same axis the bar moves on.
            this.hitBox.transform.localPosition = new Vector2(0f, hitBoxPosY);
            // The height is twice the tolerance times 1.05, so the drawn window is a little wider
            // than the range that is actually accepted.
            this.hitBoxSprite.size = new Vector2(0.52f, hitBoxSize * 2.1f);
            // The moving bar is drawn above the marker of the last tap.
            this.clickedPowerBar.sortingOrder = 40;
            this.jumpingPowerBar.sortingOrder = 50;
        }

        /// <summary>
        /// Be used when updating jumping bar positioning.
        /// </summary>
        /// <param name="posX">Position X.</param>
        public void SetJumpingBar(float posX)
        {
            this.jumpingPowerBar.transform.localPosition = new Vector2(0f, posX);
        }

        /// <summary>
        /// Be used when setting the clicked bar to gameobject.
        /// </summary>
        public void SetClickedBar()
        {
            this.clickedPowerBar.transform.localPosition = (Vector2)this.jumpingPowerBar.transform.localPosition;
        }
    }
}
