/*
 * Drives one opponent in the soccer minigame, which patrols a fixed route, chases and tackles the
 * player, and then runs after the ball. Start builds the route from enemyType, Direction and
 * Length, so these must be set before Start runs. Each physics step, FixedUpdate reads flags
 * shared with the trigger callbacks and coroutines (chaseEnable, tackleEnable, followBall,
 * isPatrol) and picks one behaviour. The flags move from patrol to chase (on trigger entry), to
 * tackle (within 3 units), and either back to patrol or on to following the ball (when the
 * competition reports BeingHit). Following the ball ends with the ball returned and this object
 * deactivated.
 */
using UnityEngine;
using CyroNix.Utility;
using System.Collections;

namespace JalnoVik.Competition.Soccer
{
    [RequireComponent(typeof(BoxCollider))]
    public class FootballEnemy : MonoBehaviour
    {
        /// <summary>
        /// Read once in SpawnEnemy to pick the route shape and speeds, and on every patrol step to
        /// pick the turning rule.
        /// </summary>
        public EnemyType enemyType { get; set; }

        #region Private Components
        private EnemyRotate enemyRotate;
        private EnemyDirection enemyDirection;
        #endregion

        #region Header
        [Header("")]
        public GameObject player;
        public FootballCompetition footballCompetition;
        public FootballBallScript ball;
        #endregion

        #region Public Varibales
        /// <summary>
        /// The two ends of a straight route; index 0 is the spawn position and index 1 is set in
        /// SpawnEnemy.
        /// </summary>
        private Vector3[] patrolPoint = new Vector3[2];
        /// <summary>
        /// The corners of a rectangular loop, starting at the spawn position; only Circle and
        /// ReverseCircle fill indices 1 to 3.
        /// </summary>
        private Vector3[] circlePoint = new Vector3[4];
        /// <summary>
        /// A fixed world point the enemy turns to face when a chase is dropped because the player
        /// was already hit.
        /// </summary>
        private Vector3 playerPosition = new Vector3(22.5f, 0f, -148f);
        #endregion

        #region Private Varibales 
        [Header("")]
        [SerializeField]   private float speed;
        /// <summary>
        /// Chase speed. SpawnEnemy overwrites it, and every SetEnemy call raises it by 8 per
        /// second, so a long chase keeps getting faster.
        /// </summary>
        [SerializeField]   private float chaseSpeed;
        private Vector3 tempPatrolPoint;
        private Vector3 tempCirclePoint;
        private Vector3 enemyRotation;

        [Header("")]
        [SerializeField]   private bool isPatrol;
        [SerializeField]   private bool chaseEnable;
        [SerializeField]   private bool tackleEnable;

        private float initialSpeed;
        private float addingRotation;
        private float length;
        private float currAnimationSpeed = 1f;
        /// <summary>
        /// Seconds of chasing left before the chase is dropped; it is reset to 1 on timeout and on
        /// trigger exit.
        /// </summary>
        private float chaseTimer = 1f;
        private float x;
        private float z;
        private int currentPoint;
        private int direction;
        private bool followBall;
        /// <summary>
        /// True until the first full lap is done; during that lap, no turn is made on reaching
        /// points 0 and 1.
        /// </summary>
        private bool firstPatrol = true;
        private bool slidingSound;
        #endregion

        #region Increasing Rate
        private float speedIncreaseRate = 8f;
        private float followBallSpeed = 11f;
        #endregion

        #region Public Properties
        public int Direction { get { return direction; } set { direction = value; } }
        public float Length { get { return length; } set { length = value; } }
        public bool ChaseEnable { get { return chaseEnable; } set { chaseEnable = value; } }
        public float ChaseTimer { get { return chaseTimer; } set { chaseTimer = value; } }
        #endregion

        private void Awake()
        {
            FindComponent();
            // Forced to a trigger so that contact with the player raises OnTriggerEnter and
            // OnTriggerExit instead of a physical collision.
            gameObject.GetComponent<BoxCollider>().isTrigger = true;

            enemyRotation = transform.eulerAngles;
        }

        void Start()
        {
            SpawnEnemy();
        }

