/*
 * Shows the end-of-match reward panel. It writes money and experience to PlayerData at once, then
 * replays the gain on an experience bar, starting from the level and experience read before that
 * write. DoGainExperience animates one level at a time. When the gain passes the current level's
 * need, it plays a level-up step, carries the leftover into the next level and calls itself again,
 * until the rest fits within one level. UpdateExperience drives the counter text from the tweened
 * value, and the stored callback runs only when the last, non-overflowing step finishes.
 */
using System;
using CyroNix.Utility;
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.Game
{
    public class PlayerResultPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject scoreObject;

        [SerializeField]
        private GameObject experienceHolder;

        [SerializeField]
        private GameObject experienceBar;
        [SerializeField]
        private GameObject gainedExperienceBar;
        [SerializeField]
        private TextMeshPro currentExperienceText;
        [SerializeField]
        private TextMeshPro gainedExperienceText;

        [SerializeField]
        private GameObject moneyIcon;
        [SerializeField]
        private TextMeshPro gainedMoneyText;

        [SerializeField]
        private GameObject levelUpHolder;

        [SerializeField]
        private GameObject[] levelUpObject;

        [SerializeField]
        private TextMeshPro previousLevel;
        [SerializeField]
        private TextMeshPro currentLevel;

        /// <summary>
        /// Held until the final step of the chain, and run once after the bar stops inside a level.
        /// </summary>
        private Action OnFinishCallback;
        /// <summary>
        /// False until the first level-up of this run; the first level-up shows the level-up holder
        /// and moves the panel, and later ones only change the level number.
        /// </summary>
        private bool isLeveledUpShown;
        /// <summary>
        /// The level and experience the bar is currently showing, advanced on each level-up apart
        /// from PlayerData, which already holds the final values.
        /// </summary>
        private int simulatedLevel;
        private int simulatedExperience;
        /// <summary>
        /// The gain at the start of the current step, so UpdateExperience can turn the tweened
        /// remainder into a running total.
        /// </summary>
        private int currentGainedExperience;

        public void ShowGainExperience(int gainedExperience, int gainedMoney, Action callback)
        {
            OnFinishCallback = callback;
            isLeveledUpShown = false;
            levelUpHolder.SetActive(false);

            scoreObject.transform.localPosition = new Vector3(0, 0.5f, 0);

            transform.localPosition = new Vector3(0, -0.6f, 0);

            simulatedLevel = PlayerData.Level;
            simulatedExperience = PlayerData.Experience;

            // PlayerData is updated before any animation; simulatedLevel and simulatedExperience
            // were read just above so the bar can start from the old state.
            PlayerData.AddResources(ResourceType.Money, gainedMoney);
            PlayerData.AddExperiencePlayer(gainedExperience);

            // The shown amounts add amount times the boost multiplier on top of the raw amount,
            // while the PlayerData calls above received the raw amounts; with a multiplier of 1, a
            // gain of 50 is shown as 100.
            gainedMoney += gainedMoney * PlayerData.GetBoostMultiplier("Money");
            gainedExperience += gainedExperience * PlayerData.GetBoostMultiplier("Exp");

            gainedMoneyText.text = gainedMoney.ToString();
            currentExperienceText.text = simulatedExperience + " / " + PlayerExperienceNeeded(simulatedLevel);
            gainedExperienceText.text = "+ " + gainedExperience;

            DoGainExperience(gainedExperience);
        }

        private float experienceBarInitialPos = -2.9f;

        private float experienceBarMoveSpeed = 0.7f;

        /// <summary>
        /// Maps fill to bar x as -2.9 * (1 - fill): empty gives -2.9, full gives 0, and 16 of 32
        /// gives -1.45.
        /// </summary>
        private float GetExperiencePosition(int currentExperience, int currentLevel)
        {
            return experienceBarInitialPos - experienceBarInitialPos * GetExperiencePercentage(currentExperience, currentLevel);
        }

        private float GetExperiencePercentage(int currentExperience, int currentLevel)
        {
            // PlayerExperienceNeeded returns float, so this is float division: 8 of 32 gives 0.25,
            // not 0.
            return currentExperience / PlayerExperienceNeeded(currentLevel);
        }

        private void DoGainExperience(int gainedExperience)
        {
            // After the first level-up the base bar is hidden and only the gained bar moves, so
            // each new level fills from empty.
            if (isLeveledUpShown)
            {
                experienceBar.SetActive(false);
            }
            else
            {
                experienceBar.SetActive(true);
            }

            experienceBar.transform.localPosition = new Vector3(GetExperiencePosition(simulatedExperience, simulatedLevel), 0, experienceBar.transform.localPosition.z);
            // The gained bar starts at the base bar's x and slides right to show the new
            // experience.
            gainedExperienceBar.transform.localPosition = new Vector3(experienceBar.transform.localPosition.x, experienceBar.transform.localPosition.y, gainedExperienceBar.transform.localPosition.z);

            currentGainedExperience = gainedExperience;

            // Stops every running LeanTween tween, not only this panel's, before the next step
            // starts.
            LeanTween.cancelAll();
            // Strictly greater: landing exactly on the need stays in the else branch and does not
            // level up. At level 1 (need 32) with 20 held and 40 gained, 60 > 32, so this branch
            // counts 40 down to 28, moves to level 2 and recurses with 28, which fits under 72.
            if (simulatedExperience + gainedExperience > PlayerExperienceNeeded(simulatedLevel))
            {
                // The counter runs from the whole gain down to the overflow, for as long as the
                // bar takes to reach x 0 at 0.7 units per second; from -2.9 that is about 4.1 s.
                LeanTween.value(gameObject,
                        UpdateExperience,
                        gainedExperience,
                        simulatedExperience + gainedExperience - PlayerExperienceNeeded(simulatedLevel),
                        Mathf.Abs(experienceBar.transform.localPosition.x) / experienceBarMoveSpeed)
                    .setDelay(0.5f);
                LeanTween.moveLocalX(gainedExperienceBar, 0, Mathf.Abs(gainedExperienceBar.transform.localPosition.x) / experienceBarMoveSpeed)
                    .setDelay(0.5f)
                    .setOnComplete(delegate
                    {
                        if (!isLeveledUpShown)
                        {
                            // First level-up only: shows the old and new level, lifts the score,
                            // fades in the level-up parts and moves the panel up before the next
                            // step begins.
                            currentLevel.text = (simulatedLevel + 1).ToString();
                            previousLevel.text = simulatedLevel.ToString();
                            LeanTween.moveLocalY(scoreObject, 1f, 0.5f);
                            levelUpHolder.SetActive(true);
                            for (int i = 0; i < levelUpObject.Length; i++)
                            {
                                LeanTween.alpha(levelUpObject[i], 1, 0.5f);
                            }

                            LeanTween.moveLocalY(gameObject, -0.25f, 0.5f)
                                .setOnComplete(delegate
                                {
                                    // The overflow is carried into the next level, and experience
                                    // is reset to 0 so the next step fills from empty.
                                    gainedExperience = simulatedExperience + gainedExperience - (int)PlayerExperienceNeeded(simulatedLevel);

                                    simulatedExperience = 0;
                                    simulatedLevel++;

                                    currentExperienceText.text = simulatedExperience + " / " + PlayerExperienceNeeded(simulatedLevel);
                                    gainedExperienceText.text = gainedExperience.ToString();

                                    DoGainExperience(gainedExperience);
                                });
                        }
                        else
                        {
                            // Later level-ups skip the panel move, update only the new level
                            // number and recurse at once.
                            currentLevel.text = (simulatedLevel + 1).ToString();
                            gainedExperience = simulatedExperience + gainedExperience - (int)PlayerExperienceNeeded(simulatedLevel);

                            simulatedExperience = 0;
                            simulatedLevel++;

                            currentExperienceText.text = simulatedExperience + " / " + PlayerExperienceNeeded(simulatedLevel);
                            gainedExperienceText.text = gainedExperience.ToString();

                            DoGainExperience(gainedExperience);
                        }

                        // Set after either branch; in the first branch the nested recursion runs
                        // later, and by then this is already true.
                        isLeveledUpShown = true;
                        AudioManager.PlaySFX("LevelUp");
                    });
            }
            else
            {
                // Counts the gain down to 0, which clears the gain label in UpdateExperience.
                LeanTween.value(gameObject,
                        UpdateExperience,
                        gainedExperience,
                        0,
                        Mathf.Abs(experienceBar.transform.localPosition.x - GetExperiencePosition(simulatedExperience + gainedExperience, simulatedLevel)) / experienceBarMoveSpeed)
                    .setDelay(0.5f);
                LeanTween.moveLocalX(gainedExperienceBar, GetExperiencePosition(simulatedExperience + gainedExperience, simulatedLevel), Mathf.Abs(experienceBar.transform.localPosition.x - GetExperiencePosition(simulatedExperience + gainedExperience, simulatedLevel)) / experienceBarMoveSpeed)
                    .setDelay(0.5f)
                    .setOnComplete(delegate
                    {
                        // Only the final step calls back, so the caller resumes once, after every
                        // level-up.
                        OnFinishCallback();
                    });
            }
        }

        /// <summary>
        /// value runs from the step's gain down to what is left, and the total shown is
        /// simulatedExperience plus the part already used: with 20 held, 40 gained and value 10,
        /// the text shows 50.
        /// </summary>
        private void UpdateExperience(float value)
        {
            currentExperienceText.text = ((int)(simulatedExperience + (currentGainedExperience - value))) + " / " + (int)PlayerExperienceNeeded(simulatedLevel);
            gainedExperienceText.text = "+ " + (int)value;
            if (value == 0)
            {
                gainedExperienceText.text = string.Empty;
            }
        }

        /// <summary>
        /// A level needs 8 * (level + 1)^2: level 0 needs 8, level 1 needs 32 and level 2 needs 72.
        /// </summary>
        public float PlayerExperienceNeeded(int level)
        {
            return ((float)System.Math.Pow(level + 1, 2) * 8);
        }
    }
}
