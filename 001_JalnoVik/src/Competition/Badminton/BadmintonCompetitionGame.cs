/*
 * Runs one timed badminton match against the enemy actor: it loads the player's stats, starts
 * rallies, scores each rally from the ball's state, and ends the match on points or time.
 * InitializeGame reads the stats and registers handlers for the ball's messages, and StartGame
 * opens the first rally. Each "RallyOver" either schedules StartRally two seconds later or calls
 * DoGameOver. The clock runs only in the Rally state, which the "Serve" message enters. DoGameOver
 * shows the result three seconds later, and EndGame, registered as the end-game callback, returns
 * to the main menu and unloads the scene.
 */
using UnityEngine;
using CyroNix.Utility;
using JalnoVik.Data;

#region Badminton Game Competition Namespace
namespace JalnoVik.Competition.Badminton
{
    public class BadmintonCompetitionGame : Game.BaseGameController
    {
        #region Variables
        [Header ("Attributes")]
        public float attributeFootwork;
        public float attributeSmash;
        public float attributeSwingSkill;

        [Header ("Badminton Components")]
        [SerializeField] private BadmintonGameState currentGameState;
        
        [SerializeField] private BadmintonCompetitionUI badmintonCompetitionUI;
        
        [SerializeField] private BadmintonPlayer player;
        [SerializeField] private BadmintonEnemy enemy;
        [SerializeField] private BadmintonBall badmintonBall;
        
        public bool isPlayerServe;

        /// <summary>
        /// Seconds left; set to 120 in InitializeGame and counted down only in the Rally state.
        /// </summary>
        private float gameTime;
        private int playerPoint;
        private int enemyPoint;
        private int smashCount;

        private const int endPoint = 15;
        private const int deuceEndPoint = 20;

        #endregion

        #region Score Rule
        /// <summary>
        /// Score is 30 per player point plus 20 per point of lead, with a time bonus only for a
        /// finished game the player leads. For example, 15–10 with 40 s left gives 450 + 100 + 220
        /// = 770. The result is never below 0.
        /// </summary>
        private int currentScore
        {
            get
            {
                int score = playerPoint * 30;
                score += (playerPoint - enemyPoint) * deuceEndPoint;
                if(IsGameOver && playerPoint > enemyPoint)
                {
                    score += 180 + (int)gameTime;
                }
                if (score < 0)
                    score = 0;
                return score;
            }
        }