        private void FixedUpdate()
        {
            // No behaviour runs while the competition is stopped or finished; the enemy simply
            // freezes in place.
            if (footballCompetition.currentState != GameState.Stop && footballCompetition.currentState != GameState.Finish)
            {
                // Patrol only runs when no chase or tackle is active. Otherwise a Chase step runs,
                // and it also runs during a tackle because this test fails whenever tackleEnable
                // is set.
                if (!chaseEnable && !tackleEnable)
                {
                    if (isPatrol && !followBall)
                        EnemyPatrolHandler(enemyType);
                }
                else
                    StartCoroutine(SetEnemy(EnemyStatus.Chase));

                if (tackleEnable)
                    StartCoroutine(SetEnemy(EnemyStatus.Tackle));

                if (followBall)
                    StartCoroutine(FollowTheBall());

                // SetEnemy sets this flag when a tackle begins, so the sliding sound plays once on
                // the following physics step.
                if (slidingSound)
                {
                    slidingSound = false;
                    AudioManager.PlaySFX("FootballEnemySliding", 0f, 1f, false);
                }
            }
        }

        /// -------------------------------------------------- FIND COMPONENT ------------------------------------------- ///
        private void FindComponent()
        {
            // Fallbacks for fields not set in the inspector. Each lookup goes by scene name, so a
            // missing object makes GetComponent throw a NullReferenceException. When found here,
            // player and footballCompetition sit on the same object.
            if (footballCompetition == null)
                footballCompetition = GameObject.Find("MINIGAME MANAGER").GetComponent<FootballCompetition>();

            if (player == null)
                player = GameObject.Find("MINIGAME MANAGER").gameObject;

            if (ball == null)
                ball = GameObject.Find("SoccerBall/Ball").GetComponent<FootballBallScript>();

        }

        /// ---------------------------------------- SPAWN THE ENEMY ------------------------------------ // 
        private void SpawnEnemy()
        {
            // The loop types and VerticalPatrol run facing forward, while the horizontal patrols
            // use a sideways step animation and never turn.
            if (enemyType == EnemyType.Circle || enemyType == EnemyType.ReverseCircle ||enemyType == EnemyType.VerticalPatrol)
                GetComponent<Character.CharacterAnimator>().PlayAnimation("SoccerRun");
            else
                GetComponent<Character.CharacterAnimator>().PlayAnimation("SoccerMoveLeft");

            isPatrol = true;
            patrolPoint[0] = transform.position;
            circlePoint[0] = transform.position;

            switch (enemyType)
            {
                case EnemyType.Stay:
                    initialSpeed = 8f;
                    chaseSpeed = 5f;
                    patrolPoint[1] = new Vector3(transform.position.x + 5f, transform.position.y, transform.position.z);
                    break;

                case EnemyType.Patrol:
                    initialSpeed = 15f;
                    chaseSpeed = 5f;
                    // Example: spawning at x = 10 with direction 1 and length 2 gives an end point
                    // at x = 10 + 30 + 2 = 42. With direction -1, the end point is x = -18.
                    patrolPoint[1] = new Vector3(transform.position.x + (30f * direction + (length)), transform.position.y, transform.position.z);
                    break;

                case EnemyType.HalfPatrol:
                    initialSpeed = 15f;
                    chaseSpeed = 5f;
                    patrolPoint[1] = new Vector3(transform.position.x + (15f * direction + (length)), transform.position.y, transform.position.z);
                    break;

                case EnemyType.VerticalPatrol:
                    initialSpeed = 15f;
                    chaseSpeed = 5f;
                    patrolPoint[1] = new Vector3(transform.position.x, transform.position.y, transform.position.z + (20f * direction + (length)));
                    break;

                case EnemyType.Circle:
                    initialSpeed = 20f;
                    chaseSpeed = 5f;
                    // Example: with direction -1 and the spawn at (x, z), the corners are (x,
                    // z-25), (x-15, z-25) and (x-15, z). Circle walks them in that order, and
                    // ReverseCircle uses the same rectangle in the opposite order.
                    circlePoint[1] = new Vector3(transform.position.x, transform.position.y, transform.position.z + 25 * direction);
                    circlePoint[2] = new Vector3(transform.position.x + 15 * direction, transform.position.y, transform.position.z + 25 * direction);
                    circlePoint[3] = new Vector3(transform.position.x + 15 * direction, transform.position.y, transform.position.z);
                    break;

                case EnemyType.ReverseCircle:
                    initialSpeed = 20f;
                    chaseSpeed = 15f;
                    circlePoint[1] = new Vector3(transform.position.x + 15 * direction, transform.position.y, transform.position.z);
                    circlePoint[2] = new Vector3(transform.position.x + 15 * direction, transform.position.y, transform.position.z + 25 * direction);
                    circlePoint[3] = new Vector3(transform.position.x, transform.position.y, transform.position.z + 25 * direction);
                    break;
            }
            currentPoint = 0;
        }

