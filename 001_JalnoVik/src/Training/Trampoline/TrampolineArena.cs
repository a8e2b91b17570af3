/*
 * Lays out the arena as rows of prefab copies along z. Awake places a first batch of ten. Spawning
 * starts a coroutine that waits spawnDelay seconds, adds another batch continuing where the last
 * ended, and restarts itself, so batches keep coming for as long as it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Training.Trampoline
{
    public class TrampolineArena : MonoBehaviour
    {
        public GameObject[] arenaPrefabs;
        [SerializeField] private float initialZPosition;
        [SerializeField] private float spawnDistance;
        [SerializeField] private float spawnDelay;
        private float currentZPosition;
        private float lastZPosition;
        private int length = 10;
        private bool spawnOnce = false;
        public void Spawning()
        {
            StartCoroutine(SpawnArena());
        }

        private void Awake() {
            Spawn();
        }

        private void Spawn()
        {
            // One prefab is picked per batch, so all ten copies match. Example: initialZPosition 0
            // and spawnDistance 20 give z 0 to 180, and the next batch starts at 200.
            int randomNum = Random.Range(0, arenaPrefabs.Length);
            if (!spawnOnce)
            {
                spawnOnce = true;
                currentZPosition = initialZPosition;
            }
            else
            {
                currentZPosition = lastZPosition;
            }

            for (var i = 0; i < length; i++)
            {
                GameObject tempArena = Instantiate(arenaPrefabs[randomNum]);
                tempArena.transform.position = new Vector3(0, 0, currentZPosition);
                tempArena.transform.rotation = Quaternion.identity;
                tempArena.transform.parent = this.transform;

                currentZPosition += spawnDistance;
            }
            lastZPosition = currentZPosition;
        }

        private IEnumerator SpawnArena()
        {
            yield return new WaitForSeconds(spawnDelay);
            Spawn();
            StartCoroutine(SpawnArena());
        }
    }
}
