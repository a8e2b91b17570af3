/*
 * Runs a timed rowing rhythm minigame. Nodes spawn at x=±11 from a scripted loop. Left and right
 * presses, from the keyboard or drum-controller messages, hit the nearest node on that side, and
 * node behaviours report back through ScoreCallback, FreeTap, FreeNodeFinish, NodeOB and
 * RemoveNode. InitializeGame must run first to register input, the end-game callback and the
 * character; StartGame then starts boat movement, arena spawning, node spawning and the paddle
 * animations. SpawnNode puts gameState into Start, which gates input and the countdown, and the
 * countdown reaching zero ends spawning and shows the result once. Score, comboCount and boatSpeed
 * are shared state that every hit grade updates.
 */
using System.Collections;
using System.Collections.Generic;
using CyroNix.UI;
using CyroNix.Utility;
using JalnoVik.Character;
using JalnoVik.Data;
using JalnoVik.Game;
using TMPro;
using UnityEngine;
using CharacterController = JalnoVik.Character.CharacterController;

namespace JalnoVik.Training.Rowing
{
    public class RowingTrainingManager : BaseGameController
    {
        /// <summary>
        /// Adds 0.1 per combo step and is clamped to 1..2: comboCount 4 gives 1.4, the -1 set after
        /// a miss clamps up to 1, and ten or more gives the cap of 2.
        /// </summary>
        private float scoreMultiplier
        {
            get { return Mathf.Clamp(1f + comboCount * 0.1f, 1f, 2f); }
        }
        
        //using higher value = easier
        //lower down to 0.2 if too easy to get excellent
        [SerializeField]
        private float rangeThreshold;
        /// <summary>
        /// A node is hittable only while its x/y distance from the origin is below this value, and
        /// accuracy is (threshold - distance) * 100 / threshold; with threshold 2 and distance 0.5
        /// that is 75.
        /// </summary>
        public float RangeThreshold {get{ return this.rangeThreshold; }}

        public CharacterController character;
        public RowingArena rowingArena;
        
        //[0] = default node
        //[1] = combo node
        [Header("")]
        [SerializeField]
        private GameObject[] nodeType;
        
        /// <summary>
        /// Digit sprites indexed 0 to 9 by FreeTap to draw a two-digit count.
        /// </summary>
        [Header("")]
        [SerializeField]
        private Sprite[] scoreNumberList;
        private GameState gameState;
        
        [Header("")]
        [SerializeField]
        private Transform nodeParent;
        
        [Header("")]
        [SerializeField]
        private TextMeshPro timerText;
        [SerializeField]
        private TextMeshPro scoreText;
        [SerializeField]
        private GameObject freeNodeCountDisplay;
        [SerializeField]
        private SpriteRenderer freeNodeCount1;
        [SerializeField]
        private SpriteRenderer freeNodeCount2;
        [SerializeField]
        private SpriteRenderer accText;
        /// <summary>
        /// Indexed 0 to 4 by ScoreCallback, from a miss up to the best grade.
        /// </summary>
        [SerializeField]
        private Sprite[] accSprites;
        [Header("")]
        [SerializeField]
        private float boatSpeed;

        public float BoatSpeed {get{ return this.boatSpeed; }}
        public GameObject waterEffect;
        


        /// <summary>
        /// Seconds left; it only counts down while countTimer is set, and StartTimer clamps it to 0
        /// when it runs out.
        /// </summary>
        [Header("")]
        [SerializeField]
        private float gameTimer = 60;
        
        private GameObject spawnedNode;
        /// <summary>
        /// Cleared at the start of every press so that a side with no nodes hits nothing.
        /// </summary>
        private GameObject potentialNode;
        private Coroutine spawnRoutine;

        private string currAnimationName;
        /// <summary>
        /// One index shared by all three nearest-node searches in Press; each search rewrites it
        /// before using it.
        /// </summary>
        private int chosenTargetIndex;
        /// <summary>
        /// Set to -1 after a miss, so the next good hit only brings it back to 0 and the combo
        /// display reappears on the second good hit in a row.
        /// </summary>
        private float comboCount;

