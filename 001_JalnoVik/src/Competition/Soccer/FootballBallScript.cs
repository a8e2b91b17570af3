/*
 * Moves and spins a soccer ball through a per-frame state machine: Update picks a spin rate and a
 * target dummy from currentStatus, while timed coroutines switch that status. ReachKickSpot starts
 * a shot: it freezes the player's rigidbody, sets shootEnable so Update launches KickTheBall,
 * raises the score, and 0.75 s later sets the competition state to Finish. Update then resets the
 * ball and the player. Return plays the after-hit sequence and gives speed and control back.
 * Nothing moves while the competition state is Stop.
 */
using UnityEngine;
using CyroNix.Utility;

namespace JalnoVik.Competition.Soccer
{
    public class FootballBallScript : MonoBehaviour
    {
        public FootballCompetition footballCompetition;
        public Status currentStatus;

        [Header("")]
        public Transform movingSpotDummy;
        public Transform returnSpotDummy;
        public Transform goalSpotDummy;

        [Header("")]
        public float kickPower;
        public float delayShootBall;

        [Header("")]
        public bool shootEnable;
        public bool isFollow;
        public bool isShooting;

        private Vector3 defaultPosition;
        /// <summary>
        /// World point the competition object turns to face when a shot starts; the ball itself
        /// flies to goalSpotDummy.
        /// </summary>
        private Vector3 goalPosition = new Vector3(22.5f, 0.6f, 32.5f);
        /// <summary>
        /// Accumulated spin in degrees, written to the local X rotation each frame and never
        /// wrapped.
        /// </summary>
        private float rotateX;
        private float offset = 1.0f;
        private bool kickRunning;

        void Awake()
        {
            isFollow = true;
            // Forcing the collider into a trigger is what lets OnTriggerEnter detect the
            // out-of-range line.
            this.gameObject.GetComponent<Collider>().isTrigger = true;
            defaultPosition = transform.position;

            // Each reference left empty in the inspector is looked up by its hierarchy path
            // instead.
            if (footballCompetition == null)
            {
                footballCompetition = GameObject.Find("MINIGAME MANAGER").GetComponent<FootballCompetition>();
            }

            if (movingSpotDummy == null)
            {
                movingSpotDummy = GameObject.Find("MINIGAME MANAGER/Moving Spot Dummy").transform;
            }

            if (returnSpotDummy == null)
            {
                returnSpotDummy = GameObject.Find("MINIGAME MANAGER/Return Spot Dummy").transform;
            }

            if (goalSpotDummy == null)
            {
                goalSpotDummy = GameObject.Find("Game Component/Goal Spot Dummy").transform;
            }
        }

        void Update()
        {
            if (footballCompetition.currentState != GameState.Stop)
            {
                if (shootEnable && !kickRunning)
                {
                    // kickRunning keeps KickTheBall to a single run while shootEnable is true.
                    kickRunning = true;
                    StartCoroutine(KickTheBall());
                }

                // This block repeats on every frame until the state changes, starting another
                // ResetBall coroutine on each pass.
                if (footballCompetition.currentState == GameState.Finish)
                {
                    StartCoroutine(ResetBall());
                    footballCompetition.ResetPlayer();
                }

                switch (currentStatus)
                {
                    case Status.Idle:
                        {
                            // Zero power adds nothing, so the ball keeps its current angle.
                            BallRotate(0f, 0f);
                            break;
                        }

                    case Status.Rotate:
                        {
                            // Spin scales with the competition Speed, which BallReturn sets to 0.5
                            // and ReachKickSpot zeroes.
                            BallRotate(70f, footballCompetition.Speed);
                            break;
                        }

                    case Status.Moving:
                        {
                            BallRotate(90f, 1f);
                            // MoveTowards stops exactly on the target; at 50 fps, 20 * 0.02 gives
                            // 0.4 units per frame.
                            MovePosition(transform.position, movingSpotDummy.position, (20 * Time.deltaTime));
                            break;
                        }

                    case Status.Return:
                        {
                            BallRotate(90f, 1f);
                            MovePosition(transform.position, returnSpotDummy.position, (25 * Time.deltaTime));
                            break;
                        }

                    case Status.Kick:
                        {

                            BallRotate(90, 1f);
                            // kickPower is in units per second, so flight time depends on it and
                            // not on the frame rate.
                            float moveSpeed = (kickPower * Time.deltaTime);
                            MovePosition(transform.position, goalSpotDummy.position, moveSpeed);
                            break;
                        }
                }

            }
        }

