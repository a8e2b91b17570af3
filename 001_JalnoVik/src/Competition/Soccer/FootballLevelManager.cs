/*
 * Builds and clears the enemy layouts of a soccer stage from a fixed table of placements.
 * GenerateLevels raises levelIndex, picks a random variant from 1 to 3, starts ClearEnemy to
 * remove the current enemies, and then calls GenerateLevel. GenerateLevel's nested switch passes
 * each placement to InstantiateEnemy or InstantiateCustom. Those two clone enemyPrefab, run the
 * rotate, direction, optional patrol-length and collision handlers on the clone, and then parent
 * it under levelContainer. That container's children are the only enemy roster StopEnemy and
 * ClearEnemy read. The isGenerate flag is set on entry and cleared three seconds after a clear, so
 * GenerateLevels ignores repeat calls made in between.
 */
using System.Collections;
using UnityEngine;

namespace JalnoVik.Competition.Soccer
{
    /// <summary>
    /// Every spawned enemy becomes a direct child of levelContainer, so the container's child list
    /// is the whole enemy roster. Anything else parented there must also carry a FootballEnemy
    /// component, because StopEnemy reads that component from every child without checking for it.
    /// </summary>
    public class FootballLevelManager : MonoBehaviour
    {
        [Header("Object Reference")]
        public GameObject enemyPrefab;
        /// <summary>
        /// Template cloned once per enemy by EnemyCollisionHandler and attached as a child of that
        /// enemy. Destroying the enemy in ClearEnemy therefore takes its radar with it.
        /// </summary>
        public GameObject enemyRadar;

        [Header("UI Reference")]
        public GameObject levelContainer;

        /// <summary>
        /// Number of the level last generated. GenerateLevels increments it before use, so with the
        /// default of 1 the first call builds level 2. Level 1 is reached only by setting this to 0
        /// first or by calling GenerateLevel directly. Values of 11 or more match no table entry.
        /// </summary>
        [SerializeField] private int levelIndex = 1;

        private GameState currentState;
        /// <summary>
        /// Lock for GenerateLevels. It is set as soon as a generation starts and cleared only at
        /// the end of ClearEnemy, three seconds of scaled time later.
        /// </summary>
        private bool isGenerate;
        /// <summary>
        /// Scratch value shared across calls of EnemyRotateHandler. Because it is a field and not a
        /// local, an EnemyRotate value outside the four handled cases reuses the yaw chosen for the
        /// previous enemy.
        /// </summary>
        private float enemyRotationY;
        /// <summary>
        /// Scratch value shared across calls of EnemyDirectionHandler. As with enemyRotationY, an
        /// EnemyDirection value outside Normal and Reverse leaves the previous enemy's value in
        /// place.
        /// </summary>
        private int direction;

        /// <summary>
        /// Plain accessor with no range check. Writing n here makes the next GenerateLevels call
        /// build level n + 1.
        /// </summary>
        public int LevelIndex { get { return levelIndex; } set { levelIndex = value; } }
        
        /// <summary>
        /// Advances to the next level and replaces the current enemies with a random variant of it.
        /// Calls that arrive while isGenerate is still set do nothing, including the levelIndex
        /// increment, so a burst of calls advances the level only once.
        /// </summary>
        public void GenerateLevels()
        {
            // A second call within the three-second window returns here before touching levelIndex
            // or the container.
            if (isGenerate)
            {
                return;
            }

            // The flag is raised before any other work, so nothing this method starts can pass the
            // guard above again until ClearEnemy clears it.
            isGenerate = true;

            // Incremented before GenerateLevel reads it. For example, levelIndex 4 becomes 5 and
            // level 5 is built. Nothing caps it, so after level 10 every call builds an empty
            // layout.
            levelIndex++;
            
            // StartCoroutine runs ClearEnemy at once up to its first yield, so its destroy loop
            // has already gone over the old children before GenerateLevel below adds new ones. The
            // new enemies are therefore not caught by it. Unity defers Destroy to the end of the
            // frame, so old and new enemies share levelContainer until then.
            StartCoroutine(ClearEnemy());

            // Random.Range with int arguments excludes the upper bound, so the variant is 1, 2 or
            // 3, matching the three inner cases every level defines.
            GenerateLevel(levelIndex, Random.Range(1, 4));
        }

