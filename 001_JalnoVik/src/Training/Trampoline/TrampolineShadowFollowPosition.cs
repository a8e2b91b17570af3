/*
 * Keeps the shadow under targetTransform on x and z at its own height, and shrinks its x and z
 * scale as the player rises. Scale is 1 - y / 5 (0.6 at y 2), and it keeps its last value from y 5
 * up.
 */
using UnityEngine;

namespace JalnoVik.Training.Trampoline
{
	public class TrampolineShadowFollowPosition : MonoBehaviour
    {
        [SerializeField] private TrampolineTrainingManager gameManager;
        [SerializeField] private Transform targetTransform;
        private float playerDistance;
        private float shadowSize;

        private void Update()
        {
            playerDistance = gameManager.PlayerObject.transform.position.y;

            if (playerDistance < 5)
            {
                shadowSize = 1 - (playerDistance / 5);
                transform.localScale = new Vector3(shadowSize, transform.localScale.y, shadowSize);
            }

            transform.position = new Vector3(targetTransform.transform.position.x, transform.position.y, targetTransform.transform.position.z);
        }

	}
}
