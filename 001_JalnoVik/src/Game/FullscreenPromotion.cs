/*
 * Plays a timed full-screen promotion: main menu input is switched off by broadcast, the image
 * fades in over 0.5 s, stays 5 s, fades out over 0.5 s, and then input is switched back on.
 */
using CyroNix.Utility;
using UnityEngine;

namespace JalnoVik.Game
{
    public class FullscreenPromotion : MonoBehaviour
	{
        [SerializeField]
        private GameObject promotionImage;

        public void DoPromotion()
        {
            Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
            LeanTween.alpha(promotionImage, 1, 0.5f).setEase(LeanTweenType.easeInQuad).setOnComplete(delegate {
                LeanTween.alpha(promotionImage, 0, 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(5).setOnComplete(delegate
                {
                    Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                });
            });
        }
    }
}