        /// <summary>
        /// Disables the FootballEnemy behaviour on each child, so Unity stops calling its per-frame
        /// event methods. The objects, their colliders and their radar children stay in the scene
        /// and in levelContainer.
        /// </summary>
        public void StopEnemy()
        {
            for (int child = 0; child < levelContainer.transform.childCount; child++)
            {
                // Assumes every child has a FootballEnemy. A child without one makes GetComponent
                // return null and the assignment throws, which stops the loop partway.
                levelContainer.transform.GetChild(child).GetComponent<FootballEnemy>().enabled = false;
            }
        }

        /// <summary>
        /// Removes all enemies without changing levelIndex. Because it reuses ClearEnemy, it also
        /// clears isGenerate three seconds later, whether or not a generation had set it.
        /// </summary>
        public void DestroyEnemy()
        {
            StartCoroutine(ClearEnemy());
        }
        
        /// <summary>
        /// Destroys every current enemy, then waits three seconds before clearing isGenerate. That
        /// wait is the cooldown GenerateLevels relies on between levels.
        /// </summary>
        IEnumerator ClearEnemy ()
        {
            // Looping by index while destroying is sound here. Destroy only schedules removal
            // until after the current update, so childCount and the child indices stay the same
            // for the whole loop.
            for (int child = 0; child < levelContainer.transform.childCount; child++)
            {
                Destroy(levelContainer.transform.GetChild(child).gameObject);
            }
            // WaitForSeconds counts scaled time. With Time.timeScale at 0 the coroutine does not
            // resume, and isGenerate stays set until time runs again.
            yield return new WaitForSeconds(3f);
            // Only after this line can GenerateLevels build another level.
            isGenerate = false;
        }

        /// <summary>
        /// Builds one enemy from a table entry using the prefab's own patrol length.
        /// InstantiateCustom is the variant that also sets Length.
        /// </summary>
        void InstantiateEnemy(EnemyType _enemyType, Vector3 EnemyPosition, EnemyRotate _enemyRotate, EnemyDirection _enemyDirection)
        {
            // Instantiate is called without a parent, so the clone starts at the scene root and is
            // moved under levelContainer as the last step.
            GameObject enemyObject = Instantiate(enemyPrefab);

            // The type is written onto the FootballEnemy before the handlers run.
            // EnemyCollisionHandler receives the same value as an argument and sizes the collider
            // and radar from it.
            enemyObject.GetComponent<FootballEnemy>().enemyType = _enemyType;
            // Written as a world position. The later assignment to transform.parent keeps world
            // position, so table coordinates are world coordinates and not offsets from
            // levelContainer.
            enemyObject.transform.position = EnemyPosition;

            // Every enemy gets the same name, so names cannot tell enemies apart in the hierarchy.
            enemyObject.name = "Enemy";

            EnemyRotateHandler(_enemyRotate, enemyObject);
            EnemyDirectionHandler(_enemyDirection, enemyObject);
            // Runs after the position is set because it copies the enemy's current x and z to
            // place the radar under it.
            EnemyCollisionHandler(_enemyType, enemyObject);

            // Parenting comes last, and from here on the enemy is visible to StopEnemy and
            // ClearEnemy.
            enemyObject.transform.parent = levelContainer.transform;
        }

        /// <summary>
        /// Same steps as InstantiateEnemy, with one extra step that writes _enemyLength into the
        /// FootballEnemy's Length. The tables pass lengths of 20, -20, -15, -6, 10 and 15.
        /// </summary>
        void InstantiateCustom(EnemyType _enemyType, Vector3 EnemyPosition, EnemyRotate _enemyRotate, EnemyDirection _enemyDirection, float _enemyLength)
        {
            GameObject enemyObject = Instantiate(enemyPrefab);

            enemyObject.GetComponent<FootballEnemy>().enemyType = _enemyType;
            enemyObject.name = "Enemy";
            enemyObject.transform.position = EnemyPosition;

            // Facing and direction are applied exactly as in InstantiateEnemy, so custom enemies
            // follow the same yaw and sign rules.
            EnemyRotateHandler(_enemyRotate, enemyObject);
            EnemyDirectionHandler(_enemyDirection, enemyObject);
            // This is the only step that differs from InstantiateEnemy. It overrides whatever
            // Length the prefab holds.
            EnemyPatrolLengthHandler(_enemyLength, enemyObject);
            EnemyCollisionHandler(_enemyType, enemyObject);

            enemyObject.transform.parent = levelContainer.transform;
        }

