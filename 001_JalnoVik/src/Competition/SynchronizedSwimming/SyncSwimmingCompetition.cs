/*
 * Runs the synchronized swimming minigame. Each round shows a row of random symbols, hides them,
 * and the player repeats the sequence with five style buttons, each answer within a per-symbol
 * time limit. InitializeGame loads the equipped unit's three attributes, spawns the character and
 * subscribes to button events. StartGame begins the RoundSequence coroutine, which spawns round +
 * 3 symbols, unlocks input, waits until every symbol is answered, and restarts while gameTimer
 * remains. Every answer or timeout goes through IncreaseScore. Update drives the game clock, the
 * answer timer, the accuracy popup and the auto-correct recharge, and shows the results once time
 * runs out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CyroNix.Utility;
using CyroNix.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using JalnoVik.Data;
using JalnoVik.Game;
using JalnoVik.Character;
using System;
using UnityEngine.Events;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Competition.SynchronizedSwimming
{
    public class SyncSwimmingCompetition : BaseGameController
    {
        [Header("Attributes")]
        public float attributeConcentration = 0f;
        public float attributeLungCapacity = 0f;
        public float attributeMemory = 0f;

        [SerializeField] private GameObject markingBox;
        [SerializeField] private GameObject timeBarBase;
        [SerializeField] private GameObject timeBar;
        [SerializeField] private GameObject symbolPrefab;
        [SerializeField] private SpriteRenderer[] swimmingStyleRenderers;
        [SerializeField] private Sprite[] symbolSprite;
        [SerializeField] private Sprite[] symbolSpriteWrong;
        [SerializeField] private SpriteRenderer accuracyIndicator;
        [SerializeField] private Sprite[] accuracyTextSprite;
        [SerializeField] private TextMeshPro scoreText;
        [SerializeField] private TextMeshPro timerText;
        [SerializeField] private TextMeshPro autoText;
        [SerializeField] private Image autoMeter;
        /// <summary>
        /// The total game time in seconds, counted down by UpdateTimer.
        /// </summary>
        [SerializeField] private float gameTimer = 60f;
        public CharacterController character;
        [SerializeField] private GameObject autoCorrectIndicator;
        [SerializeField] private ParticleSystem auroCorrectEffect;
        private float autoCooldown = 0f;
        [Header("Balancing")]
        [SerializeField] private float initAutoCooldown = 2f;
        [SerializeField] private float autoMultiplier = 0.04f;
        [SerializeField] private float roundTimeMultiplier;
        [SerializeField] private float initRoundTime = 4.5f;
        [Header("")]
        public int autoAmount = 99;
        public int unshackledRound;
        /// <summary>
        /// Consecutive answers that count as a success, auto-corrected ones included. A plain miss
        /// resets it to 0, and the value is reported as ButtonChainCount.
        /// </summary>
        public int contSuccess;
        private GameObject targetSymbol;
        private string swimAnimName;
        private bool inputEnabled = false;
        private int currentStyleIndex = 0;
        private int inputIndex = 0;
        /// <summary>
        /// The number of symbols shown but not yet answered. SpawnSymbol also uses it as the slot
        /// index for the next symbol.
        /// </summary>
        private int inputAmount = 0;
        private int round = 0;
        private float score = 0f;
        private float maxRoundTime = 0f;
        private float roundTimer = 0f;
        private float scoringTimer = 0f;
        private float autoFill = 0f;
        private float cooldown = 0f;
        /// <summary>
        /// Correct answers made by hand in the current round. It is reset at the start of each
        /// round.
        /// </summary>
        private float correctMoveCount = 0;
        private bool isInitialize = false;
        /// <summary>
        /// True during the memorize wait, when a mouse click ends the wait early.
        /// </summary>
        private bool isWaitingInputEnabled = false;

        /// <summary>
        /// The queue of expected button indices. Element 0 is always the next symbol to answer.
        /// </summary>
        private List<int> symbolIndex = new List<int>();

        #region Inherited Methods
        public override void InitializeGame()
        {
            GameManager.SetEndGameCallback(EndGame);
            AudioManager.PlayBGM("Archer", true);
            // Button presses arrive as "SyncSwimmingSymbolEvent". OnDestroy removes this listener.
            Messenger.AddListener<ButtonHandler, ButtonState>("SyncSwimmingSymbolEvent", SyncSwimmingHandlerEvent);
            Debug.LogWarning("InitilizeGame");
            timeBarBase.SetActive(true);
            autoAmount = 0;
            round = 0;

            // The unit equipped for this sport is used. Status indices 0, 1 and 2 become
            // concentration, lung capacity and memory, in that order.
            UnitData selectedUnit = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)Sport.SynchronizeSwimming), (int)Sport.SynchronizeSwimming);

            attributeConcentration = selectedUnit.CalculatedUnitStatus(0);
            attributeLungCapacity = selectedUnit.CalculatedUnitStatus(1);
            attributeMemory = selectedUnit.CalculatedUnitStatus(2);

            character = Instantiate(CharacterFactory.GetCharacter(selectedUnit.Gender).GetComponent<CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)GameManager.SportType), -1);

            if (PlayerData.CurrentTournament.tournamentID == "TUR401")
            {
                character.OverrideAvatar("Hair", 4000);
            }

            if (!isTestingAttributes)
            {
                // The avatar bonus is a percentage of the base value. For example, concentration
                // 50 with a status of 20 gives 50 + 50 × 20 / 100 = 60.
                attributeConcentration += (attributeConcentration * PlayerData.GetAvatarStatus("Concentration")) / 100.0f;
                attributeLungCapacity += (attributeLungCapacity * PlayerData.GetAvatarStatus("LungCapacity")) / 100.0f;
                attributeMemory += (attributeMemory * PlayerData.GetAvatarStatus("Memory")) / 100.0f;
            }

            if (listOfTrackingType.Contains(MissionType.AthleteLevel))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, selectedUnit.Level);
            }

            character.transform.parent = transform;
            character.transform.position = new Vector3(0f, -3f, 3.5f);
            character.transform.eulerAngles = new Vector3(0f, 180f, 0f);
            character.PlayAnimation("SyncSwimmingIdleSwim");

            // Memory shortens the recharge, but the value is floored at 3 s. With the default
            // initAutoCooldown of 2, any non-negative memory gives less than 3, so it becomes 3.
            autoCooldown = initAutoCooldown - (attributeMemory * autoMultiplier);

            if (autoCooldown < 3f)
            {
                autoCooldown = 3f;
            }

            base.InitializeGame();
        }

        /// <summary>
        /// Assumes InitializeGame has already run, because the rounds and Update use the character
        /// and attributes it sets up.
        /// </summary>
        public override void StartGame()
        {
            InitializeSyncSwimmingGame();
        }
        #endregion

        #region Private Methods
        private void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("SyncSwimmingSymbolEvent", SyncSwimmingHandlerEvent);
        }
        private void InitializeSyncSwimmingGame()
        {
            isInitialize = true;

            // Started by name so that it can later be stopped with StopCoroutine("RoundSequence"),
            // which only affects coroutines started by string.
            StartCoroutine("RoundSequence");
        }
        private void ShowResultPanel()
        {
            AudioManager.StopSFX();
            AudioManager.StopBGM();
            // The mission status is stored before ShowResult, and the score is truncated to an
            // int.
            GameManager.MissionResult = gameMissionTracker.GetMissionStatus();
            GameManager.ShowResult((int)score);
        }
        /// <summary>
        /// Registered as GameManager's end-game callback in InitializeGame.
        /// </summary>
        private void EndGame()
        {
            Messenger.Broadcast("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(gameObject.scene);
        }
        private void Update()
        {
            if (isInitialize)
            {
                UpdateTimer();

                // roundTimer is positive only while an answer is awaited. RoundSequence sets it to
                // -1 between rounds, so no timeout fires then.
                if (roundTimer > 0f)
                {
                    roundTimer -= Time.deltaTime;

                    if (roundTimer <= 0f)
                    {
                        // A timeout counts as a miss. IncreaseScore uses an auto charge if one is
                        // held, and it resets roundTimer for the next symbol.
                        IncreaseScore(0);
                    }
                    else
                    {
                        // The bar shrinks linearly: 2 s left out of 4 gives an x scale of 0.5.
                        timeBar.transform.localScale = new Vector3((roundTimer / maxRoundTime) * 1f, 1f, 1f);
                    }
                }

                if (scoringTimer > 0f)
                {
                    scoringTimer -= Time.deltaTime;
                }

                // If the indicator is unrotated, the popup rises 3 units per second from y -1.6
                // and hides at 0.855, which takes about 0.82 s.
                if (accuracyIndicator.sprite != null)
                {
                    accuracyIndicator.transform.Translate(Vector3.up * 3f * Time.deltaTime);

                    if (accuracyIndicator.transform.position.y >= 0.855f)
                    {
                        accuracyIndicator.sprite = null;
                    }
                }

                // At 4 charges neither the fill nor the meter updates. Below that, the meter shows
                // progress toward the next charge.
                if (autoAmount < 4)
                {
                    autoFill += Time.deltaTime;
                    if (autoFill >= autoCooldown)
                    {
                        autoFill = 0;
                        autoAmount++;
                        autoText.text = autoAmount.ToString();
                    }
                    autoMeter.fillAmount = autoFill / autoCooldown;
                }

                // A click skips the rest of the memorize wait. RoundSequence then stops the
                // pending DoInputEnabledTimer.
                if (Input.GetMouseButtonDown(0) && isWaitingInputEnabled)
                {
                    isWaitingInputEnabled = false;
                    inputEnabled = true;
                }
            }
        }

        private void SyncSwimmingHandlerEvent(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (inputEnabled)
            {
                if (buttonObject.name == "ButtonStyleOne")
                {
                    inputIndex = 0;
                }
                else if (buttonObject.name == "ButtonStyleTwo")
                {
                    inputIndex = 1;
                }
                else if (buttonObject.name == "ButtonStyleThree")
                {
                    inputIndex = 2;
                }
                else if (buttonObject.name == "ButtonStyleFour")
                {
                    inputIndex = 3;
                }
                else if (buttonObject.name == "ButtonStyleFive")
                {
                    inputIndex = 4;
                }
                else
                {
                    // 9 never matches, because symbols are 0 to 4, so an unknown button counts as
                    // a miss.
                    inputIndex = 9;
                }

                if (inputIndex == symbolIndex[0])
                {
                    // Accuracy is the share of the answer window left. Answering with 3 of 4 s
                    // remaining gives 75, which is a Perfect.
                    IncreaseScore(roundTimer / maxRoundTime * 100f);
                }
                else
                {
                    IncreaseScore(0);
                }
            }
        }
        /// <summary>
        /// An accuracy of 0 means a wrong answer or a timeout. Any positive accuracy means a
        /// correct answer.
        /// </summary>
        private void IncreaseScore(float accuracy)
        {
            if (accuracy != 0)
            {
                AudioManager.PlaySFX("CommonScore");

                contSuccess++;
                correctMoveCount++;
                // Every correct answer is worth 2 points whatever its accuracy. Accuracy only
                // picks the popup sprite, and index 0 is the miss sprite.
                score += 2f;

                if (accuracy < 25)//Mild
                {
                    accuracyTextSpawn(1);
                }
                else if (accuracy < 50)//Good
                {
                    accuracyTextSpawn(2);
                }
                else if (accuracy < 75)//Great
                {
                    accuracyTextSpawn(3);
                }
                else if (accuracy <= 100)//Perfect
                {
                    accuracyTextSpawn(4);
                }

                swimmingStyleRenderers[currentStyleIndex].gameObject.SetActive(true);
                // The animation is numbered by slot: slot 0 plays "SyncSwimmingMove01". With round
                // capped at 4, up to seven symbols occur, so seven renderers and Move01 to Move07
                // are needed.
                swimAnimName = "SyncSwimmingMove0" + (currentStyleIndex + 1);
                character.PlayAnimation(swimAnimName);
                character.QueueAnimation("SyncSwimmingIdleSwim");
            }
            else if (autoAmount > 0)
            {
                AudioManager.PlaySFX("SyncSwimmingAutoCorrect");
                auroCorrectEffect.transform.position = markingBox.transform.position;
                auroCorrectEffect.Play();
                contSuccess++;
                autoAmount--;
                autoText.text = autoAmount.ToString();

                LeanTween.cancel(autoCorrectIndicator);
                LeanTween.color(autoCorrectIndicator, Color.red, 0.25f).setOnComplete(() =>
                {
                    LeanTween.color(autoCorrectIndicator, Color.white, 0.2f);
                });

                accuracyTextSpawn(4);
                swimmingStyleRenderers[currentStyleIndex].gameObject.SetActive(true);
                swimAnimName = "SyncSwimmingMove0" + (currentStyleIndex + 1);
                character.PlayAnimation(swimAnimName);
                character.QueueAnimation("SyncSwimmingIdleSwim");
            }
            else
            {
                contSuccess = 0;
                AudioManager.PlaySFX("CommonFail");
                accuracyTextSpawn(0);
                // The slot switches to the "wrong" variant of the expected symbol.
                swimmingStyleRenderers[currentStyleIndex].sprite = symbolSpriteWrong[symbolIndex[0]];
                swimmingStyleRenderers[currentStyleIndex].gameObject.SetActive(true);
                character.PlayAnimation("SyncSwimmingStruggle");
                character.QueueAnimation("SyncSwimmingIdleSwim");
            }
            // ADD ON OR OTHER BENEFIT TO PLAYER
            if (correctMoveCount == round + 3)
            {
                score += correctMoveCount * 3;
            }

            scoreText.text = Mathf.Round(score).ToString();
            // Moves the marker to the next slot. RoundSequence puts it back at (-6, 2, 5) each
            // round.
            markingBox.transform.Translate(Vector3.right * 2f);
            symbolIndex.RemoveAt(0);
            // When this reaches 0, RoundSequence's wait on inputAmount ends the round.
            inputAmount--;
            currentStyleIndex++;

            // Every symbol gets the full maxRoundTime, starting fresh after each answer.
            roundTimer = maxRoundTime;
            timeBar.transform.localScale = new Vector3(1f, 1f, 1f);

            if (listOfTrackingType.Contains(MissionType.Score))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.Score, score);
            }

            if (listOfTrackingType.Contains(MissionType.ButtonChainCount))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.ButtonChainCount, contSuccess);
            }
        }
        private void accuracyTextSpawn(int accIndex)
        {
            // Puts the popup back at its start height. Update then makes it rise and clears it.
            accuracyIndicator.transform.position = new Vector3(0f, -1.6f, 1f);
            accuracyIndicator.sprite = accuracyTextSprite[accIndex];
        }
        /// <summary>
        /// The memorize wait. For example, round 2 with concentration 100 gives 1 + 0.3 + 0.05 =
        /// 1.35 s.
        /// </summary>
        private IEnumerator DoInputEnabledTimer()
        {
            isWaitingInputEnabled = true;

            yield return new WaitForSeconds((1f + (round * 0.15f)) + (attributeConcentration * 0.0005f));

            isWaitingInputEnabled = false;
            inputEnabled = true;
        }
        private IEnumerator RoundSequence()
        {
            yield return new WaitForSeconds(1f);

            correctMoveCount = 0;
            // Round 0 shows 3 symbols, and round 4 shows 7.
            for (int i = 0; i < round + 3; i++)
            {
                SpawnSymbol();

                // For example, concentration 100 in round 4 gives 0.85 - 0.05 - 0.16 = 0.64 s
                // between symbols. The value never goes below 0.
                float tempTime = 0.85f - (attributeConcentration * 0.0005f) + (round * -0.04f);

                if (tempTime < 0f)
                {
                    tempTime = 0;
                }

                yield return new WaitForSeconds(tempTime);
            }

            // Stopping first means only one memorize timer runs at a time.
            StopCoroutine("DoInputEnabledTimer");

            StartCoroutine("DoInputEnabledTimer");

            yield return new WaitUntil(() => inputEnabled == true);

            StopCoroutine("DoInputEnabledTimer");

            // Hides every symbol so the player answers from memory.
            for (int i = 0; i < swimmingStyleRenderers.Length; i++)
            {
                swimmingStyleRenderers[i].gameObject.SetActive(false);
            }

            currentStyleIndex = 0;

            markingBox.transform.position = new Vector3(-6f, 2f, 5f);

            // Because round never goes above 4, the penalty is either 0 or, only in round 4, 4 ×
            // 0.8 = 3.2 s.
            int tempround = round;
            if (tempround < 4)
            {
                tempround = 0;
            }
            // For example, initRoundTime 4.5, lung capacity 50 and a multiplier of 0.01 give 4.5 +
            // 2.25 = 6.75 s, or 3.55 s in round 4, before the clamp to the range 2.5 to 7.
            maxRoundTime = initRoundTime + (attributeLungCapacity * roundTimeMultiplier * initRoundTime) - (tempround * 0.8f);

            if (maxRoundTime > 7f)
            {
                maxRoundTime = 7f;
            }
            else if (maxRoundTime < 2.5f)
            {
                maxRoundTime = 2.5f;
            }

            roundTimer = maxRoundTime;

            // Every symbol ends by a correct answer, an auto-correct or a timeout, so this wait
            // always finishes once the symbols are used up.
            yield return new WaitUntil(() => inputAmount <= 0);
            inputEnabled = false;
            markingBox.transform.Translate(Vector3.up * 7f);

            // -1 stops Update's countdown during the one-second pause.
            roundTimer = -1;

            yield return new WaitForSeconds(1f);

            timeBar.transform.localScale = new Vector3(1f, 1f, 1f);

            for (int i = 0; i < swimmingStyleRenderers.Length; i++)
            {
                swimmingStyleRenderers[i].gameObject.SetActive(false);
            }

            symbolIndex.Clear();

            // When time has run out, the coroutine simply ends, and UpdateTimer has already shown
            // the results.
            if (gameTimer > 0f)
            {
                unshackledRound++;

                if (listOfTrackingType.Contains(MissionType.SequenceCount))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.SequenceCount, unshackledRound);
                }

                // The round stops growing at 4, which also caps the symbols at 7 and sets the
                // round-time penalty.
                if (round < 4)
                {
                    round++; //max 4
                }

                StopCoroutine("RoundSequence");
                StartCoroutine("RoundSequence");
            }
        }
        /// <summary>
        /// Reaching zero clears isInitialize, so Update stops calling this method and
        /// ShowResultPanel runs only once.
        /// </summary>
        private void UpdateTimer()
        {
            gameTimer -= Time.deltaTime;

            if (gameTimer <= 0f)
            {
                inputEnabled = false;
                isInitialize = false;
                gameTimer = 0f;
                ShowResultPanel();
            }
            timerText.text = TimeConverter.ConvertSeconds(gameTimer).ToString();
        }
        private void SpawnSymbol()
        {
            AudioManager.PlaySFX("SyncSwimmingSpawn");

            // The integer Range excludes its upper bound, so the index is 0 to 4, matching the
            // five buttons.
            int index = UnityEngine.Random.Range(0, 5);

            // Relies on inputAmount being 0 at the start of a round, which holds because the
            // previous round waited until it dropped to 0.
            swimmingStyleRenderers[inputAmount].sprite = symbolSprite[index];
            swimmingStyleRenderers[inputAmount].gameObject.SetActive(true);
            symbolIndex.Add(index);
            inputAmount++;
        }
        #endregion
    }
}