        private bool IsGameOver
        {
            get
            {
                // With both at 15 or more, the game ends at 20 or on a two-point lead. Otherwise
                // it ends as soon as either side reaches exactly 15, so a score of 15–14 ends it.
                if (playerPoint >= endPoint && enemyPoint >= endPoint)
                {
                    if (playerPoint == deuceEndPoint || enemyPoint == deuceEndPoint)
                    {
                        return true;
                    }
                    else if (Mathf.Abs(playerPoint - enemyPoint) >= 2)
                    {
                        return true;
                    }
                }
                else if (playerPoint == endPoint || enemyPoint == endPoint)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Removes the two listeners added in InitializeGame so that a destroyed game no longer
        /// receives ball messages.
        /// </summary>
        void OnDestroy()
        {
            Messenger.RemoveListener<string>("BadmintonGameEvent", BadmintonGameEventHandler);
            Messenger.RemoveListener<int>("BadmintonSmashEvent", BadmintonSmashEventHandler);
        }
        #endregion

        void Update()
        {
            if (currentGameState == BadmintonGameState.Rally)
            {
                // The clock runs from the "Serve" message until the next StartRally sets Serving,
                // so the two-second pause after a rally still counts.
                gameTime -= Time.deltaTime;
                badmintonCompetitionUI.UpdateGameTime(gameTime);
                // At zero the match ends regardless of score, and switching to Over stops further
                // countdown.
                if(gameTime <= 0 && currentGameState != BadmintonGameState.Over)
                {
                    currentGameState = BadmintonGameState.Over;
                    DoGameOver();
                }
            }
        }
        
        //=== Game Flow ===
        public override void InitializeGame()
        {
            Game.GameManager.SetEndGameCallback(EndGame);
            gameTime = 120f;
            player.Initialize();
            enemy.Initialize();
            // The same sport ID finds the equipped unit and reads it; stats 0, 1 and 2 map to
            // footwork, smash and swing skill.
            UnitData data = PlayerData.GetUnit(PlayerData.GetEquippedUnit((int)Sport.Badminton), (int)Sport.Badminton);
            attributeFootwork = data.CalculatedUnitStatus(0);
            attributeSmash = data.CalculatedUnitStatus(1);
            attributeSwingSkill = data.CalculatedUnitStatus(2);

            #region Add User Stat From Avatar
            //footwork
            attributeFootwork += (attributeFootwork * PlayerData.GetAvatarStatus("Footwork")) / 100;
            // Each attribute grows by the avatar's percentage for it; for example, smash 50 with
            // an avatar status of 10 becomes 50 + 500/100 = 55.
            attributeSmash += (attributeSmash * PlayerData.GetAvatarStatus("Smash")) / 100;
            attributeSwingSkill += (attributeSwingSkill * PlayerData.GetAvatarStatus("SwingSkill")) / 100;
            // The adjusted values go to the player and the ball, and StartRally copies them again
            // before every rally.
            player.playerFootwork = attributeFootwork;
            badmintonBall.ballSmash = attributeSmash;
            badmintonBall.swingSkill = attributeSwingSkill;
            #endregion

            //Add Mission Tracker Listener
            if (listOfTrackingType.Contains(MissionType.Time))
            {
                gameMissionTracker.SetTimeTracker("Start");
            }
            // A listener is added only when the event has no table entry yet, so a repeated
            // InitializeGame does not add it twice.
            if (!Messenger.eventTable.ContainsKey("BadmintonGameEvent"))
            {
                Messenger.AddListener<string>("BadmintonGameEvent", BadmintonGameEventHandler);
            }

            if (!Messenger.eventTable.ContainsKey("BadmintonSmashEvent"))
            {
                Messenger.AddListener<int>("BadmintonSmashEvent", BadmintonSmashEventHandler);
            }

            AudioManager.PlayBGM("Archer", true);
            if (listOfTrackingType.Contains(MissionType.AthleteLevel))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.AthleteLevel, data.Level);
            }
            // The base controller's setup runs last, after stats, trackers and listeners are in
            // place.
            base.InitializeGame();
        }
        public override void StartGame()
        {
            StartRally();
        }
        void StartRally()
        {
            // Serving keeps the clock stopped until the ball broadcasts "Serve".
            currentGameState = BadmintonGameState.Serving;
            player.playerFootwork = attributeFootwork;
            badmintonBall.ballSmash = attributeSmash;
            badmintonBall.swingSkill = attributeSwingSkill;
            player.ResetPosition();
            enemy.ResetPosition();
            player.SetActive(true);
            if (listOfTrackingType.Contains(MissionType.Time))
            {
                gameMissionTracker.SetTimeTracker("Play");
            }
            // When the player serves, the enemy stays inactive until the "Serve" message; when the
            // enemy serves, it is activated here.
            if (isPlayerServe)
            {
                
                badmintonBall.ResetBall(true);
            }
            else
            {
                badmintonBall.ResetBall(false);
                enemy.SetActive(true);
            }
        }
        void RecheckEnemyDifficulty()
        {
            float curDiff = 0;
            // Difficulty is the player's share of 15 points, capped at 1; for example, 6 points
            // gives 0.4.
            curDiff = playerPoint / (float)endPoint;
            if (curDiff > 1)
                curDiff = 1;
            enemy.ChangeDifficulty(curDiff);
        }