        /// <summary>
        /// Turns a facing into a yaw angle: Left is -90, Right is 90, Front is 180 and Back is 0
        /// degrees about the world Y axis.
        /// </summary>
        void EnemyRotateHandler(EnemyRotate enemyRotates, GameObject enemyGameObject)
        {
            switch (enemyRotates)
            {
                case EnemyRotate.Left:
                    enemyRotationY = -90;
                    break;
                case EnemyRotate.Right:
                    enemyRotationY = 90;
                    break;
                case EnemyRotate.Front:
                    enemyRotationY = 180;
                    break;
                case EnemyRotate.Back:
                    enemyRotationY = 0;
                    break;
            }

            // Only the Y angle is chosen here. The X and Z arguments are read from the transform's
            // current rotation.
            enemyGameObject.transform.eulerAngles = new Vector3(enemyGameObject.transform.rotation.x, enemyRotationY, enemyGameObject.transform.rotation.z);
        }

        /// <summary>
        /// Copies the length as given, sign included. The tables pair negative lengths mostly with
        /// Front/Reverse or Normal Patrol entries, for example -15 for the Patrol trios on row z 0.
        /// </summary>
        void EnemyPatrolLengthHandler(float patrolLength, GameObject enemyGameObject)
        {
            enemyGameObject.GetComponent<FootballEnemy>().Length = patrolLength;
        }

        /// <summary>
        /// Turns a direction into a sign: Normal gives +1 and Reverse gives -1. The value is stored
        /// on the enemy's FootballEnemy as Direction.
        /// </summary>
        void EnemyDirectionHandler(EnemyDirection enemyDirections, GameObject enemyGameObject)
        {
            switch (enemyDirections)
            {
                case EnemyDirection.Normal:
                    direction = 1;
                    break;
                case EnemyDirection.Reverse:
                    direction = -1;
                    break;
            }

            // Written after the switch, so the enemy receives whatever direction holds at this
            // point, including a stale value from an earlier call.
            enemyGameObject.GetComponent<FootballEnemy>().Direction = direction;
        }

        /// <summary>
        /// Gives an enemy its detection footprint. It attaches a radar clone under the enemy and
        /// sizes both the enemy's BoxCollider and the radar from one per-type length.
        /// </summary>
        void EnemyCollisionHandler(EnemyType enemyType, GameObject enemyGameObject)
        {
            // Stays 0 for an EnemyType not listed below. Such an enemy gets a collider with no
            // width or depth and a radar scaled to 0 on X and Y.
            float selectlength = 0;

            // A new radar is created for every enemy, even when the same type repeats, so a
            // 14-enemy layout creates 14 radar objects.
            GameObject enemyRadarObject = Instantiate(enemyRadar);

            enemyRadarObject.name = "Area Collider";
            // The radar sits just below the enemy at a fixed height of -0.1, independent of the
            // enemy's own y. Every table entry uses y 0.
            enemyRadarObject.transform.position = new Vector3(enemyGameObject.transform.position.x, -0.1f, enemyGameObject.transform.position.z);
            // Parented before its scale is set, so the scale assigned below is relative to the
            // enemy's own scale.
            enemyRadarObject.transform.parent = enemyGameObject.transform;

            // Stay gets 7, the three patrol kinds get 6, and Circle and ReverseCircle get 8.
            switch (enemyType)
            {
                case EnemyType.Stay:
                    selectlength = 7;
                    break;
                case EnemyType.Patrol:
                    selectlength = 6;
                    break;
                case EnemyType.HalfPatrol:
                    selectlength = 6;
                    break;
                case EnemyType.VerticalPatrol:
                    selectlength = 6;
                    break;
                case EnemyType.Circle:
                    selectlength = 8;
                    break;
                case EnemyType.ReverseCircle:
                    selectlength = 8;
                    break;
            }

            // The collider is a flat square of selectlength by selectlength with a height of 0.1.
            // For example, a Stay enemy gets 7 by 0.1 by 7.
            enemyGameObject.GetComponent<BoxCollider>().size = new Vector3(selectlength, 0.1f, selectlength);
            // selectlength is a float, so this is float division: Stay gives 7/15, about 0.467;
            // the patrol kinds give 6/15 = 0.4; the circle kinds give 8/15, about 0.533. The Z
            // scale stays at 1.
            enemyRadarObject.transform.localScale = new Vector3(selectlength / 15, selectlength / 15, 1);
        }

