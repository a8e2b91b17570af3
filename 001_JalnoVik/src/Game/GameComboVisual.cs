/*
 * Shows a combo counter as sprites: a combo icon, an x, and a two-digit number that pulses on each
 * hit. Each ShowCombo resets a break timer that Update counts down; if no new combo arrives before
 * the timer reaches zero, the counter fades out. SetComboSettings records the home position that
 * ShowCombo without a position returns to, so it has to be called first.
 */
using UnityEngine;

namespace JalnoVik.Game
{
	public class GameComboVisual : MonoBehaviour
	{
        [SerializeField]
        SpriteRenderer comboIcon;
        [SerializeField]
        SpriteRenderer xIcon;
        [SerializeField]
        SpriteRenderer numberHolder;
        [SerializeField]
        SpriteRenderer onesIcon;
        [SerializeField]
        SpriteRenderer tensIcon;

        [SerializeField]
        Sprite[] numbersIcon;

        private Vector3 originalPosition;
        /// <summary>
        /// Seconds a combo stays visible after the last ShowCombo; SetComboSettings can change it.
        /// </summary>
        private float originalBreakTime = 1;

        private float comboBreakTime;

        private bool isActive;

        public void SetComboSettings(float breakTime)
        {
            this.originalPosition = this.transform.localPosition;
            this.originalBreakTime = breakTime;
        }

        /// <summary>
        /// Same as above but keeps the current break time, the 1 second default unless a break
        /// time was set before.
        /// </summary>
        public void SetComboSettings()
        {
            SetComboSettings(this.originalBreakTime);
        }

        public void ShowCombo(int comboValue, Vector3 showPosition)
        {
            this.transform.localPosition = showPosition;

            DoShowCombo(comboValue);
        }

        public void ShowCombo(int comboValue)
        {
            this.transform.localPosition = this.originalPosition;

            DoShowCombo(comboValue);
        }

        void DoShowCombo(int comboValue)
        {
            // cancelAll stops every LeanTween tween in the scene, not only this object's, so a
            // running fade or pulse restarts cleanly here.
            LeanTween.cancelAll();

            if (comboValue > 99)
            {
                comboValue = 99;
            }

            // Values are capped at 99 so that two digits suffice. Example: 47 gives ones sprite 7
            // and tens sprite 4, and 5 gives tens sprite 0. numbersIcon needs at least ten
            // sprites.
            onesIcon.sprite = numbersIcon[comboValue % 10];
            tensIcon.sprite = numbersIcon[comboValue / 10];

            numberHolder.transform.localScale = Vector3.one;

            // While the counter is already showing it snaps to full opacity; otherwise it fades in
            // over 0.1 s.
            if (isActive)
            {
                comboIcon.color = new Color(1f, 1f, 1f, 1f);
                xIcon.color = new Color(1f, 1f, 1f, 1f);
                numberHolder.color = new Color(1f, 1f, 1f, 1f);
                tensIcon.color = new Color(1f, 1f, 1f, 1f);
                onesIcon.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                LeanTween.alpha(comboIcon.gameObject, 1, 0.1f);
                LeanTween.alpha(xIcon.gameObject, 1, 0.1f);
                LeanTween.alpha(numberHolder.gameObject, 1, 0.1f);
                LeanTween.alpha(tensIcon.gameObject, 1, 0.1f);
                LeanTween.alpha(onesIcon.gameObject, 1, 0.1f);
            }
            

            LeanTween.scale(numberHolder.gameObject, Vector3.one * 1.5f, 0.2f).setOnComplete(() =>
            {
                LeanTween.scale(numberHolder.gameObject, Vector3.one, 0.2f);
            });

            this.comboBreakTime = originalBreakTime;
            this.isActive = true;
        }

        public void HideCombo()
        {
            LeanTween.alpha(comboIcon.gameObject, 0, 0.3f);
            LeanTween.alpha(xIcon.gameObject, 0, 0.3f);
            LeanTween.alpha(numberHolder.gameObject, 0, 0.3f);
            LeanTween.alpha(tensIcon.gameObject, 0, 0.3f);
            LeanTween.alpha(onesIcon.gameObject, 0, 0.3f);
        }

        /// <summary>
        /// Hides the counter once the break time passes without a new combo. With a 1 s break time
        /// and no further hit, the fade starts about 1 s after the last ShowCombo.
        /// </summary>
        private void Update()
        {
            if(isActive)
            {
                comboBreakTime -= Time.deltaTime;
                if(comboBreakTime <= 0)
                {
                    isActive = false;
                    HideCombo();
                }
            }
        }
    }
}
