/*
 * Spawns the river obstacles in four fixed waves. Each obstacle has a hard-coded z along the
 * course and a random x inside a narrow band. Start builds wave 0 at once, then the SpawnWave
 * coroutine waits spawnDelay seconds, advances the shared waveIndex, builds that wave and restarts
 * itself until waveIndex reaches maxWave. GenerateWave holds the layout table for every wave and
 * passes each entry to InstantiateObstacle, which creates the prefab and names, places, scales and
 * parents it under levelContainer. RowingScoreManager and RowingTrigger match the log and stone
 * names set here as plain strings.
 */
using System.Collections;
using UnityEngine;

namespace JalnoVik.Competition.Rowing
{
    public class RowingLevelManager : MonoBehaviour
    {
        public GameObject levelContainer;
        public GameObject logPrefab;
        public GameObject stonePrefab;
        public GameObject whirlpoolPrefab;
        private Type obstacleType;
        /// <summary>
        /// Starts at 0 and is shared by Start and SpawnWave. It is both the wave counter and the
        /// argument given to GenerateWave.
        /// </summary>
        private int waveIndex;
        /// <summary>
        /// Seconds between one wave and the next. With the defaults, the last wave appears 3 × 3 =
        /// 9 s after Start.
        /// </summary>
        private float spawnDelay = 3f;
        /// <summary>
        /// The index of the last wave built. With 3, waves 0 through 3 are generated, four in
        /// total.
        /// </summary>
        private int maxWave = 3;

