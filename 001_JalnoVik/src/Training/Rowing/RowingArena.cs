/*
 * Builds the scrolling rowing course out of prefab segments parented to this object. Awake lays
 * one batch at once; Spawning starts a coroutine that waits spawnDelay, lays another batch and
 * restarts itself, so batches keep coming while the object lives. Each batch carries on along -z
 * from where the previous one ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Training.Rowing
{
    public class RowingArena : MonoBehaviour
    {
        [SerializeField]
        private float initialZPosition;
        [SerializeField]
        private float spawnDistance;
        [SerializeField]
        private float spawnDelay;

        public GameObject[] arenaPrefabs;
        private float currentZPosition;
        private float lastZPosition;
        private int length = 10;

        private bool spawnOnce;

        public void Spawning()
        {
            StartCoroutine(SpawnArena());
        }

        void Awake()
        {
            Spawn();
        }

        /// <summary>
        /// Each call picks one random prefab and places ten copies of it at x=-80, stepping z down
        /// by 59 after each. The first batch starts at z=1944 and fills 1944 down to 1413, which
        /// leaves lastZPosition at 1354, where the next batch starts.
        /// </summary>
        private void Spawn()
        {
            int gameObjectIndex = UnityEngine.Random.Range(0, 
                arenaPrefabs.Length);
            GameObject go;

            if(spawnOnce == false)
            {
                spawnOnce = true;
                currentZPosition = 1944;
            }
            else
            {
                currentZPosition = lastZPosition;
            }

            for (int j = 0; j < length; j++)
            {
                go = Instantiate(arenaPrefabs[gameObjectIndex]);
                go.transform.position = new Vector3(-80, 0, currentZPosition);
                go.transform.rotation = Quaternion.identity;
                go.transform.parent = transform;
                currentZPosition -= 59;
            }
            lastZPosition = currentZPosition;
        }

        IEnumerator SpawnArena()
        {
            yield return new WaitForSeconds(spawnDelay);
            Spawn();
            StartCoroutine(SpawnArena());
        }
    }
}
