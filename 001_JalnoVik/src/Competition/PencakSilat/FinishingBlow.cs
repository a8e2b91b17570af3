/*
 * Plays a three-stage timing strike. Activate shows the panel, places three markers at the ±7
 * edges, and after 1.2 seconds slides them one at a time. A click, or a marker passing 7 units
 * from centre, stops the current marker. A marker stopped inside its window adds 33.35 to the
 * tournament score, so three hits give 100.05. The coroutine waits on isPressed, which Update and
 * OnMouseDown set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JalnoVik.Competition.PencakSilat
{
    public class FinishingBlow : MonoBehaviour
    {
        [SerializeField] private PencakSilatTournament gameManager;
        [SerializeField] private GameObject parentObject;
        [SerializeField] private Transform[] slidingMarker;
        private Transform currentSlider;
        private float sliderSpeed;
        private bool isPressed = false;
        private bool isInteractable = false;
        void Update()
        {
            if (isInteractable)
            {
                currentSlider.Translate(Vector3.right * sliderSpeed * Time.deltaTime);
                // Past ±7 the stage ends on its own, outside every scoring window.
                if (Mathf.Abs(currentSlider.localPosition.x) > 7)
                {
                    isPressed = true;
                }
            }

        }

        /// <summary>
        /// Unity calls OnMouseDown only when this object has a collider that is clicked.
        /// </summary>
        void OnMouseDown()
        {
            if (isInteractable)
            {
                isPressed = true;
            }
        }

        public void Activate()
        {
            StartCoroutine(BeginFinishing());
        }

        IEnumerator BeginFinishing()
        {
            parentObject.SetActive(true);
            // Markers 0 and 2 start on the left and move right; marker 1 starts on the right and
            // moves left.
            slidingMarker[0].localPosition = new Vector3(-7.0f, 0, -0.2f);
            slidingMarker[1].localPosition = new Vector3(7.0f, 0, -0.2f);
            slidingMarker[2].localPosition = new Vector3(-7.0f, 0, -0.2f);
            yield return new WaitForSeconds(1.2f);
            currentSlider = slidingMarker[0];
            // At 12.5 units per second a marker crosses the 14 units between the edges in about
            // 1.1 seconds.
            sliderSpeed = 12.5f;
            isInteractable = true;
            yield return new WaitUntil(() => (isPressed == true));
            // The flag is cleared so this stop does not also end the next stage.
            isPressed = false;
            // The scoring window is x from 1.85 to 4.
            if (currentSlider.localPosition.x >= 1.85f)
                if (currentSlider.localPosition.x <= 4)
                    gameManager.StoreScore(33.35f);
            // Stopped markers stay where they are, because only currentSlider moves.
            currentSlider = slidingMarker[1];
            sliderSpeed = -12.5f;
            yield return new WaitUntil(() => (isPressed == true));
            isPressed = false;
            // The window is x from -3.5 to -1.2.
            if (currentSlider.localPosition.x >= -3.5f)
                if (currentSlider.localPosition.x <= -1.2f)
                    gameManager.StoreScore(33.35f);
            // The last marker is faster, and its 2.15-unit window around centre is open for about
            // 0.17 seconds.
            sliderSpeed = 12.8f;
            currentSlider = slidingMarker[2];
            yield return new WaitUntil(() => (isPressed == true));
            isPressed = false;
            // Movement stops here, so no later press matters.
            isInteractable = false;
            if (currentSlider.localPosition.x >= -1f)
                if (currentSlider.localPosition.x <= 1.15f)
                    gameManager.StoreScore(33.35f);
            yield return new WaitForSeconds(0.75f);
            // The result stays visible for 0.75 seconds before the panel hides.
            parentObject.SetActive(false);
        }
    }
}