        /// <summary>
        /// Counted down in Update; RandomAnimation waits until it falls below zero before switching
        /// sides.
        /// </summary>
        private float animationTime;
        private float score;
        private float nodeRange;
        private float accuracy;
        /// <summary>
        /// Seconds the grade sprite keeps floating upward; once it reaches zero, Update clears the
        /// sprite.
        /// </summary>
        private float textDuration;

        private bool isMoving;
        private bool leftTouch;
        private bool rightTouch;
        private bool countTimer;
        private bool isResultShown;
        
        /// <summary>
        /// Live, unhit nodes per side. Type 3 nodes sit in both leftNode and rightNode, type 1
        /// nodes only in comboNode.
        /// </summary>
        private List<GameObject> leftNode = new List<GameObject>();
        private List<GameObject> rightNode = new List<GameObject>();
        private List<GameObject> comboNode = new List<GameObject>();
        /// <summary>
        /// Slot 0 holds the last node hit with left and slot 1 the last hit with right; the
        /// matching release calls OnRelease on it.
        /// </summary>
        private GameObject[] currentNode = new GameObject[2];

        /// <summary>
        /// Starts at 1 so the first RandomAnimation call steps it to 2 and opens with the right
        /// paddle.
        /// </summary>
        private int animationIndex = 1;

        public override void InitializeGame()
        {
            Messenger.AddListener<ButtonHandler, ButtonState>("DrumControllerEvent", DrumControllerHandler);
            GameManager.SetEndGameCallback(EndGame);
            
            gameCombo.SetComboSettings(120);
            
            InitializePlayer();
            // The drum listener and end-game callback are registered before the base
            // initialization runs.
            base.InitializeGame();
        }

        public override void StartGame()
        {
            InitializeRowingGame();
        }

