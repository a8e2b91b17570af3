/*
 * A prompt that must be pressed 14 times. Each press on the RepeatedTapInputEvent channel adds
 * 100/14 partial credit to the parent controller and shrinks a sphere, and the fourteenth press
 * reports success and destroys the prompt. The listener is removed in OnDestroy, whether the
 * prompt ends itself or the controller clears it.
 */
using UnityEngine;

using CyroNix.UI;
using CyroNix.Utility;

namespace JalnoVik.Competition.PencakSilat
{
    public class RepeatedTapInput : MonoBehaviour
    {
        [SerializeField] private GameObject scalingSphere; //Sprite bola yang mengecil-mengecil.
        private PencakSilatTournament gameManager; //ManagerRef untuk sistem score dan damage

        private int tapAmount;

        //  Shrinker untuk mengecilkan bola.
        private float size; //Skala bola (sekarang)
        private float startTime;
        private float sizeDifference;
        private float sizeProgress;
        private float shrinkRate;
        private Vector3 startSize;
        private Vector3 targetSize;
        private bool isShrinking;

        void Start()
        {
            // The prompt must already sit under the controller, which SpawnInput and Finishing2
            // arrange right after instantiating it.
            gameManager = transform.parent.GetComponent<PencakSilatTournament>();
            size = scalingSphere.transform.localScale.x;

            Messenger.AddListener<ButtonHandler, ButtonState>("RepeatedTapInputEvent", RepeatedTapInputHandler);
        }

        void Update()
        {
            if(isShrinking == true)
            {
                // shrinkRate works out to (Time.time - startTime) * 5.5, so each shrink takes
                // about 0.18 s.
                sizeProgress = (Time.time - startTime) * (sizeDifference*5.5f);
                shrinkRate = sizeProgress / sizeDifference;
                scalingSphere.transform.localScale = Vector3.Lerp (startSize, targetSize, shrinkRate);

                if(shrinkRate >= 1)
                {
                    isShrinking = false;
                }
            }
        }

        void OnDestroy()
        {
            Messenger.RemoveListener<ButtonHandler, ButtonState>("RepeatedTapInputEvent", RepeatedTapInputHandler);
        }

        private void RepeatedTapInputHandler(ButtonHandler eventObject, ButtonState buttonState)
        {
            if(buttonState == ButtonState.Down)
            {
                // Fourteen presses add up to 100, which counts as full credit; a timeout after 7
                // presses passes 50 as partial credit.
                gameManager.StoreScore(100f / 14f);
                tapAmount++;

                if (tapAmount >= 14)
                {
                    gameManager.InputSuccessful(true);
                    Destroy(gameObject);
                }

                else
                {
                    Shrink();
                }
            }
        }

        private void Shrink()
        {
            // Shrinks by 0.1 per tap and stops at zero, so a sphere that started at scale 1
            // reaches zero after 10 taps.
            size = Mathf.Max(size - 1f / 10f, 0f);
            startSize = scalingSphere.transform.localScale;
            targetSize = new Vector3(size, size, size);
            sizeDifference = 1f / 10f;
            startTime = Time.time;
            isShrinking = true;
        }
    }
}