        /// ---------------------------------------- ENEMY PATROL HANDLER -------------------------------- ///
        private void EnemyPatrolHandler(EnemyType enemyTypeHandler)
        {
            // The target is read before currentPoint advances. On arrival, the enemy spends one
            // step moving toward the point it already reached and heads for the next point on the
            // step after.
            if (enemyTypeHandler == EnemyType.Circle || enemyTypeHandler == EnemyType.ReverseCircle)
            {
                tempCirclePoint = circlePoint[currentPoint];

                // The enemy spawns on point 0, so the first step only advances to point 1. On the
                // first lap, turns start on arrival at point 1 (currentPoint 2). After that, every
                // corner turns by plus or minus 90 degrees.
                if (Vector3.Distance(transform.position, tempCirclePoint) < 1f)
                {
                    currentPoint++;

                    if (currentPoint > 1 && firstPatrol == true)
                    {
                        switch (enemyTypeHandler)
                        {
                            case EnemyType.Circle:
                                addingRotation = 90f;
                                break;

                            case EnemyType.ReverseCircle:
                                addingRotation = -90f;
                                break;
                        }
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + addingRotation, transform.eulerAngles.z);
                    }

                    if (firstPatrol == false)
                    {
                        switch (enemyTypeHandler)
                        {
                            case EnemyType.Circle:
                                addingRotation = 90f;
                                break;

                            case EnemyType.ReverseCircle:
                                addingRotation = -90f;
                                break;
                        }
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + addingRotation, transform.eulerAngles.z);
                    }
                }
                // Reaching past the last corner wraps to point 0 and ends the first lap, so
                // arriving back at the spawn corner turns the enemy too.
                if (currentPoint >= circlePoint.Length)
                {
                    firstPatrol = false;
                    currentPoint = 0;
                }
                // Adds 20 units per second until speed passes initialSpeed. It can overshoot by
                // one step, about 0.4 at a 0.02 s physics step.
                if (speed <= initialSpeed)
                    speed += Time.deltaTime * 20;

