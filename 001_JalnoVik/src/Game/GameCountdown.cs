/*
 * Plays a four-sprite countdown, then calls the action passed to InitiateCountdown. After a 0.5 s
 * wait it shows index 3, then 2, 1 and 0. Each step scales up over 1 s and fades out after a 0.3 s
 * delay, and finishing one step's scale starts the next. Finishing index 0 invokes the callback,
 * about 4.5 s in all.
 */
using System.Collections;
using UnityEngine;

namespace JalnoVik.Game
{
	public class GameCountdown : MonoBehaviour
	{
        [SerializeField]
        SpriteRenderer countdownIcon;
        [SerializeField]
        Sprite[] countdownSprite;

        System.Action OnCompleteCallback;

        public void InitiateCountdown(System.Action onCompleteCallback)
        {
            this.OnCompleteCallback = onCompleteCallback;

            StartCoroutine(StartCountdown());
        }

        IEnumerator StartCountdown()
        {
            yield return new WaitForSeconds(0.5f);

            DoShowCountdown(3);
        }

        void DoShowCountdown(int countdownIndex)
        {
            // countdownSprite needs at least four entries, indexes 0 to 3.
            countdownIcon.sprite = countdownSprite[countdownIndex];
            countdownIcon.color = Color.white;
            countdownIcon.transform.localScale = Vector3.one;

            LeanTween.alpha(countdownIcon.gameObject, 0, 0.6f).setDelay(0.3f);
            LeanTween.scale(countdownIcon.gameObject, Vector3.one * 1.5f, 1).setOnComplete(()=> 
            {
                if (countdownIndex != 0)
                {
                    DoShowCountdown(countdownIndex - 1);
                }
                else
                {
                    OnCompleteCallback();
                }
            });
        }
    }
}
