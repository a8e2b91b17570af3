/*
 * Shows the badminton match's clock, scores and whose attack is in flight on in-world TextMeshPro
 * and sprite objects, driven by calls from BadmintonCompetitionGame. A score pops with a LeanTween
 * scale when it changes. SetIndicator swaps between two coroutines that fade one side's indicator
 * sprites in and out while clearing the other side's.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace JalnoVik.Competition.Badminton
{
    public class BadmintonCompetitionUI : MonoBehaviour
    {
        #region Variable
        [SerializeField] private TextMeshPro gameTimeText;

        [SerializeField] private TextMeshPro playerPointText;
        [SerializeField] private TextMeshPro enemyPointText;
        [SerializeField] private SpriteRenderer[] playerAttackIndicator;
        [SerializeField] private SpriteRenderer[] enemyAttackIndicator;
        #endregion
        #region Update UI

        public void UpdateGameTime(float _gameTime)
        {
            System.TimeSpan calculatedTime = System.TimeSpan.FromSeconds(_gameTime);
            // Shows whole minutes and two-digit seconds, so 75.4 s becomes "1:15".
            string durText = string.Format("{0}:{1:00}", (int)calculatedTime.TotalMinutes, calculatedTime.Seconds);
            gameTimeText.text = durText;
            
        }

        public void UpdatePoint(int playerPoint, int enemyPoint)
        {
            // The old text is compared before being overwritten to find which score changed; if
            // both changed, only the player's score pops.
            if (playerPointText.text != playerPoint.ToString())
            {
                // Scales to 1.5× over 0.25 s, then back to 1 over another 0.25 s.
                LeanTween.scale(playerPointText.gameObject, Vector3.one * 1.5f, 0.25f).setOnComplete(()=> {
                    LeanTween.scale(playerPointText.gameObject, Vector3.one, 0.25f);
                });
            }
                
            else if (enemyPointText.text != enemyPoint.ToString())
            {
                LeanTween.scale(enemyPointText.gameObject, Vector3.one * 1.5f, 0.25f).setOnComplete(() => {
                    LeanTween.scale(enemyPointText.gameObject, Vector3.one, 0.25f);
                });
            }
                
            
            playerPointText.text = playerPoint.ToString();
            enemyPointText.text = enemyPoint.ToString();
        }
        #endregion

        #region Helper Indicator
        public void SetIndicator(bool isPlayer)
        {
            if (isPlayer)
            {
                // Both coroutines are stopped by name before one starts, so only one side
                // animates; stopping by string reaches only coroutines started by string, as these
                // are.
                StopCoroutine("EnemyTweenIndicator");
                StopCoroutine("PlayerTweenIndicator");
                StartCoroutine("PlayerTweenIndicator");
            }
            else
            {
                StopCoroutine("PlayerTweenIndicator");
                StopCoroutine("EnemyTweenIndicator");
                StartCoroutine("EnemyTweenIndicator");
            }
        }

        public void HideIndicator()
        {
            // Makes every player indicator sprite fully transparent.
            for (int i = playerAttackIndicator.Length; i > 0; i--)
            {
                playerAttackIndicator[i - 1].color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            }
        }
        
        IEnumerator PlayerTweenIndicator()
        {
            // Cancels running fades on the enemy sprites and makes them transparent at once.
            for (int j = enemyAttackIndicator.Length; j > 0; j--)
            {
                LeanTween.cancel(enemyAttackIndicator[j - 1].gameObject);
                enemyAttackIndicator[j - 1].color = new Color(1, 1, 1, 0);
            }
            // The outer loop counts down from 0, so it keeps repeating the fade-in and fade-out
            // until the coroutine is stopped.
            for (int loop = 0; loop < 1; loop--)
            {
                // Sprites fade in from the last array entry to the first, each starting 0.2 s
                // after the previous one, and each fade lasts 0.5 s.
                for (int i = playerAttackIndicator.Length; i > 0; i--)
                {
                    LeanTween.alpha(playerAttackIndicator[i - 1].gameObject, 1, 0.5f);
                    yield return new WaitForSeconds(0.2f);
                }

                for (int i = playerAttackIndicator.Length; i > 0; i--)
                {

                    LeanTween.alpha(playerAttackIndicator[i - 1].gameObject, 0, 0.5f);
                    yield return new WaitForSeconds(0.2f);
                }
            }
            yield return new WaitForSeconds(1f);
        }
        IEnumerator EnemyTweenIndicator()
        {
            // Mirrors PlayerTweenIndicator with the two sprite arrays swapped.
            for (int j = playerAttackIndicator.Length; j > 0; j--)
            {
                LeanTween.cancel(playerAttackIndicator[j -1].gameObject);
                playerAttackIndicator[j -1].color = new Color(1, 1, 1, 0);
            }
            for (int loop = 0; loop < 1; loop--)
            {
                for (int i = enemyAttackIndicator.Length; i > 0; i--)
                {
                    LeanTween.alpha(enemyAttackIndicator[i - 1].gameObject, 1, 0.5f);
                    yield return new WaitForSeconds(0.2f);
                }

                for (int i = enemyAttackIndicator.Length; i > 0; i--)
                {

                    LeanTween.alpha(enemyAttackIndicator[i - 1].gameObject, 0, 0.5f);
                    yield return new WaitForSeconds(0.2f);
                }
            }
            yield return new WaitForSeconds(1f);
        }
        #endregion
    }
}