                transform.position = Vector3.MoveTowards(transform.position, tempCirclePoint, speed * Time.deltaTime * footballCompetition.SlowMotionRate);
            }
            else
            {
                tempPatrolPoint = patrolPoint[currentPoint];

                if (Vector3.Distance(transform.position, tempPatrolPoint) < 1f)
                {
                    currentPoint++;

                    // For horizontal patrols, addingRotation is only ever assigned on the loop and
                    // VerticalPatrol paths, so unless enemyType changes it stays at its initial 0
                    // and the enemy keeps its facing. VerticalPatrol turns 180 degrees at each end
                    // after the start.
                    if (currentPoint > 1 && firstPatrol == true)
                    {
                        switch (enemyTypeHandler)
                        {
                            case EnemyType.VerticalPatrol:
                                addingRotation = 180f;
                                break;
                        }
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + addingRotation, transform.eulerAngles.z);
                    }

                    if (firstPatrol == false)
                    {
                        switch (enemyTypeHandler)
                        {
                            case EnemyType.VerticalPatrol:
                                addingRotation = 180f;
                                break;
                        }
                        transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + addingRotation, transform.eulerAngles.z);
                    }
                }

                if (currentPoint >= patrolPoint.Length)
                {
                    firstPatrol = false;
                    currentPoint = 0;
                }
                if (speed <= initialSpeed)
                    speed += Time.deltaTime * 20;

                transform.position = Vector3.MoveTowards(transform.position, tempPatrolPoint, speed * Time.deltaTime * footballCompetition.SlowMotionRate);
            }

        }

        /// ---------------------------------------- ENEMY FOLLOWING THE BALL -------------------------------- ///
        IEnumerator FollowTheBall()
        {
            // Looks at and moves toward the ball's ground position (y = 0) at 11 units per second,
            // scaled by the competition's slow-motion rate.
            transform.LookAt(new Vector3(ball.transform.position.x, 0, ball.transform.position.z));
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(ball.transform.position.x, 0, ball.transform.position.z), followBallSpeed * Time.deltaTime* footballCompetition.SlowMotionRate);
            yield return new WaitForSeconds(1f);
            // After one second, the ball is handed back and the enemy leaves play by deactivating
            // itself, which also stops its remaining coroutines.
            ball.Return();
            followBall = false;
            gameObject.SetActive(false);
        }

        /// ---------------------------------------- SETTING THE ENEMY (CHASING & TACKLING) -------------------------------- ///
        IEnumerator SetEnemy(EnemyStatus _enemyStatus)
        {
            // Inside FixedUpdate, Time.deltaTime is the fixed step, so each call moves one step
            // toward the player at the current chaseSpeed.
            float movementSpeed = chaseSpeed* Time.deltaTime;

            transform.LookAt(new Vector3(player.transform.position.x, 0, player.transform.position.z));
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(player.transform.position.x, 0, player.transform.position.z), movementSpeed * footballCompetition.SlowMotionRate);
            chaseSpeed += Time.deltaTime * speedIncreaseRate;

            switch (_enemyStatus)
            {
                case EnemyStatus.Chase:
                    // If the player has already been hit, the chase is dropped at once and the
                    // enemy returns to patrol.
                    if (!footballCompetition.BeingHit) chaseEnable = true;
                    else
                    {
                        isPatrol = true;
                        chaseEnable = false;
                        transform.LookAt(playerPosition);
                    }

                    if (!footballCompetition.BeingHit && !tackleEnable && chaseEnable)
                    {
                        GetComponent<Character.CharacterAnimator>().PlayAnimation("SoccerRun");
                        chaseTimer -= Time.deltaTime;

                        // Closeness is measured to the competition object rather than to player.
                        // If that comes first, a tackle starts; if the 1 s chaseTimer runs out
                        // first, the chase ends and the sideways animation resumes.
                        if (Vector3.Distance(transform.position, footballCompetition.transform.position) < 3f)
                        {
                            tackleEnable = true;
                            slidingSound = true;

                        }
                        else if (chaseTimer <= 0f)
                        {
                            chaseEnable = false;
                            GetComponent<Character.CharacterAnimator>().PlayAnimation("SoccerMoveLeft");
                            chaseTimer = 1f;
                        }
                    }

                    yield break;

                case EnemyStatus.Tackle:
                    GetComponent<Character.CharacterAnimator>().PlayAnimation("SoccerTackle");
                    // The 0.5 s wait lets the tackle animation play before the outcome is checked.
                    yield return new WaitForSeconds(0.5f);
                    GetComponent<Character.CharacterAnimator>().PlayAnimation("SoccerRun");

                    // If the tackle hit, the player's control is locked and the enemy switches to
                    // following the ball at a reset low speed. Otherwise it drops back to patrol.
                    if (footballCompetition.BeingHit)
                    {
                        footballCompetition.ControlLocked = true;
                        chaseEnable = false;
                        speed = 0.5f;
                        tackleEnable = false;
                        followBall = true;
                    }
                    else
                    {
                        chaseEnable = false;
                        tackleEnable = false;
                        isPatrol = true;
                    }

                    break;

            }
        }

        /// --------------------------------------- ON TRIGGER CHECK ENTER -------------------------------- //
        void OnTriggerEnter(Collider other)
        {
            // Matching is by object name, so only the collider named "MINIGAME MANAGER" starts a
            // chase.
            switch (other.name)
            {
                case "MINIGAME MANAGER":
                    chaseEnable = true;
                    break;
            }
        }

        /// ---------------------------------------ON TRIGGER CHECK EXIT -------------------------------- //
        void OnTriggerExit(Collider other)
        {
            switch (other.name)
            {
                case "MINIGAME MANAGER":
                    // Leaving the trigger ends the chase and refills the timer, so the next entry
                    // gets a full second.
                    chaseTimer = 1f;
                
                    chaseEnable = false;
                    break;
            }
        }
    }
}
