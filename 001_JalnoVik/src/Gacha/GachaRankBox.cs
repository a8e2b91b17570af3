/*
 * Shows one gacha unit's rank and sport. SetGachaResult loads the sprites from asset bundles by
 * building asset names from the unit's data. ShowSportDetail and HideSportDetail fade the sport
 * holder, icon and label in or out over 0.2 seconds. Each first cancels the running tweens on the
 * objects it restarts, so an earlier fade can't override the new one.
 */
using UnityEngine;

using CyroNix.Utility;
using JalnoVik.Data;

using TMPro;

namespace JalnoVik.Gacha
{
    public class GachaRankBox : MonoBehaviour
    {
        [SerializeField]
        SpriteRenderer rankIcon;
        [SerializeField]
        SpriteRenderer sportIcon;
        [SerializeField]
        GameObject sportIconHolder;
        [SerializeField]
        TextMeshPro sportText;

        public void SetGachaResult(UnitData unitData)
        {
            // The asset name is the rank's string form followed by "Icon".
            rankIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/rank", unitData.Rank + "Icon");

            sportIconHolder.SetActive(true);
            // SportID is cast to the Sport enum, so the asset name is that member's name plus
            // "Icon"; the label below takes Value1 of the same member's custom description.
            sportIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/sporticonbox", (Sport)unitData.SportID + "Icon");
            sportText.text = ((Sport)unitData.SportID).GetCustomDescription().Value1;
        }

        public void ShowSportDetail()
        {
            LeanTween.cancel(sportIconHolder);
            LeanTween.cancel(sportIcon.gameObject);
            LeanTween.cancel(sportText.gameObject);
            LeanTween.alpha(sportIconHolder, 1f, 0.2f);
            LeanTween.alpha(sportIcon.gameObject, 1f, 0.2f);
            LeanTween.alpha(sportText.gameObject, 1f, 0.2f).ExtendLeanTweenAlpha();
        }

        public void HideSportDetail()
        {
            LeanTween.cancel(sportIcon.gameObject);
            LeanTween.cancel(sportText.gameObject);
            LeanTween.alpha(sportIconHolder, 0f, 0.2f);
            LeanTween.alpha(sportIcon.gameObject, 0f, 0.2f);
            LeanTween.alpha(sportText.gameObject, 0f, 0.2f).ExtendLeanTweenAlpha();
        }
    }
}