        //=== Badminton Game Event Handler ===
        void DoGameOver()
        {
            // Cancels a StartRally queued by the last RallyOver so that no rally starts after the
            // end.
            CancelInvoke("StartRally");
            player.SetActive(false);
            enemy.SetActive(false);
            if (listOfTrackingType.Contains(MissionType.Score))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.Score, currentScore);
            }
            AudioManager.StopBGM();
            // The result panel appears three seconds later through ShowResultPanel.
            Invoke("ShowResultPanel", 3f);
        }
        int result; 
        int diffPoint;
        void ShowResultPanel()
        {
            // result is 1 for a player win, −1 for a loss and 0 for a draw, which a timed-out game
            // can produce.
            if(playerPoint > enemyPoint)
            {
                result = 1;
            }
            else if (playerPoint < enemyPoint)
            {
                result = -1;
            }
            else if(playerPoint == enemyPoint)
            {
                result = 0;
            }
            diffPoint = playerPoint - enemyPoint;
            if (listOfTrackingType.Contains(MissionType.BadmintonResult))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.BadmintonResult, result);
            }
            if (listOfTrackingType.Contains(MissionType.PointDifference))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.PointDifference, diffPoint);
            }
            // Mission status is stored before ShowResult is called with the final score.
            Game.GameManager.MissionResult = gameMissionTracker.GetMissionStatus();
            Game.GameManager.ShowResult(currentScore);
            
        }
        void EndGame()
        {
            // Called through the callback set in InitializeGame; it reopens the main menu and
            // unloads this game's scene.
            Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenu");
            SceneController.UnloadScene(this.gameObject.scene);
        }
        /// <summary>
        /// count is the ball's running total of smashes by actorId 0.
        /// </summary>
        void BadmintonSmashEventHandler(int count)
        {
            smashCount = count;
            if (listOfTrackingType.Contains(MissionType.SmashCount))
            {
                gameMissionTracker.UpdateMissionValue(MissionType.SmashCount, smashCount);
            }
        }
        void BadmintonGameEventHandler(string msg)
        {
            if (msg == "RallyOver")
            {
                // The enemy stops at every rally end, and StartRally or the Serve message
                // activates it again.
                enemy.SetActive(false);
                if (currentGameState != BadmintonGameState.Over)
                {
                    // isPlayerWin starts false, so any case below that sets nothing, such as
                    // having no last hitter, gives the enemy the point.
                    bool isPlayerWin = false;
                    // Out of bounds is checked first, and in that case the last hitter loses the
                    // rally.
                    if (badmintonBall.IsOutOfBound)
                    {
                        if (badmintonBall.lastHitBy == player)
                        {
                            isPlayerWin = false;
                        }
                        else if (badmintonBall.lastHitBy == enemy)
                        {
                            isPlayerWin = true;
                        }
                    }

                    else if (badmintonBall.IsReachTarget)
                    {
                        if (listOfTrackingType.Contains(MissionType.Time))
                        {
                            gameMissionTracker.SetTimeTracker("Pause");
                        }
                        // rallyCount 1 means only the serve was hit, so the service check decides:
                        // when IsOutOfServiceBound is true the server loses, and otherwise the
                        // server wins.
                        if (badmintonBall.rallyCount == 1)
                        {
                            if (badmintonBall.IsOutOfServiceBound)
                            {
                                if (badmintonBall.lastHitBy == player)
                                {
                                    isPlayerWin = false;
                                }
                                else if (badmintonBall.lastHitBy == enemy)
                                {
                                    isPlayerWin = true;
                                }
                            }
                            else
                            {
                                if (badmintonBall.lastHitBy == player)
                                {
                                    isPlayerWin = true;
                                }
                                else if (badmintonBall.lastHitBy == enemy)
                                {
                                    isPlayerWin = false;
                                }
                            }
                        }
                        else
                        {
                            // After the serve only the landing side matters. Since the player
                            // serves from x −4.2, x < 0 is the player's half and gives the enemy
                            // the point, while x ≥ 0 gives it to the player, whoever hit last.
                            if (badmintonBall.lastHitBy == player)
                            {
                                if (badmintonBall.transform.localPosition.x < 0)
                                {
                                    isPlayerWin = false;
                                }
                                else
                                {
                                    isPlayerWin = true;
                                }
                            }
                            else if (badmintonBall.lastHitBy == enemy)
                            {
                                if (badmintonBall.transform.localPosition.x < 0)
                                {
                                    isPlayerWin = false;
                                }
                                else
                                {
                                    isPlayerWin = true;
                                }
                            }

                        }
                    }
                    // Points change only while the game is still open, and IsGameOver is read
                    // again after the update.
                    if (!IsGameOver) 
                    {
                        if (isPlayerWin)
                        {
                            playerPoint++;
                            // The winner of the rally serves next.
                            isPlayerServe = true;
                            if (listOfTrackingType.Contains(MissionType.Point))
                            {
                                gameMissionTracker.UpdateMissionValue(MissionType.Point, playerPoint);
                            }
                            Debug.Log(currentScore);
                            if (listOfTrackingType.Contains(MissionType.Score))
                            {
                                gameMissionTracker.UpdateMissionValue(MissionType.Score, currentScore);
                            }
                        }
                        else
                        {
                            enemyPoint++;
                            isPlayerServe = false;
                        }
                        badmintonCompetitionUI.UpdatePoint(playerPoint, enemyPoint);
                        // Enemy difficulty rises with the player's new point total.
                        RecheckEnemyDifficulty();
                    }

                    if (IsGameOver)
                    {
                        currentGameState = BadmintonGameState.Over;
                        DoGameOver();
                    }
                    else
                    {
                        // The next rally starts two seconds later, and DoGameOver cancels it if
                        // the clock runs out first.
                        Invoke("StartRally", 2f);
                    }
                }
            }
            else if (msg == "Serve")
            {
                // Entering Rally starts the clock in Update.
                currentGameState = BadmintonGameState.Rally;
                if (isPlayerServe)
                {
                    enemy.SetActive(true);
                }
            }

            else if (msg == "BallHit")
            {
                // The indicator shows whose attack is in flight; the ball sends "BallHit" only
                // when the hitter changes.
                if (badmintonBall.lastHitBy.actorId == player.actorId)
                {
                    badmintonCompetitionUI.SetIndicator(true);
                }
                else
                {
                    badmintonCompetitionUI.SetIndicator(false);
                }
            }
        }
    }
}
#endregion
