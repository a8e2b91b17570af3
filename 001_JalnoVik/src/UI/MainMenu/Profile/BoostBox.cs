/*
 * Shows one timed boost as an icon with a countdown and reports when it runs out. SetBoostBox
 * loads the detail and the starting time, and the owner must then call UpdateTime once per frame,
 * since each call subtracts Time.deltaTime. At zero the text reads "Boost Ended" and
 * RemoveBoostEvent is broadcast with the boost type two seconds later.
 */
using CyroNix;
using CyroNix.Utility;
using JalnoVik.Data;
using System.Collections;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.Profile
{
    public class BoostBox : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer boostIcon = null;

        [SerializeField]
        private TextMeshPro remainingTimeText = null;

        private float remainingTime = 0.0f;

        private BoostDetail boostDetail;
        public BoostDetail BoostDetail { get { return boostDetail; } }

        /// <summary>
        /// False until SetBoostBox runs and again once expiry starts, so the countdown and the
        /// removal each happen only once.
        /// </summary>
        bool isActive = false;

        public void SetBoostBox(BoostDetail _boostDetail)
        {
            isActive = true;
            boostDetail = _boostDetail;

            remainingTime = boostDetail.RemainingDuration;
            remainingTimeText.text = TimeConverter.ConvertSeconds((remainingTime), true);

            string boostType = boostDetail.BoostType;
            // The sprite name is the boost type plus a suffix: BoostValue 1 appends "Double", 2
            // appends "Triple", and any other value uses the bare type.
            if (boostDetail.BoostValue == 1)
            {
                boostType += "Double";
            }
            else if (boostDetail.BoostValue == 2)
            {
                boostType += "Triple";
            }
            boostIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/profile", boostType);
        }

        private IEnumerator RemoveBoost()
        {
            // Cleared before the yield, and StartCoroutine runs up to the first yield at once, so
            // the next UpdateTime already skips and no second coroutine starts.
            isActive = false;
            yield return new WaitForSeconds(2.0f);
            Messenger.Broadcast<string>("RemoveBoostEvent", boostDetail.BoostType);
        }

        public void UpdateTime()
        {
            if (isActive)
            {
                remainingTime -= Time.deltaTime;

                if (remainingTime > 0)
                {
                    remainingTimeText.text = TimeConverter.ConvertSeconds((remainingTime), true);
                }
                else
                {
                    remainingTimeText.text = "Boost Ended";
                    StartCoroutine("RemoveBoost");
                }
            }
        }
    }
}