        /// <summary>
        /// Looks up the unit equipped for the current sport to pick the character's gender, spawns
        /// that character in the boat facing backwards, and parents the main camera to it so the
        /// camera follows the boat's forward movement.
        /// </summary>
        private void InitializePlayer()
        {
            Gender gender = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)GameManager.SportType), 
                (int)GameManager.SportType).Gender;
            
            character = Instantiate(
                CharacterFactory.GetCharacter(gender)
                .GetComponent<CharacterController>());
            
            character.InitializeCharacter(
                PlayerData.GetEquippedUnit((int)GameManager.SportType), -1);
            
            character.transform.parent = this.transform;
            character.transform.position = new Vector3(-86.67f, -0.2f, 1996);
            character.transform.eulerAngles = new Vector3(0, 180, 0);
            character.PlayAnimation("KayakIdle");
            Camera.main.transform.parent = character.transform;
            character.SetAnimationSpeed("KayakPedalLeft", 2);
            character.SetAnimationSpeed("KayakPedalRight", 2);
        }

        /// <summary>
        /// Turns on per-frame boat translation, the looping water sound, continuous arena spawning,
        /// the scripted node spawner and the alternating paddle animation.
        /// </summary>
        private void InitializeRowingGame()
        {
            isMoving = true;
            waterEffect.SetActive(true);
            AudioManager.PlaySFX("CommonWater", 0, 1, true);
            rowingArena.Spawning();
            spawnRoutine = StartCoroutine(Spawn());
            StartCoroutine(RandomAnimation());
        }

        /// <summary>
        /// Unsubscribes the drum handler so a destroyed manager no longer receives controller
        /// events.
        /// </summary>
        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("DrumControllerEvent",
                DrumControllerHandler);
        }

        /// <summary>
        /// The isResultShown flag makes sure the result is reported only once; the float score is
        /// truncated to an int.
        /// </summary>
        private void ShowResultPanel()
        {
            if (!isResultShown)
            {
                isResultShown = true;
            
                AudioManager.StopBGM();
                GameManager.ShowResult((int) score);
            }
        }
        
        /// <summary>
        /// Runs as the callback registered with GameManager: it asks the main menu to reactivate
        /// and unloads this minigame's scene.
        /// </summary>
        private void EndGame()
        {
            Messenger.Broadcast("MainMenuEvent",
                "ActivateMainMenu");

            SceneController.UnloadScene(this.gameObject.scene);
        }

        // Update is called once per frame
        void Update()
        {
            // Input, movement, text float and countdown all run only in the Start state, so they
            // stop once StartTimer switches to Finish.
            if (gameState == GameState.Start)
            {
                // The else-if chains handle one key press and one key release per frame, checking
                // left before right; this mirrors DrumControllerHandler for keyboard play.
                if (Input.GetKeyDown("left"))
                {
                    leftTouch = true;
                    Press("left");
                }
                else if (Input.GetKeyDown("right"))
                {
                    rightTouch = true;
                    Press("right");
                }

                if (Input.GetKeyUp("left"))
                {
                    leftTouch = false;

                    if (currentNode[0] != null)
                    {
                        currentNode[0].GetComponent<NodeBehaviourBase>().OnRelease();
                    }
                }
                else if (Input.GetKeyUp("right"))
                {
                    rightTouch = false;

                    if (currentNode[1] != null)
                    {
                        currentNode[1].GetComponent<NodeBehaviourBase>().OnRelease();
                    }
                }

                if (isMoving)
                {
                    PlayerMovementHandler();
                }

                if (animationTime > 0)
                {
                    animationTime -= Time.deltaTime;
                }

                // While textDuration is positive, the grade sprite drifts up at 2 units per
                // second; afterwards it is cleared every frame.
                if (textDuration > 0)
                {
                    accText.transform.Translate(Vector3.up * 2 * Time.deltaTime);
                    textDuration -= Time.deltaTime;
                }
                else
                {
                    accText.sprite = null;
                }

                if (countTimer)
                {
                    StartTimer();
                }

            }

        }

        /// <summary>
        /// Called every frame while countTimer is set. When time runs out it stops the countdown,
        /// hides every node under nodeParent, switches to Finish so Update and Spawn stop, stops
        /// the newest spawn pass and reports the score.
        /// </summary>
        private void StartTimer()
        {
            gameTimer -= Time.deltaTime;
            if (gameTimer <= 0)
            {
                countTimer = false;
                nodeParent.gameObject.SetActive(false);
                gameState = GameState.Finish;
                gameTimer = 0;

                if (spawnRoutine != null)
                {
                    StopCoroutine(spawnRoutine);
                }
                
                ShowResultPanel();
            }

            timerText.text = TimeConverter.ConvertSeconds(gameTimer).ToString();
        }
        
        /// <summary>
        /// Moves the character, and with it the parented camera, along its own forward axis at
        /// boatSpeed units per second.
        /// </summary>
        private void PlayerMovementHandler()
        {
            character.transform.Translate(Vector3.forward * Time.deltaTime * boatSpeed);
        }

        /// <summary>
        /// Maps the controller's two touch buttons by object name onto the same hold flags, Press
        /// calls and OnRelease calls as the keyboard path; other names are ignored.
        /// </summary>
        private void DrumControllerHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            if (gameState == GameState.Start)
            {
                if (buttonState == ButtonState.Down)
                {
                    switch (eventObject.name)
                    {
                        case "LeftTouchInput":
                            leftTouch = true;
                            Press("left");
                            break;
                        case "RightTouchInput":
                            rightTouch = true;
                            Press("right");
                            break;
                    }
                }
                else if (buttonState == ButtonState.Up)
                {
                    switch (eventObject.name)
                    {
                        case "LeftTouchInput":
                            leftTouch = false;

                            if (currentNode[0] != null)
                            {
                                currentNode[0].GetComponent<NodeBehaviourBase>().OnRelease();
                            }
                            break;
                        case "RightTouchInput":
                            rightTouch = false;

                            if (currentNode[1] != null)
                            {
                                currentNode[1].GetComponent<NodeBehaviourBase>().OnRelease();
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks targets by smallest absolute x, and measures hit range as the distance of the
        /// node's x and y from the origin, ignoring z.
        /// </summary>
        private void Press(string direction)
        {
            potentialNode = null;
            
            // When both sides are held and a combo node exists, the nearest combo node is tried
            // first. It needs a distance below 70% of rangeThreshold, but its accuracy still uses
            // the full threshold: with threshold 2 it must be within 1.4, and at 1.0 it scores 50.
            // The side branch below still runs after this.
            if (leftTouch && rightTouch && comboNode.Count > 0)
            {
                AudioManager.PlaySFX("RowingHitDrum");

                for (int i = 0; i < comboNode.Count; i++)
                {
                    if (i == 0)
                    {
                        chosenTargetIndex = 0;
                    }
                    else if (Mathf.Abs(comboNode[i].transform.position.x) < Mathf.Abs(comboNode[chosenTargetIndex].transform.position.x))
                    {
                        chosenTargetIndex = i;
                    }
                }

                nodeRange = Mathf.Abs(Vector2.Distance(Vector2.zero,
                    comboNode[chosenTargetIndex].transform.position));

                if (nodeRange < rangeThreshold * 0.7f)
                {
                    comboNode[chosenTargetIndex].GetComponent<NodeBehaviourBase>().OnPress((rangeThreshold - nodeRange) * 100f / rangeThreshold);
                }
            }
            
            switch (direction)
            {
                case "left":
                    AudioManager.PlaySFX("RowingHitDrum");

                    if (leftNode.Count > 0)
                    {
                        for (int i = 0; i < leftNode.Count; i++)
                        {
                            if (i == 0)
                            {
                                chosenTargetIndex = 0;
                            }
                            else if (Mathf.Abs(leftNode[i].transform.position.x) < Mathf.Abs(leftNode[chosenTargetIndex].transform.position.x))
                            {
                                chosenTargetIndex = i;
                            }
                        }

                        potentialNode = leftNode[chosenTargetIndex];
                    }

                    break;
                
                case "right":
                    AudioManager.PlaySFX("RowingHitDrum");

                    if (rightNode.Count > 0)
                    {
                        for (int i = 0; i < rightNode.Count; i++)
                        {
                            if (i == 0)
                            {
                                chosenTargetIndex = 0;
                            }
                            else if (Mathf.Abs(rightNode[i].transform.position.x) < Mathf.Abs(rightNode[chosenTargetIndex].transform.position.x))
                            {
                                chosenTargetIndex = i;
                            }
                        }

                        potentialNode = rightNode[chosenTargetIndex];
                    }

                    break;
            }

            // Only a node inside rangeThreshold is stored in the side's currentNode slot and
            // pressed; a press that misses leaves the previous slot value in place.
            if (potentialNode != null)
            {
                nodeRange = Mathf.Abs(Vector2.Distance(Vector2.zero,
                    potentialNode.transform.position));

                if (nodeRange < rangeThreshold)
                {
                    if (direction == "left")
                    {
                        currentNode[0] = potentialNode;
                        currentNode[0].GetComponent<NodeBehaviourBase>().OnPress((rangeThreshold - nodeRange) * 100f / rangeThreshold);
                    }
                    else if (direction == "right")
                    {
                        currentNode[1] = potentialNode;
                        currentNode[1].GetComponent<NodeBehaviourBase>().OnPress((rangeThreshold - nodeRange) * 100f / rangeThreshold);
                    }
                }
            }

        }

        /// <summary>
        /// Each spawn sets countTimer and the Start state, so the countdown and input begin with
        /// the first node. Types 1 and 3 are always placed at x=+11; the other types go to
        /// x=11*nodeDirection. For example, SpawnNode(2,-1) lands at x=-11 and joins leftNode.
        /// </summary>
        private void SpawnNode(int nodeIndex, int nodeDirection)
        {
            countTimer = true;
            gameState = GameState.Start;

            if (nodeIndex == 1 || nodeIndex == 3)
            {
                nodeDirection = 1;
            }
            
            spawnedNode = Instantiate(nodeType[nodeIndex], new Vector3(11 * nodeDirection, 0, 0),
                Quaternion.identity);
            spawnedNode.transform.parent = this.nodeParent;

            if (nodeIndex == 1)
            {
                comboNode.Add(spawnedNode);
            }
            else if (nodeIndex == 3)
            {
                leftNode.Add(spawnedNode);
                rightNode.Add(spawnedNode);
            }
            else
            {
                if (spawnedNode.transform.position.x < 0)
                {
                    leftNode.Add(spawnedNode);
                }
                else
                {
                    rightNode.Add(spawnedNode);
                }

            }
        }

        /// <summary>
        /// A node that passes out of range scores as a miss and leaves every list without being
        /// destroyed here.
        /// </summary>
        public void NodeOB(GameObject node)
        {
            ScoreCallback(0);
            RemoveNode(node, false);
        }

        /// <summary>
        /// Grades the accuracy: 0 is a miss (combo reset, speed -0.3); below 25 gives 2 points and
        /// resets the combo without changing speed; below 50, below 80 and the rest give 4, 6 and
        /// 10 points and +0.1, +0.15 and +0.2 speed. The multiplier is read after comboCount
        /// changes, so comboCount 3 with accuracy 85 becomes 4 and adds 10*1.4=14.
        /// </summary>
        public void ScoreCallback(float accuracy)
        {
            Debug.Log("Hit Rate : " + accuracy + "%");

            textDuration = 0.5f;
            // Puts the grade sprite back at its start point so every callback floats up from the
            // same place.
            accText.transform.position = new Vector3(100.05f, -1.78f, 4f);

            if (accuracy == 0)
            {
                comboCount = -1;
                gameCombo.HideCombo();
                boatSpeed -= 0.3f;
                accText.sprite = accSprites[0];
            }
            else if (accuracy < 25)
            {
                comboCount = -1;
                score += 2 * scoreMultiplier;
                gameCombo.HideCombo();
                accText.sprite = accSprites[1];
            }
            else if (accuracy < 50)
            {
                comboCount++;
                score += 4 * scoreMultiplier;
                boatSpeed += 0.1f;
                accText.sprite = accSprites[2];
            }
            else if (accuracy < 80)
            {
                comboCount++;
                score += 6 * scoreMultiplier;
                boatSpeed += 0.15f;
                accText.sprite = accSprites[3];
            }
            else
            {
                comboCount++;
                score += 10 * scoreMultiplier;
                boatSpeed += 0.2f;
                accText.sprite = accSprites[4];
            }

            // Keeps the boat moving at 1 or faster, however many misses lower it.
            if (boatSpeed < 1)
            {
                boatSpeed = 1;
            }

            if (comboCount > 0)
            {
                gameCombo.ShowCombo((int)comboCount);
            }

            scoreText.text = Mathf.Round(score).ToString();
        }

        /// <summary>
        /// Adds acc*multiplier straight to the score without grading or touching the combo. The
        /// count is drawn as two digits: tens (amount%100 - amount%10)/10 and units amount%10, so
        /// 47 shows 4 and 7 and 123 shows 2 and 3.
        /// </summary>
        public void FreeTap(float acc, int amount)
        {
            if (!freeNodeCountDisplay.activeSelf)
            {
                freeNodeCountDisplay.SetActive(true);
            }

            score += acc * scoreMultiplier;

            freeNodeCount1.sprite = scoreNumberList[(amount % 100 - amount % 10) / 10];
            freeNodeCount2.sprite = scoreNumberList[(amount % 10)];

            scoreText.text = Mathf.Round(score).ToString();
        }

        /// <summary>
        /// Removes the node from all three lists because a type 3 node sits in two of them; Remove
        /// does nothing for a list that does not hold it.
        /// </summary>
        public void RemoveNode(GameObject node, bool destroyNode)
        {
            leftNode.Remove(node);
            rightNode.Remove(node);
            comboNode.Remove(node);

            if (destroyNode)
            {
                Destroy(node);
            }
        }

        /// <summary>
        /// Turns the tap count into an accuracy of count*4 and grades it through ScoreCallback: 15
        /// taps give 60, the 6-point grade, and 20 or more reach the top grade.
        /// </summary>
        public void FreeNodeFinish(int count)
        {
            ScoreCallback(count * 4);
            freeNodeCountDisplay.SetActive(false);
        }

        /// <summary>
        /// Alternates between the two paddle animations rather than choosing at random. Each sets
        /// animationTime to a fixed duration, and the coroutine restarts itself once Update has
        /// counted that below zero; because Update only counts in the Start state, it waits
        /// otherwise.
        /// </summary>
        IEnumerator RandomAnimation()
        {
            animationIndex++;

            if (animationIndex > 2)
            {
                animationIndex = 1;
            }

            switch (animationIndex)
            {
                    case 1:
                        currAnimationName = "KayakPedalLeft";
                        animationTime = 0.5835f;
                        break;
                    case 2:
                        currAnimationName = "KayakPedalRight";
                        animationTime = 0.6665f;
                        break;
            }
            
            character.PlayAnimation(currAnimationName);
            
            yield return new WaitUntil(() => (animationTime < 0));
            StartCoroutine(RandomAnimation());
        }

        /// <summary>
        /// One pass of a fixed pattern of timed node spawns, which restarts itself at the end.
        /// gameState is only checked when a pass begins, so a pass in progress finishes its spawns
        /// after Finish unless StartTimer stops it. spawnRoutine is reassigned on each restart so
        /// StopCoroutine targets the newest pass.
        /// </summary>
        IEnumerator Spawn()
        {
            if (gameState == GameState.Start)
            {
                yield return new WaitForSeconds(0.6f);
                SpawnNode(0, 1);

                yield return new WaitForSeconds(0.5f);
                SpawnNode(0, -1);

                yield return new WaitForSeconds(0.35f);
                SpawnNode(0, 1);

                yield return new WaitForSeconds(0.35f);
                SpawnNode(0, -1);

                yield return new WaitForSeconds(0.35f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.7f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.65f);
                SpawnNode(2, 1);

                yield return new WaitForSeconds(1.55f);
                SpawnNode(2, -1);

                yield return new WaitForSeconds(0.6f);
                SpawnNode(0, 1);

                yield return new WaitForSeconds(0.6f);
                SpawnNode(0, 1);

                yield return new WaitForSeconds(0.6f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.3f);
                SpawnNode(1, -1);

                yield return new WaitForSeconds(0.8f);
                SpawnNode(3, 1);

                yield return new WaitForSeconds(3.2f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.75f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(1f);
                SpawnNode(2, 1);

                yield return new WaitForSeconds(0.35f);
                SpawnNode(2, -1);

                yield return new WaitForSeconds(1.5f);
                SpawnNode(0, 1);

                yield return new WaitForSeconds(0.21f);
                SpawnNode(0, 1);

                yield return new WaitForSeconds(0.35f);
                SpawnNode(0, -1);

                yield return new WaitForSeconds(1);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.4f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.4f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.55f);
                SpawnNode(3, 1);

                yield return new WaitForSeconds(3.2f);
                SpawnNode(0, 1);

                yield return new WaitForSeconds(0.6f);
                SpawnNode(1, 1);

                yield return new WaitForSeconds(0.6f);
                SpawnNode(1, -1);
                
                yield return new WaitForSeconds(0.4f);
                spawnRoutine = StartCoroutine(Spawn());
            }
        }
    }    
}
