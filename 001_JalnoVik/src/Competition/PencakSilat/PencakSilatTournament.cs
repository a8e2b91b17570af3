/*
 * Runs a timed Pencak Silat match in which the player answers a stream of spawned input prompts
 * against a countdown. SpawnInput creates one prompt as a child of this object and arms a
 * per-prompt timer, and the prompt reports back through StoreScore and InputSuccessful, which both
 * feed IncreaseScore. IncreaseScore damages the enemy on success or the player on failure, clears
 * the prompt and starts Showdown. Showdown plays a finishing sequence on every fifth resolved
 * prompt and otherwise restarts the looping fight animation, then spawns the next prompt. Health
 * bars are scaling masks that Update animates, and the match ends through DoGameOver when the
 * clock runs out or the player's HP reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using TMPro;

using CharacterController = JalnoVik.Character.CharacterController;


namespace JalnoVik.Competition.PencakSilat
{
    public class PencakSilatTournament : BaseGameController
    {
        /// <summary>
        /// Unit stats read in InitializeGame with the avatar percentage bonus added; Endurance sets
        /// the player's max HP and Instinct lengthens each prompt's time limit.
        /// </summary>
        [Header ("Attributes")]
        public float attributeEndurance;
        public float attributeDamage;
        public float attributeInstinct;
        /// <summary>
        /// Spawned in InitializeGame under playerObject and enemyObject; during the standard fight
        /// loop both play the same animation name.
        /// </summary>
        public CharacterController character;
        public CharacterController enemy;

        //  Inputs
        [SerializeField] private FinishingBlow finishingScript;
        [Header ("")]
        [SerializeField] private GameObject[] inputObject; //0: Kanan, 1: Bawah, 2: Atas, 3: Kiri, 4: Panggil, 5: Tangkis
        /// <summary>
        /// Shown only while a prompt is live; timeBarMask slides from x 15 down to 0 as that
        /// prompt's time runs out.
        /// </summary>
        [SerializeField] private GameObject inputTimeBar;
        [SerializeField] private Transform timeBarMask;
        [SerializeField] private SpriteRenderer resultSprite; //Tempat nampilin hasil tebakan benar / tidak
        [SerializeField] private Sprite[] accuracyTextSprite; //0: Miss, 1: Bad, 2: Good, 3: Great, 4: Perfect

        //  Game Object
        [Header ("")]
        [SerializeField] private GameObject playerObject; //Nampilin karakter player
        [SerializeField] private GameObject enemyObject; //Nampilin karakter enemy

        //  Player & enemy Sprite
        [Header ("")]
        [SerializeField] private GameObject healthBarParent;
        /// <summary>
        /// Two stacked enemy bars; ChangeMaskingLayer swaps their sorting layers each time an enemy
        /// HP layer is emptied.
        /// </summary>
        [SerializeField] private SpriteRenderer enemyHealthBar1;
        [SerializeField] private SpriteRenderer enemyHealthBar2;
        /// <summary>
        /// Masks are scaled on x to 1 - HP/maxHP, so scale 0 means a full bar and 1 an empty one.
        /// </summary>
        [SerializeField] private Transform playerHealthMask;
        [SerializeField] private Transform enemyHealthMask;

        //  Timer & Score
        [Header ("")]
        [SerializeField] private TextMeshPro roundTimeText;
        [SerializeField] private TextMeshPro scoreText;
        /// <summary>
        /// Shown for 1.35 s after a failed finishing sequence in Showdown.
        /// </summary>
        [SerializeField] private GameObject missTextSprite;

        [Header ("")]
        [SerializeField] private float scoreThreshold; //Threshold tambah score per input
		
		/// <summary>
		/// The mask ResizeLifebarMasking is animating; Damage and the overflow step set it together
		/// with startSize, targetSize, sizeDifference and startTime.
		/// </summary>
		private Transform resizingMask;

        private string animName;
		
        //  Health
        private float playerHP;
        private float playerMaxHP;
        private float enemyHP;
        private float enemyMaxHP;

        //  Score
        private float score;
        /// <summary>
        /// Partial credit for the current prompt, built up by StoreScore and capped at 100; cleared
        /// after each prompt and each finishing sequence.
        /// </summary>
        private float tempScore;
        private float patternDamage;
        /// <summary>
        /// Damage past zero on the enemy's current layer, held until the bar animation ends and
        /// then subtracted from the refilled layer.
        /// </summary>
        private float overdamage; //Damage berlebih untuk ffek over totalxhealth

        //  Timer
        private float inputTime;
        private float inputMaxTime;
        private float roundTime;
        /// <summary>
        /// Counted down in Update; PlayerStandardFighting waits for it to drop below zero before
        /// choosing the next move.
        /// </summary>
        private float animTime;

        //  Shrinker untuk masking lifebar
        private float startTime;
        private float sizeDifference;
        private float sizeProgress;
        private float shrinkRate;

        //  Misc
        private int randomInputIndex;
        /// <summary>
        /// Which enemy bar is on top, 1 or 2; starts at 2.
        /// </summary>
        private int activeLayer;
        /// <summary>
        /// Enemy hits in a row, reset by any damage to the player and reported to the HitChainCount
        /// mission.
        /// </summary>
        private int chainCount;
        /// <summary>
        /// Prompts resolved since the last finishing sequence; Showdown runs the finish when it
        /// reaches 5 and resets it.
        /// </summary>
        private int attackNumber;
        /// <summary>
        /// Starts at 1 and rises each time an enemy layer is emptied; a higher stage gives more
        /// score per hit and shorter prompts.
        /// </summary>
        private int stageLevel;
        /// <summary>
        /// Set to 1 while SpawnInput waits to spawn, so a second SpawnInput started during that
        /// wait does nothing.
        /// </summary>
        private int spawnInputNumber;
        private bool gameStart;
        private bool finishLoad;
        /// <summary>
        /// True only while a prompt's timer runs; Update fails the prompt when the timer reaches
        /// zero.
        /// </summary>
        private bool normalInputActive;
        private bool lifebarResizing;
        private Vector3 startSize;
        private Vector3 targetSize;

        [Header ("")]
        [SerializeField] private float gameTimer = 90f;

        /// <summary>
        /// Does nothing until InitializePencakSilatGame sets both flags and stops once DoGameOver
        /// clears gameStart; in between it ticks the match clock, the fight animation timer, the
        /// live prompt's timer and any health bar animation.
        /// </summary>
        void Update()
        {
            if(finishLoad && gameStart)
            {
                StartTimer();

                if(animTime > 0)
                {
                    animTime -= Time.deltaTime;
                }

                if(normalInputActive == true)
                {
                    inputTime -= Time.deltaTime;
                    // A prompt that times out counts as a failure and earns only the partial
                    // tempScore it has collected.
                    if(inputTime <= 0)
                    {
                        normalInputActive = false;
                        InputSuccessful(false);
                    }

                    else
                    {
                        // Example: 2 s left of 4 puts the bar mask at x 7.5.
                        timeBarMask.localPosition = new Vector3(inputTime / inputMaxTime * 15, 0, 0);
                    }
                }

                if(lifebarResizing == true)
                {
                    ResizeLifebarMasking();
                }
            }
        }

        /// <summary>
        /// Reads the equipped Pencak Silat unit's stats, adds the avatar bonuses, spawns both
        /// fighters and starts mission tracking before handing over to the base controller.
        /// </summary>
        public override void InitializeGame()
        {
            GameManager.SetEndGameCallback(EndGame);

            AudioManager.PlayBGM("Archer", true);

            Debug.LogWarning("InitializeGame");

            healthBarParent.SetActive(true);

            UnitData playerData = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)Sport.PencakSilat), (int)Sport.PencakSilat);

            //  Get attribute
            attributeEndurance = playerData.CalculatedUnitStatus(0);
            attributeDamage = playerData.CalculatedUnitStatus(1);
            attributeInstinct = playerData.CalculatedUnitStatus(2);
            // Avatar status is a percentage: Endurance 100 with a bonus of 20 becomes 120.
            attributeEndurance += attributeEndurance * PlayerData.GetAvatarStatus("Endurance") / 100;
            attributeDamage += attributeDamage * PlayerData.GetAvatarStatus("Damage") / 100;
            attributeInstinct += attributeInstinct * PlayerData.GetAvatarStatus("Instinct") / 100;

            //  Spawn player character.
            character = Instantiate(CharacterFactory.GetCharacter(playerData.Gender).GetComponent<CharacterController>());
            character.InitializeCharacter(PlayerData.GetEquippedUnit((int)Sport.PencakSilat), -1);

            if(PlayerData.CurrentTournament.tournamentID == "TUR401")
            {
                character.OverrideAvatar("Hair", 4000);
            }

            character.transform.parent = playerObject.transform;
            // Player at x -1.25 turned 90 degrees and enemy at x 1.25 turned 270, so they face
            // each other.
            character.transform.position = new Vector3(-1.25f, 0, 0);
            character.transform.eulerAngles = new Vector3(0, 90, 0);

            //  Spawn enemy character.
            enemy = Instantiate(CharacterFactory.GetCharacter(Gender.Null).GetComponent<CharacterController>());
            enemy.InitializeRandomCharacter(-1);
            enemy.transform.parent = enemyObject.transform;
            enemy.transform.position = new Vector3(1.25f, 0, 0);
            enemy.transform.eulerAngles = new Vector3(0, 270, 0);

            if (listOfTrackingType.Contains(MissionType.AthleteLevel))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, playerData.Level);
            }
            if (listOfTrackingType.Contains(MissionType.Time))
            {
                gameMissionTracker.SetTimeTracker("Start");
            }

            base.InitializeGame();
        }

        public override void StartGame()
        {
            InitializePencakSilatGame();
        }

        /// <summary>
        /// Example: Endurance 150 gives 2 + 1.5 = 3.5 HP, and each miss costs 1, so the fourth miss
        /// ends the match at -0.5.
        /// </summary>
        private void InitializePencakSilatGame()
        {
            finishLoad = true;
            gameStart = true;

            playerMaxHP = 2 + attributeEndurance * 0.01f;
            playerHP = playerMaxHP;

            // Each enemy layer holds 10; emptying it refills the bar and raises stageLevel instead
            // of ending the match.
            enemyMaxHP = 10; //Enemy total HP damage yg harus dilakukan player.
            enemyHP = enemyMaxHP;

            stageLevel = 1; //stageLevel untuk score calculation (mekanik tambah score permainan ini)

            activeLayer = 2;

            // Started by name so DoGameOver and Showdown can stop them with StopCoroutine(string).
            StartCoroutine("SpawnInput");
            StartCoroutine("PlayerStandardFighting");
        }

        public void ShowResultPanel()
        {
            AudioManager.StopBGM();
            // The score passed on is cast to int, which truncates, while scoreText shows
            // Mathf.Round, so 7.5 is shown as 8 but reported as 7.
            GameManager.MissionResult = gameMissionTracker.GetMissionStatus();
            GameManager.ShowResult((int)score);
        }

        private void EndGame()
        {
            // Registered as the end-game callback in InitializeGame; brings back the main menu and
            // unloads this match's scene.
            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(gameObject.scene);
        }

        /// <summary>
        /// Resolves the current prompt: 100 or more is a success that damages the enemy by the
        /// seconds left, and anything less costs the player 1 HP and adds the amount to score.
        /// Example: timing out with 80 stored adds 80 points and drops 3.5 HP to 2.5.
        /// </summary>
        public void IncreaseScore(float amount)
        {
            if(amount >= 100)
            {
                Damage("Enemy", inputTime);
            }

            else
            {
                Damage("Player", 1);
                if(amount > 0)
                {
                    score = score + amount;
                }

                if(playerHP > 0)
                {
                    AudioManager.PlaySFX("PencakSilatPunchMiss");
                    character.PlayAnimation("PencakSilatAttackMiss");
                }
                
                else
                {
                    character.PlayAnimation("PencakSilatPlayerDefeat", 0);
                    enemy.PlayAnimation("PencakSilatEnemyIdle", 0);
                    DoGameOver();
                }
            }

            // Destroys every child, including the prompt objects that SpawnInput and Finishing2
            // parent here.
            for(int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            // Cleared so the next prompt's partial credit starts from zero.
            tempScore = 0;

            scoreText.text = Mathf.Round(score).ToString();
            inputTimeBar.SetActive(false);
            normalInputActive = false;


            if(listOfTrackingType.Contains(MissionType.Score))
            {
                Debug.Log("<color=red>Update PS Score to " + score + "</color>");
                gameMissionTracker.UpdateMissionValue(MissionType.Score, score);
            }

            // Every resolved input before game over leads into Showdown, which picks between the
            // finishing sequence and normal fighting and then spawns the next input.
            if(isGameOver == false)
            {
                StartCoroutine("Showdown");
            }
        }

        public void InputSuccessful(bool success) //Digunakan untuk memanggil score, dan menampilkan tulisan BAD, SEMPURNA, dll
        {
            if(isGameOver == false)
            {
                // Every resolved prompt counts toward the finishing sequence, whether it succeeded
                // or not.
                attackNumber++;
                if(success == true)
                {
                    IncreaseScore(100);
                }
                
                else
                {
                    // A failure passes on only the partial credit collected so far.
                    IncreaseScore(tempScore);
                }
            }
        }

        //Dipanggil setiap kali berhasil nge-tap.
        public void StoreScore(float amount)
        {
            // Showdown judges a finishing sequence by whether this reaches the cap of 100.
            tempScore = tempScore + amount;
            if(tempScore > 100)
            {
                tempScore = 100;
            }
        }

        private void StartTimer()
        {
            gameTimer -= Time.deltaTime;
            if(gameTimer <= 0)
            {
                gameTimer = 0;
                // DoGameOver runs once: it clears gameStart, so Update stops calling StartTimer.
                DoGameOver();
            }

            // Runs every frame from Update, so the displayed clock tracks gameTimer directly.
            roundTimeText.text = TimeConverter.ConvertSeconds(gameTimer);
        }

        private void DoGameOver()
        {
            // Clearing gameStart stops Update; the three named coroutines are stopped so no
            // further prompt or fight move starts.
            isGameOver = true;
            gameStart = false;

            StopCoroutine("Showdown");
            StopCoroutine("PlayerStandardFighting");
            StopCoroutine("SpawnInput");

            // Reset because stopping SpawnInput during its 0.45 s wait would leave the guard at 1.
            spawnInputNumber = 0;

            if(listOfTrackingType.Contains(MissionType.PencakSilatResult))
            {
                // The result mission records -1 for a knockout and 1 when the player still has HP
                // at the end.
                if(playerHP <= 0)
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.PencakSilatResult, -1);
                }
                else
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.PencakSilatResult, 1);
                }
            }

            ShowResultPanel();
        }

        /// <summary>
        /// Applies damage to one side, starts that side's bar animation and updates missions; any
        /// side other than "Player" or "Enemy" changes nothing.
        /// </summary>
        private void Damage(string side, float amount)
        {
            if(side == "Player")
            {
                playerHP = playerHP - amount;

                resizingMask = playerHealthMask;
                startSize = playerHealthMask.localScale;
                // Example: max 3.5 and HP 2.5 give a mask x of 1 - 2.5/3.5 ≈ 0.29.
                targetSize = new Vector3 (1 - (playerHP/playerMaxHP), playerHealthMask.localScale.y, playerHealthMask.localScale.z);
                sizeDifference = Mathf.Abs(startSize.x - (1 - (playerHP/playerMaxHP)));
                startTime = Time.time;
                lifebarResizing = true;

                // A hit taken breaks the enemy hit chain.
                chainCount = 0;

                if (listOfTrackingType.Contains(MissionType.RemainingHealth))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.RemainingHealth, playerHP);
                }

                // The player's defeat at 0 HP is handled by IncreaseScore, after the miss's
                // partial score is added.
            }

            else if(side == "Enemy")
            {
                enemyHP = enemyHP - amount;

                resizingMask = enemyHealthMask;
                startSize = enemyHealthMask.localScale;
                // Example: at stage 1 with 2.5 s left on the prompt this adds 30 * 2.5 / 10 = 7.5
                // points.
                score += ((28 + (2 * stageLevel)) * amount) / enemyMaxHP;

                // Emptying a layer keeps the excess in overdamage, refills HP, adds a bonus of (28
                // + 2 * stageLevel) * 0.5, which is 15 at stage 1, and animates the bar to fully
                // empty first. Example: 1 HP left and 3 damage leave overdamage 2, and the next
                // layer ends at 8.
                if(enemyHP <= 0)
                {
                    overdamage = Mathf.Abs(enemyHP);
                    enemyHP = enemyMaxHP;
                    score += (28 + (2 * stageLevel)) * 0.5f;
                    targetSize = new Vector3(1, enemyHealthMask.localScale.y, enemyHealthMask.localScale.z);
                    sizeDifference = Mathf.Abs(startSize.x - (1));

                    stageLevel = stageLevel + 1;

                    if (listOfTrackingType.Contains(MissionType.HealthLayer))
                    {
                        gameMissionTracker.UpdateMissionValue(MissionType.HealthLayer, stageLevel);
                    }
                }

                else
                {
                    targetSize = new Vector3(1 - (enemyHP/enemyMaxHP), enemyHealthMask.localScale.y, enemyHealthMask.localScale.z);
                    sizeDifference = Mathf.Abs(startSize.x - (1 - (enemyHP/enemyMaxHP)));
                }

                scoreText.text = Mathf.Round(score).ToString();
                startTime = Time.time;
                lifebarResizing = true;

                chainCount = chainCount + 1;

                if (listOfTrackingType.Contains(MissionType.HitChainCount))
                {
                    gameMissionTracker.UpdateMissionValue(MissionType.HitChainCount, chainCount);
                }
            }
        }

        private void ResizeLifebarMasking()
        {
            // shrinkRate works out to (Time.time - startTime) * 2.7, so each bar animation takes
            // about 0.37 s whatever the distance.
            sizeProgress = (Time.time - startTime) * (sizeDifference*2.7f);
            shrinkRate = sizeProgress / sizeDifference;
            resizingMask.localScale = Vector3.Lerp (startSize, targetSize, shrinkRate);

            if(shrinkRate >= 1)
            {
                lifebarResizing = false;
                // After an emptied layer's animation ends, the bars swap, the mask is reset to a
                // full bar, the carried damage is subtracted and the new layer animates down to
                // it.
                if(overdamage != 0)
                {
                    ChangeMaskingLayer();

                    enemyHealthMask.localScale = new Vector3(0, 1, 1);

                    enemyHP -= overdamage;
                    overdamage = 0;

                    resizingMask = enemyHealthMask;
                    startSize = enemyHealthMask.localScale;
                    targetSize = new Vector3 (1 - (enemyHP/enemyMaxHP), enemyHealthMask.localScale.y, enemyHealthMask.localScale.z);
                    sizeDifference = Mathf.Abs(startSize.x - (1 - (enemyHP/enemyMaxHP)));
                    startTime = Time.time;
                    lifebarResizing = true;
                }
            }
        }

        /// <summary>
        /// Toggles activeLayer between 1 and 2 and swaps which enemy bar uses MaskingLayer1 and
        /// which uses MaskingLayer2; any other activeLayer value changes nothing.
        /// </summary>
        private void ChangeMaskingLayer()
        {
            if(activeLayer == 2)
            {
                activeLayer = 1;
                enemyHealthBar1.sortingLayerName = "MaskingLayer1";
                enemyHealthBar2.sortingLayerName = "MaskingLayer2";
            }

            else if(activeLayer == 1)
            {
                activeLayer = 2;
                enemyHealthBar1.sortingLayerName = "MaskingLayer2";
                enemyHealthBar2.sortingLayerName = "MaskingLayer1";
            }
        }

        /// <summary>
        /// Started after each resolved prompt while the match runs. On every fifth prompt it pauses
        /// the fight loop, runs one of two finishing sequences picked by a coin flip and judges it
        /// after 4.5 s by tempScore; otherwise it restarts the fight loop. The next prompt is
        /// spawned only while both HP values are above zero.
        /// </summary>
        IEnumerator Showdown()
        {
            if(attackNumber >= 5) 
            {
                attackNumber = 0;

                StopCoroutine("PlayerStandardFighting");

                character.PlayAnimation("PencakSilatIdle", 0);
                enemy.PlayAnimation("PencakSilatEnemyIdle", 0);
                yield return new WaitForSeconds(0.25f);

                // Float Random.Range can return 100, and roll >= 50 gives about an even chance
                // between finishingScript and Finishing2.
                float roll = UnityEngine.Random.Range(0f, 100f);

                if(roll >= 50)
                {
                    finishingScript.Activate();
                }

                else
                {
                    StartCoroutine(Finishing2());
                }
                
                yield return new WaitForSeconds(4.5f);
                
                // The finishing inputs report through StoreScore, so reaching the cap of 100
                // within the 4.5 s window is a success worth half an enemy layer.
                if(tempScore >= 100)
                {
                    StartCoroutine(ShowAccText(100));
                    character.PlayAnimation("PencakSilatRightUperCut");
                    AudioManager.PlaySFX("PencakSilatFinishingPunch");
                    yield return new WaitForSeconds(0.30f);
                    enemy.PlayAnimation("PencakSilatLeftUperCut");
                    AudioManager.PlaySFX("PencakSilatFinishingPunch");
                    // Half of enemyMaxHP is 5, which at stage 1 adds 30 * 5 / 10 = 15 points.
                    Damage("Enemy", 0.5f * enemyMaxHP);
                    yield return new WaitForSeconds(1);
                }

                else
                {
                    StartCoroutine(ShowAccText(0));
                    character.PlayAnimation("PencakSilatAttackMiss");
                    AudioManager.PlaySFX("PencakSilatPunchMiss");
                    missTextSprite.SetActive(true);
                    yield return new WaitForSeconds(1.35f);
                    missTextSprite.SetActive(false);
                }

                tempScore = 0;
            }

            else if(gameStart == true)
            {
                // Stopping first keeps only one fight loop running.
                StopCoroutine("PlayerStandardFighting");
                StartCoroutine("PlayerStandardFighting");
            }

            else
            {
                StopCoroutine("PlayerStandardFighting");
            }
            
            if(playerHP > 0 && enemyHP > 0)
            {
                StartCoroutine("SpawnInput");
            }
        }

        /// <summary>
        /// Spawns one prompt after 0.45 s. The prompt type sets a base time limit that shrinks with
        /// stageLevel twice, linearly in the switch and then by 10% per stage above 1; Instinct
        /// lengthens it and it is capped at 5 s. Example: case 1 at stage 3 with Instinct 10 gives
        /// (3 - 0.3) * 0.81 * 1.2 ≈ 2.62 s.
        /// </summary>
        IEnumerator SpawnInput() 
        {
            Debug.Log("SpawnInput");
            if(spawnInputNumber == 0)
            {
                spawnInputNumber++;
                yield return new WaitForSeconds(0.45f);
                inputTimeBar.SetActive(true);
                normalInputActive = true;
                // The integer upper bound is exclusive, so only the first four prompt objects are
                // picked here; index 5 is used by Finishing2.
                randomInputIndex = UnityEngine.Random.Range(0, 4);
                switch(randomInputIndex) 
                {
                    case 0: 
                        patternDamage = 40;
                        inputMaxTime = 4.6f -(0.2f*stageLevel); 
                        break;//Trik / melee offense kanan
                    case 1: 
                        patternDamage = 20;
                        inputMaxTime = 3f -(0.1f*stageLevel); 
                        break;//Serangan bawah / kick
                    case 2: 
                        patternDamage = 50;
                        inputMaxTime = 3.5f - (0.15f*stageLevel); 
                        break;//Pukul / punch
                    case 3: 
                        patternDamage = 70;
                        inputMaxTime = 3.2f - (0.12f*stageLevel); 
                        break;//Trik / melee offense kiri
                }

                for(int i = 0; i < stageLevel - 1; i ++)
                {
                    inputMaxTime *= 0.9f;
                }

                // Instinct adds 2% per point: Instinct 50 doubles the time, so case 0 at stage 1
                // gives 4.4 * 2 = 8.8, which the cap then cuts to 5.
                inputMaxTime *= 1 + (attributeInstinct * 0.02f);

                if(inputMaxTime > 5)
                {
                    inputMaxTime = 5;
                }

                inputTime = inputMaxTime;
                GameObject inputInstance = Instantiate(inputObject[randomInputIndex], Vector3.zero, Quaternion.identity);
                // Parenting here lets the prompt find this controller through its parent and lets
                // IncreaseScore destroy it.
                inputInstance.transform.parent = transform;
                spawnInputNumber = 0;
            } 
        }

        /// <summary>
        /// Shows a rating sprite for 0.4 s: 0 or less picks the first, 100 or more the fifth, up to
        /// 32 the second, up to 65 the third and anything else the fourth. Showdown passes only 0
        /// or 100.
        /// </summary>
        IEnumerator ShowAccText(float accuracy)
        {
            if(accuracy <= 0)
            {
                resultSprite.sprite = accuracyTextSprite[0];
            }
            else if(accuracy >= 100)
            {
                resultSprite.sprite = accuracyTextSprite[4];
            }
            else if(accuracy <= 32)
            {
                resultSprite.sprite = accuracyTextSprite[1];
            }
            else if(accuracy <= 65)
            {
                resultSprite.sprite = accuracyTextSprite[2];
            }
            else
            {
                resultSprite.sprite = accuracyTextSprite[3];
            }
            yield return new WaitForSeconds (0.4f);
            resultSprite.sprite = null;
        }

        /// <summary>
        /// Spawns seven of inputObject[5], 0.35 s apart, around a ring of six points and then at
        /// the centre. It takes about 2.1 s, inside Showdown's 4.5 s wait, and all are parented
        /// here so IncreaseScore can clear them.
        /// </summary>
        IEnumerator Finishing2 ()
        {
            GameObject inputInstance = Instantiate(inputObject[5], new Vector3(0, 2, 0), Quaternion.identity);
            inputInstance.transform.parent = transform;
            
            yield return new WaitForSeconds(0.35f);

            inputInstance = Instantiate(inputObject[5], new Vector3(-2, 1, 0), Quaternion.identity);
            inputInstance.transform.parent = transform;

            yield return new WaitForSeconds(0.35f);

            inputInstance = Instantiate(inputObject[5], new Vector3(-2, -1, 0), Quaternion.identity);
            inputInstance.transform.parent = transform;

            yield return new WaitForSeconds(0.35f);

            inputInstance = Instantiate(inputObject[5], new Vector3(0, -2, 0), Quaternion.identity);
            inputInstance.transform.parent = transform;

            yield return new WaitForSeconds(0.35f);

            inputInstance = Instantiate(inputObject[5], new Vector3(2, -1, 0), Quaternion.identity);
            inputInstance.transform.parent = transform;

            yield return new WaitForSeconds(0.35f);

            inputInstance = Instantiate(inputObject[5], new Vector3(2, 1, 0), Quaternion.identity);
            inputInstance.transform.parent = transform;

            yield return new WaitForSeconds(0.35f);

            inputInstance = Instantiate(inputObject[5], new Vector3(0, 0, 0), Quaternion.identity);
            inputInstance.transform.parent = transform;
        }

        /// <summary>
        /// The idle fight loop plays one of six moves on both fighters and waits for animTime,
        /// decremented in Update, to drop below zero. It then restarts itself by name so
        /// StopCoroutine("PlayerStandardFighting") can end the chain.
        /// </summary>
        IEnumerator PlayerStandardFighting()
        {
            AudioManager.PlaySFX("PencakSilatPunch");

            switch(UnityEngine.Random.Range(0, 6)) 
            {
                case 0: animName = "PencakSilatLeftKickHi"; animTime = 1.2f; break;
                case 1: animName = "PencakSilatLeftLowKick"; animTime = 1.1f; break;
                case 2: animName = "PencakSilatLeftMiddlePunch"; animTime = 0.8f; break;
                case 3: animName = "PencakSilatRightKickHi"; animTime = 1.2f; break;
                case 4: animName = "PencakSilatRightLowKick"; animTime = 1.2f; break;
                case 5: animName = "PencakSilatRightMiddlePunch"; animTime = 1.1f; break;
            }

            character.PlayAnimation(animName, 0);
            enemy.PlayAnimation(animName, 0);

            yield return new WaitUntil(() => animTime < 0);

            StartCoroutine("PlayerStandardFighting");
        }
    }
}