        /// <summary>
        /// Places every enemy of one level and variant. It is public and has no guard or clearing
        /// of its own, so a direct call adds to whatever enemies already exist and ignores
        /// isGenerate. Table x values run from 4 to 41 and z values from -140 to 12.5, mostly on
        /// rows 25 units apart, all at y 0.
        /// </summary>
        public void GenerateLevel(int levelSelect, int levelVariant)
        {
            // Levels 1 to 10 are defined. Any other levelSelect falls through with nothing
            // spawned, and only the log line runs.
            switch (levelSelect)
            {
                // Level 1. GenerateLevels reaches it only when levelIndex was set to 0 beforehand.
                // Each variant places four enemies on rows from z -100 to z -25, all through
                // InstantiateEnemy, so none gets a custom patrol length.
                case 1:
                    // Variant values outside 1 to 3 match nothing and leave the level empty.
                    // GenerateLevels never produces such a value, but direct callers can.
                    switch (levelVariant)
                    {
                        // Two Patrol and two Stay enemies, alternating by row. Both Patrol enemies
                        // face Front (yaw 180) but move in opposite directions: the one at x 38
                        // has Direction -1 and the one at x 7 has +1.
                        case 1:

                            //Patrol, 38, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 20, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(20, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 7, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 20, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(20, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Three Stay enemies and one Patrol. The Stay enemies at x 5 and x 35
                        // share row z -25, and the Patrol at x 38 is the only moving enemy,
                        // starting with Direction -1.
                        case 2:

                            //Stay, 20, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(20, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 38, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // First use of VerticalPatrol. The two at x 17 and x 27 face Back, giving
                        // yaw 0, and run with Direction +1. Like every patrol kind they get a 6 by
                        // 6 collider and a radar scale of 0.4.
                        case 3:

                            //Stay, 35, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 17, -75, Back, Normal
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(17, 0, -75), EnemyRotate.Back, EnemyDirection.Normal);

                            //VerticalPatrol, 27, -50, Back, Normal
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(27, 0, -50), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 5, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                    }

                    break;

                // Level 2, the first level GenerateLevels builds with the default levelIndex of 1.
                // Each variant has six enemies: four HalfPatrol on rows z -100 to -25 and a pair
                // of Stay enemies on row z 0.
                case 2:
                    switch (levelVariant)
                    {
                        // All four HalfPatrol sit at x 23 and alternate Direction -1, +1, -1, +1
                        // from z -100 down to z -25. The Stay pair at x 5 and x 15 fills the z 0
                        // row.
                        case 1:

                            //HalfPatrol, 23, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //HalfPatrol, 23, -75, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 23, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);
                            
                            //HalfPatrol, 23, -25, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // HalfPatrol start positions move between x 5, 38 and 23. The two at z -75
                        // and z -50 run Reverse with Direction -1, and the Stay pair is the same
                        // as in variant 1.
                        case 2:

                            //HalfPatrol, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 38, -75, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(38, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse);

                            //HalfPatrol, 23, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //HalfPatrol, 23, -25, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Three HalfPatrol run Normal and only the one at z -25 runs Reverse. The
                        // Stay pair moves right to x 25 and x 35.
                        case 3:

                            //HalfPatrol, 23, -100, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 5, -75, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(5, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 23, -50, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 23, -25, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, -25), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 25, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                    }

                    break;

                // Level 3 uses eight enemies per variant on three rows, z -100, -50 and 0, and is
                // made mostly of Stay enemies.
                case 3:
                    switch (levelVariant)
                    {
                        // Seven Stay enemies plus one HalfPatrol at x 23 on row z 0, which moves
                        // with Direction +1.
                        case 1:

                            //Stay, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);
                            
                            //Stay, 15, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 23, 0, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(23, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // All eight enemies are Stay, so this layout has no patrol or circle
                        // movers. Each gets a 7 by 7 collider, and the rows hold two, three and
                        // three enemies.
                        case 2:
                            //Stay, 25, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Seven Stay enemies and one HalfPatrol at x 30 on row z -50, running
                        // Reverse next to the Stay at x 35.
                        case 3:

                            //Stay, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 30, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(30, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                    }

                    break;

                // Level 4 adds a fifth row at z -125 and is the first level with more than eight
                // enemies.
                case 4:

                    switch (levelVariant)
                    {
                        // Eleven enemies. The Patrol pair at x 41 and x 34 on row z -50 both run
                        // Reverse. HalfPatrol enemies appear at z -100 running Reverse and at z
                        // -25 running Normal, and Stay enemies hold x 5 and x 35 on several rows.
                        case 1:

                            //Stay, 5, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 30, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(30, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 41, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(41, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 34, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(34, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 13, -25, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(13, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 20, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(20, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;
                        // Fourteen enemies. Stay enemies line x 5 and x 35 on every row from z
                        // -125 to z -25, one more Stay stands at x 25 on z 0, and three
                        // VerticalPatrol fill the middle. The one at x 27, z -50 faces Front and
                        // runs Reverse, the opposite of its Back, Normal neighbour at x 17.
                        case 2:
                            //Stay, 5, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 17, -125, Back, Normal
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(17, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 17, -50, Back, Normal
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(17, 0, -50), EnemyRotate.Back, EnemyDirection.Normal);

                            //VerticalPatrol, 27, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(27, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Eleven enemies. Stay enemies near the edges alternate with HalfPatrol
                        // enemies that run Reverse at x 30 and Normal at x 20.
                        case 3:

                            //Stay, 23, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(23, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 30, -75, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(30, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 20, -50, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(20, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 30, -25, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(30, 0, -25), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 20, 0, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(20, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                    }

                    break;

                // Level 5 brings in Circle enemies, which get the largest footprint in
                // EnemyCollisionHandler: an 8 by 8 collider and a radar scale of 8/15, about
                // 0.533.
                case 5:
                    switch (levelVariant)
                    {
                        // Six Circle enemies, one per row from z -125 to z 0. They alternate
                        // between Back with Direction +1 (yaw 0) and Front with Direction -1 (yaw
                        // 180).
                        case 1:

                            //Circle, 26, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(26, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 20, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(20, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Circle, 5, -75, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(5, 0, -75), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 41, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(41, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Circle, 26, -25, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(26, 0, -25), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 20, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(20, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            break;

                        // Nine enemies, including the first calls to InstantiateCustom. The two
                        // VerticalPatrol on row z -50 get patrol lengths 20 and -20: the positive
                        // one faces Back and runs Normal, and the negative one faces Front and
                        // runs Reverse.
                        case 2:
                            //Circle, 14, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(14, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 30, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(30, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //VerticalPatrol, 7, -50, Back, Normal, 20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(7, 0,  -50), EnemyRotate.Back, EnemyDirection.Normal, 20);

                            //VerticalPatrol, 37, -50, Front, Reverse, -20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(37, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse, -20);

                            //Stay, 35, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 30, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(30, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 35, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Nine enemies: six HalfPatrol, all running Normal, in two columns at x 26
                        // and x 4, plus three Circle enemies.
                        case 3:
                            //Circle, 5, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(5, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //HalfPatrol, 26, -125, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(26, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 26, -100, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(26, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 4, -75, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(4, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 4, -50, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(4, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 40, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(40, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //HalfPatrol, 26, -25, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(26, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 26, 0, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(26, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 20, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(20, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            break;

                    }

                    break;

                // Level 6 is built mainly from Patrol enemies, six to eight per variant.
                case 6:
                    switch (levelVariant)
                    {
                        // Six Patrol enemies, one per row. The two at x 38 run Reverse, and the
                        // four near the left edge, at x 12 and x 6, run Normal.
                        case 1:

                            //Patrol, 38, -125, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -125), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 12, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(12, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 6, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(6, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 38, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 12, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(12, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 6, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(6, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Six Patrol enemies. The Normal ones at x 4 and x 11 sit on the outer
                        // rows, around the two Reverse enemies at x 38 on rows z -75 and z -50.
                        case 2:
                            //Patrol, 4, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(4, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 11, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(11, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 38, -75, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 38, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 11, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(11, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 4, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(4, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Eight enemies. Four Patrol fill the upper rows, running Reverse at x 38
                        // and Normal at x 7. The last two rows each hold a Stay at x 5 and a
                        // HalfPatrol at x 19.
                        case 3:
                            //Patrol, 38, -125, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -125), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 38, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(38, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 7, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 7, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 19, -25, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(19, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 19, 0, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(19, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                    }

                    break;

                // Level 7 mixes every enemy kind except ReverseCircle, with ten to twelve enemies
                // per variant.
                case 7:
                    switch (levelVariant)
                    {
                        // Twelve enemies. Stay pairs hold the corners of rows z -125 and z 0.
                        // Between them, Circle and VerticalPatrol enemies alternate between Back
                        // with +1 and Front with -1.
                        case 1:

                            //Stay, 5, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 14, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(14, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //VerticalPatrol, 7, -100, Back, Normal
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(7, 0, -100), EnemyRotate.Back, EnemyDirection.Normal);

                            //VerticalPatrol, 38, -75, Front, Reverse
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(38, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Circle, 15, -75, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(15, 0, -75), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 30, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(30, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //VerticalPatrol, 38, -50, Back, Normal
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(38, 0, -50), EnemyRotate.Back, EnemyDirection.Normal);

                            //VerticalPatrol, 7, -25, Front, Reverse
                            InstantiateEnemy(EnemyType.VerticalPatrol, new Vector3(7, 0, -25), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Circle, 15, -25, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(15, 0, -25), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Twelve enemies. The VerticalPatrol at x 15, z 0 is built by
                        // InstantiateCustom with length -20, and both HalfPatrol enemies run
                        // Reverse.
                        case 2:
                            //Stay, 5, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 15, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(15, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 30, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(30, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 40, -75, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(40, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 25, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 20, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(20, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 15, 0, Front, Reverse, -20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse, -20);

                            //Circle, 25, -25, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(25, 0, -25), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 40, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(40, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            break;

                        // Ten enemies. Two VerticalPatrol come from InstantiateCustom with length
                        // 20. The one at z -40 breaks the 25-unit row spacing used by the other
                        // placements in this variant.
                        case 3:

                            //Circle, 25, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(25, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //VerticalPatrol, 15, -125, Back, Normal, 20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(15, 0, -125), EnemyRotate.Back, EnemyDirection.Normal, 20);

                            //Stay, 5, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 40, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(40, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Circle, 5, -75, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(5, 0, -75), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 25, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 5, -40, Back, Normal, 20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(5, 0, -40), EnemyRotate.Back, EnemyDirection.Normal, 20);

                            //Circle, 40, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(40, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Stay, 15, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                    }

                    break;

                // Level 8 uses only Patrol and HalfPatrol enemies, mostly placed in pairs on the
                // same row.
                case 8:
                    switch (levelVariant)
                    {
                        // Ten Patrol enemies in five pairs. The pair at x 41 and x 34 runs Reverse
                        // on rows z -100, -50 and 0, and the pair at x 5 and x 12 runs Normal on
                        // rows z -75 and -25.
                        case 1:

                            //Patrol, 41, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(41, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 34, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(34, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 5, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(5, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 12, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(12, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 41, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(41, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 34, -50, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(34, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 5, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(5, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 12, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(12, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 41, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(41, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 34, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(34, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            break;

                        // Ten enemies. Normal Patrol pairs at x 4 and x 11 sit on rows z -100, -50
                        // and 0, alternating with Reverse HalfPatrol pairs at x 19 and x 41 on
                        // rows z -75 and -25.
                        case 2:
                            //Patrol, 4, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(4, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 11, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(11, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 19, -75, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(19, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse);

                            //HalfPatrol, 41, -75, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(41, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 4, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(4, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 11, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(11, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 19, -25, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(19, 0, -25), EnemyRotate.Front, EnemyDirection.Reverse);

                            //HalfPatrol, 41, -25, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(41, 0, -25), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 4, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(4, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 11, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(11, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Eight enemies: a column of four Normal Patrol at x 7 from z -100 to z
                        // -25, with a HalfPatrol pair at each end. Each pair has one Reverse and
                        // one Normal enemy.
                        case 3:
                            //HalfPatrol, 20, -125, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(20, 0, -125), EnemyRotate.Front, EnemyDirection.Reverse);

                            //HalfPatrol, 26, -125, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(26, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 7, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 7, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 7, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 7, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 5, 0, Front, Normal
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 41, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(41, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            break;

                    }

                    break;

                // Level 9 uses eleven to fourteen enemies. Two of its variants use off-row or
                // custom-length placements.
                case 9:
                    switch (levelVariant)
                    {
                        // Eleven enemies, all through InstantiateEnemy: seven Stay, three Circle
                        // and one Patrol at x 7.
                        case 1:

                            //Stay, 25, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 5, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(5, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 20, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(20, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 7, -75, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(7, 0, -75), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 30, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(30, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 5, -25, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(5, 0, -25), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 25, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, 0, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, 0), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Fourteen enemies. Seven Patrol come from InstantiateCustom: two rows of
                        // three at x 5, 15 and 25 with length -15, one at z -125 and one at z 0.
                        // The seventh, at x 40, z -75, runs Reverse with length -6.
                        case 2:
                            //Patrol, 5, -125, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(5, 0, -125), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 15, -125, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(15, 0, -125), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 25, -125, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(25, 0, -125), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Stay, 25, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //HalfPatrol, 20, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.HalfPatrol, new Vector3(20, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 40, -75, Front, Reverse, -6
                            InstantiateCustom(EnemyType.Patrol, new Vector3(40, 0, -75), EnemyRotate.Front, EnemyDirection.Reverse, -6);

                            //Stay, 5, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 25, -50, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(25, 0, -50), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 40, -25, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(40, 0, -25), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Patrol, 5, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 15, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 25, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            break;

                        // Twelve enemies. Three Stay enemies sit at z -87.5, between the usual
                        // rows, written as a float literal. The z 0 row repeats the custom Patrol
                        // trio with length -15 from variant 2.
                        case 3:
                            //Stay, 5, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, -87.5, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -87.5f), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 25, -87.5f, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -87.5f), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -87.5f, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -87.5f), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 15, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //Circle, 25, -50, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(25, 0, -50), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 5, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            //Patrol, 5, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 15, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 25, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            break;

                    }

                    break;

                // Level 10 is the highest number GenerateLevel handles. Once levelIndex passes 10,
                // GenerateLevels still clears and logs, but this switch places nothing.
                case 10:
                    switch (levelVariant)
                    {
                        // Ten enemies, five of them VerticalPatrol from InstantiateCustom. Their
                        // length sign follows facing: Back with Normal gets 20, and Front with
                        // Reverse gets -20. The Stay at z 12.5 is the only placement in the table
                        // with a positive z.
                        case 1:

                            //Stay, 15, -125, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -125), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 7, -110, Back, Normal, 20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(7, 0, -110), EnemyRotate.Back, EnemyDirection.Normal, 20);

                            //Stay, 25, -112.5, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(25, 0, -112.5f), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 35, -112.5, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(35, 0, -112.5f), EnemyRotate.Front, EnemyDirection.Normal);

                            //Stay, 5, -50, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -50), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 18, -50, Front, Reverse, -20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(18, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse, -20);

                            //VerticalPatrol, 28, -50, Front, Reverse, -20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(28, 0, -50), EnemyRotate.Front, EnemyDirection.Reverse, -20);

                            //VerticalPatrol, 18, -25, Back, Normal, 20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(18, 0, -25), EnemyRotate.Back, EnemyDirection.Normal, 20);

                            //VerticalPatrol, 28, 0, Front, Reverse, -20
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(28, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse, -20);

                            //Stay, 5, 12.5f, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, 12.5f), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                        // Twelve enemies, including the first ReverseCircle enemies, six of them.
                        // Each is paired with a sideways facing: Left (yaw -90) with Direction -1,
                        // or Right (yaw 90) with +1. The six Circle enemies keep the Back/Normal
                        // and Front/Reverse pairing used elsewhere.
                        case 2:
                            //Circle, 5, -125, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(5, 0, -125), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 20, -100, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(20, 0, -100), EnemyRotate.Front, EnemyDirection.Reverse);

                            //ReverseCircle, 40, -100, Left, Reverse
                            InstantiateEnemy(EnemyType.ReverseCircle, new Vector3(40, 0, -100), EnemyRotate.Left, EnemyDirection.Reverse);

                            //ReverseCircle, 25, -125, Right, Normal
                            InstantiateEnemy(EnemyType.ReverseCircle, new Vector3(25, 0, -125), EnemyRotate.Right, EnemyDirection.Normal);

                            //ReverseCircle, 20, -50, Left, Reverse
                            InstantiateEnemy(EnemyType.ReverseCircle, new Vector3(20, 0, -50), EnemyRotate.Left, EnemyDirection.Reverse);

                            //ReverseCircle, 5, -75, Right, Normal
                            InstantiateEnemy(EnemyType.ReverseCircle, new Vector3(5, 0, -75), EnemyRotate.Right, EnemyDirection.Normal);

                            //ReverseCircle, 40, -50, Left, Reverse
                            InstantiateEnemy(EnemyType.ReverseCircle, new Vector3(40, 0, -50), EnemyRotate.Left, EnemyDirection.Reverse);

                            //ReverseCircle, 25, -75, Right, Normal
                            InstantiateEnemy(EnemyType.ReverseCircle, new Vector3(25, 0, -75), EnemyRotate.Right, EnemyDirection.Normal);

                            //Circle, 5, -25, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(5, 0, -25), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 20, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(20, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            //Circle, 25, -25, Back, Normal
                            InstantiateEnemy(EnemyType.Circle, new Vector3(25, 0, -25), EnemyRotate.Back, EnemyDirection.Normal);

                            //Circle, 40, 0, Front, Reverse
                            InstantiateEnemy(EnemyType.Circle, new Vector3(40, 0, 0), EnemyRotate.Front, EnemyDirection.Reverse);

                            break;

                        // Twelve enemies over the widest z range in the table, -140 to 0. The two
                        // Stay enemies on row z -140 face Back (yaw 0), unlike every other Stay in
                        // the table. Custom lengths are 10 for the Reverse Patrol pair, 15 for the
                        // VerticalPatrol pair and -15 for the z 0 trio. The Patrol at x 8, z -25
                        // keeps the prefab's own Length.
                        case 3:

                            //Stay, 5, -140, Back, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(5, 0, -140), EnemyRotate.Back, EnemyDirection.Normal);

                            //Stay, 37, -140, Back, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(37, 0, -140), EnemyRotate.Back, EnemyDirection.Normal);

                            //Patrol, 40, -125, Front, Reverse, 10
                            InstantiateCustom(EnemyType.Patrol, new Vector3(40, 0, -125), EnemyRotate.Front, EnemyDirection.Reverse, 10);

                            //Patrol, 30, -125, Front, Reverse, 10
                            InstantiateCustom(EnemyType.Patrol, new Vector3(30, 0, -125), EnemyRotate.Front, EnemyDirection.Reverse, 10);

                            //Stay, 15, -100, Front, Normal
                            InstantiateEnemy(EnemyType.Stay, new Vector3(15, 0, -100), EnemyRotate.Front, EnemyDirection.Normal);

                            //VerticalPatrol, 7, -75, Back, Normal, 15
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(7, 0, -75), EnemyRotate.Back, EnemyDirection.Normal, 15);

                            //VerticalPatrol, 17, -75, Back, Normal, 15
                            InstantiateCustom(EnemyType.VerticalPatrol, new Vector3(17, 0, -75), EnemyRotate.Back, EnemyDirection.Normal, 15);

                            //ReverseCircle, 40, -75, Left, Reverse
                            InstantiateEnemy(EnemyType.ReverseCircle, new Vector3(40, 0, -75), EnemyRotate.Left, EnemyDirection.Reverse);

                            //Patrol, 5, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(5, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 15, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(15, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 25, 0, Front, Normal, -15
                            InstantiateCustom(EnemyType.Patrol, new Vector3(25, 0, 0), EnemyRotate.Front, EnemyDirection.Normal, -15);

                            //Patrol, 8, -25, Front, Normal
                            InstantiateEnemy(EnemyType.Patrol, new Vector3(8, 0, -25), EnemyRotate.Front, EnemyDirection.Normal);

                            break;

                    }

                    break;
            }

            // Runs on every call, including calls whose level or variant matched no case, so the
            // console shows the requested pair even when nothing was spawned.
            Debug.Log("Level : " + levelSelect + " Type : " + levelVariant);
        }
    }
}