        private void Start()
        {
            GenerateWave(waveIndex);
            // Wave 0 is built synchronously, so its obstacles exist from the first frame. The
            // coroutine only handles waves 1 onward.
            StartCoroutine(SpawnWave());
        }
        private IEnumerator SpawnWave()
        {
            // The check comes before the delay. With waveIndex 2, the coroutine waits, builds wave
            // 3 and starts a new instance, which sees 3 < 3 as false and ends without waiting.
            if (waveIndex < maxWave)
            {
                yield return new WaitForSeconds(spawnDelay);
                waveIndex++;
                GenerateWave(waveIndex);
                // Each instance ends right after starting the next, so only one pending wait
                // exists at a time.
                StartCoroutine(SpawnWave());
            }
        }
        /// <summary>
        /// Creates one obstacle at world (xPosition, y, zPosition), with y fixed per type: 0 for
        /// logs, 0.1 for stones and whirlpools. A type value outside the three cases creates
        /// nothing.
        /// </summary>
        private void InstantiateObstacle(Type type, float xPosition, float zPosition)
        {
            switch (type)
            {
                case Type.Log:
                    GameObject _LogObject = Instantiate(logPrefab);
                    // RowingScoreManager.PopupScore and RowingTrigger compare against this name as
                    // a string, so renaming it changes scoring and cleanup.
                    _LogObject.name = "KayakWood";
                    _LogObject.transform.position = new Vector3(xPosition, 0f, zPosition);
                    // A random yaw in [-45, 45] degrees makes each log lie at a different angle
                    // across the water.
                    _LogObject.transform.localEulerAngles = new Vector3(0f, Random.Range(-45f, 45f), 0f);
                    _LogObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    // Assigning transform.parent keeps the world position, so the world
                    // coordinates set above stay where they are inside levelContainer.
                    _LogObject.transform.parent = levelContainer.transform;
                    break;

                case Type.Stone:
                    GameObject _StoneObject = Instantiate(stonePrefab);
                    _StoneObject.name = "KayakStone";
                    _StoneObject.transform.position = new Vector3(xPosition, 0.1f, zPosition);
                    _StoneObject.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
                    _StoneObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    _StoneObject.transform.parent = levelContainer.transform;
                    break;

                case Type.Whirlpool:
                    GameObject _WhirlpoolObject = Instantiate(whirlpoolPrefab);
                    _WhirlpoolObject.name = "KayakWhirlpool";
                    // The whirlpool has no rotation and unit scale, unlike the half-scale log and
                    // stone.
                    _WhirlpoolObject.transform.position = new Vector3(xPosition, 0.1f, zPosition);
                    _WhirlpoolObject.transform.localEulerAngles = Vector3.zero;
                    _WhirlpoolObject.transform.localScale = Vector3.one;
                    _WhirlpoolObject.transform.parent = levelContainer.transform;
                    break;
            }
        }
        /// <summary>
        /// A fixed layout table. Within a wave, z falls entry by entry, and from wave to wave it
        /// falls from 1925 down to 1384, so each wave lies further along the course than the one
        /// before. Any wave number other than 0 to 3 spawns nothing.
        /// </summary>
        private void GenerateWave(int wave)
        {
            switch (wave)
            {
                case 0:
                    // Wave 0 has four obstacles. Waves 1, 2 and 3 grow to 9, 14 and 23.
                    InstantiateObstacle(Type.Log, Random.Range(-87f, -83f), 1925f);
                    InstantiateObstacle(Type.Log, Random.Range(-88f, -83f), 1899f);
                    InstantiateObstacle(Type.Log, Random.Range(-87f, -82f), 1867f);
                    InstantiateObstacle(Type.Stone, Random.Range(-76f, -71f), 1835f);
                    break;

                case 1:
                    InstantiateObstacle(Type.Stone, Random.Range(-87f, -83f), 1806f);
                    InstantiateObstacle(Type.Stone, Random.Range(-86f, -82f), 1790f);
                    InstantiateObstacle(Type.Stone, Random.Range(-86f, -83f), 1774f);
                    InstantiateObstacle(Type.Stone, Random.Range(-86f, -81f), 1746f);
                    InstantiateObstacle(Type.Log, Random.Range(-91f, -85f), 1743f);
                    InstantiateObstacle(Type.Stone, Random.Range(-99f, -95f), 1719f);
                    InstantiateObstacle(Type.Log, Random.Range(-96f, -93f), 1714f);
                    InstantiateObstacle(Type.Stone, Random.Range(-94f, -88f), 1695f);
                    InstantiateObstacle(Type.Stone, Random.Range(-88f, -83f), 1686f);
                    break;

                case 2:
                    InstantiateObstacle(Type.Stone, Random.Range(-85f, -81f), 1661f);
                    InstantiateObstacle(Type.Log, Random.Range(-85f, -81f), 1656f);
                    InstantiateObstacle(Type.Whirlpool, Random.Range(-89f, -83f), 1632f);
                    InstantiateObstacle(Type.Stone, Random.Range(-88f, -83f), 1625f);
                    InstantiateObstacle(Type.Log, Random.Range(-85f, -81f), 1601f);
                    InstantiateObstacle(Type.Log, Random.Range(-86f, -81f), 1597f);
                    InstantiateObstacle(Type.Stone, Random.Range(-87f, -83f), 1593f);
                    // From z 1578 down to 1534, the x bands move to about -72 to -61. This stretch
                    // of wave 2 sits several units to one side of the -80s band used almost
                    // everywhere else.
                    InstantiateObstacle(Type.Log, Random.Range(-70f, -65f), 1578f);
                    InstantiateObstacle(Type.Stone, Random.Range(-66f, -61f), 1573f);
                    InstantiateObstacle(Type.Stone, Random.Range(-70f, -65f), 1567f);
                    InstantiateObstacle(Type.Stone, Random.Range(-69f, -62f), 1546f);
                    InstantiateObstacle(Type.Log, Random.Range(-72f, -68f), 1542f);
                    InstantiateObstacle(Type.Log, Random.Range(-68f, -66f), 1538f);
                    InstantiateObstacle(Type.Stone, Random.Range(-70f, -65f), 1534f);
                    break;

                case 3:
                    // The densest wave, at 23 entries, and the only one with two whirlpools.
                    InstantiateObstacle(Type.Stone, Random.Range(-87f, -80f), 1516f);
                    InstantiateObstacle(Type.Stone, Random.Range(-90f, -84f), 1512f);
                    InstantiateObstacle(Type.Log, Random.Range(-88f, -81f), 1508f);
                    InstantiateObstacle(Type.Whirlpool, Random.Range(-89f, -83f), 1504f);
                    InstantiateObstacle(Type.Stone, Random.Range(-89f, -82f), 1483f);
                    InstantiateObstacle(Type.Log, Random.Range(-87f, -82f), 1480f);
                    InstantiateObstacle(Type.Log, Random.Range(-91f, -86f), 1477f);
                    InstantiateObstacle(Type.Stone, Random.Range(-88f, -83f), 1474f);
                    InstantiateObstacle(Type.Log, Random.Range(-87f, -82f), 1457f);
                    InstantiateObstacle(Type.Stone, Random.Range(-90f, -84f), 1453f);
                    InstantiateObstacle(Type.Stone, Random.Range(-85f, -81f), 1449f);
                    InstantiateObstacle(Type.Log, Random.Range(-90f, -85f), 1445f);
                    InstantiateObstacle(Type.Log, Random.Range(-88f, -80f), 1442f);
                    InstantiateObstacle(Type.Stone, Random.Range(-87f, -81f), 1425f);
                    InstantiateObstacle(Type.Log, Random.Range(-91f, -84f), 1422f);
                    InstantiateObstacle(Type.Stone, Random.Range(-87f, -81f), 1419f);
                    InstantiateObstacle(Type.Log, Random.Range(-91f, -86f), 1416f);
                    InstantiateObstacle(Type.Whirlpool, Random.Range(-89f, -83f), 1413f);
                    InstantiateObstacle(Type.Log, Random.Range(-90f, -84f), 1398f);
                    InstantiateObstacle(Type.Stone, Random.Range(-91f, -84f), 1395f);
                    InstantiateObstacle(Type.Log, Random.Range(-90f, -82f), 1391f);
                    InstantiateObstacle(Type.Log, Random.Range(-90f, -82f), 1387f);
                    InstantiateObstacle(Type.Stone, Random.Range(-86f, -80f), 1384f);
                    break;
            }
        }
    }
}