        public void Return()
        {
            StartCoroutine(BallReturn());
        }

        public void ReachKickSpot()
        {
            // isShooting lets only one shot start until ResetBall clears it.
            if (isShooting == false)
            {
                Debug.Log("PLAYER KICK THE BALL");
                isShooting = true;
                footballCompetition.transform.LookAt(goalPosition);

                // Only a non-negative speed is zeroed: 0.5 becomes 0, while -1 stays -1.
                if (footballCompetition.Speed >= 0f)
                {
                    footballCompetition.Speed = 0f;
                }

                shootEnable = true;
                footballCompetition.projectileObject.SetActive(false);
                // With gravity off and the body kinematic, the player object stays where it is
                // while the kick plays.
                footballCompetition.GetComponent<Rigidbody>().useGravity = false;
                footballCompetition.GetComponent<Rigidbody>().isKinematic = true;

                StartCoroutine(ChangeLevel());
                footballCompetition.IncreaseScore();
            }
        }

        /// <summary>
        /// The sequence takes 0.85 s in total, and speed and control return after 0.55 s of it.
        /// </summary>
        System.Collections.IEnumerator BallReturn()
        {
            AudioManager.StopSFX();
            AudioManager.PlaySFX("FootballHitByBall");
            currentStatus = Status.Return;
            footballCompetition.character.PlayAnimation("SoccerGetUp");
            yield return new WaitForSeconds(0.15f);

            footballCompetition.character.PlayAnimation("SoccerRun");
            yield return new WaitForSeconds(0.4f);

            footballCompetition.Speed = 0.5f;
            footballCompetition.BeingHit = false;
            footballCompetition.ControlLocked = false;
            yield return new WaitForSeconds(0.3f);

            currentStatus = Status.Rotate;
        }

        /// <summary>
        /// Clearing both flags at the end lets a later shootEnable start another kick.
        /// </summary>
        System.Collections.IEnumerator KickTheBall()
        {
            currentStatus = Status.Idle;
            footballCompetition.ControlLocked = true;
            footballCompetition.character.PlayAnimation("SoccerKick");
            AudioManager.StopSFX();
            AudioManager.PlaySFX("FootballHitByBall");
            yield return new WaitForSeconds(delayShootBall);

            currentStatus = Status.Kick;
            shootEnable = false;
            kickRunning = false;
        }

        /// <summary>
        /// The ball jumps to the return spot only after 0.4 s, once the next level has been
        /// generated.
        /// </summary>
        public System.Collections.IEnumerator ResetBall()
        {
            Debug.Log("BALL RESET");
            currentStatus = Status.Idle;
            shootEnable = false;
            isShooting = false;
            footballCompetition.GenerateNextLevel();
            yield return new WaitForSeconds(0.4f);
            this.transform.position = returnSpotDummy.position;
        }

        /// <summary>
        /// Both a scored shot and crossing the out-of-range line end the round through this delay.
        /// </summary>
        System.Collections.IEnumerator ChangeLevel()
        {
            yield return new WaitForSeconds(0.75f);
            footballCompetition.currentState = GameState.Finish;
        }

        void BallRotate(float rotatePower, float otherAttributes)
        {
            // Example: power 90, factor 1, deltaTime 0.02 and SlowMotionRate 1 add 1.8 degrees per
            // frame.
            rotateX += (rotatePower * otherAttributes * Time.deltaTime * footballCompetition.SlowMotionRate);
            transform.localEulerAngles = new Vector3(rotateX, 0f, 0f);
        }

        void MovePosition(Vector3 fromPosition, Vector3 toPosition, float movementPower)
        {
            this.transform.position = Vector3.MoveTowards(fromPosition, toPosition, movementPower);
        }

        void OnTriggerEnter(Collider other)
        {
            // Triggers are matched by the other object's name.
            switch (other.name)
            {
                case "Out of Range Line":
                    {
                        StartCoroutine(ChangeLevel());
                        break;
                    }
            }
        }
    }
}
