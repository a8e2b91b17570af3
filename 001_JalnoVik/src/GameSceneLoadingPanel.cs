/*
 * Fades in a loading cover and puts a running, randomly dressed character on it before calling
 * back; hiding slides the character off to the right and then fades the cover out. The character
 * is created on the first show under avatarHolder and reused after that. Each show puts it back at
 * its start x of 7.75, because hiding leaves it at 10.25.
 */
using UnityEngine;

namespace JalnoVik
{
    public class GameSceneLoadingPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject loadingObject;
        [SerializeField]
        private Character.CharacterController characterController;
        [SerializeField]
        private GameObject avatarHolder;

        public void ShowLoading(System.Action onCompleteCallback)
		{
            loadingObject.SetActive(true);

            // The callback runs only after the 0.15 s fade-in, so the caller's work starts with
            // the cover fully shown.
            LeanTween.alpha(loadingObject, 1, 0.15f)
                .setOnComplete(delegate {

                    if (characterController == null)
                    {
                        characterController = Instantiate(Character.CharacterFactory.GetCharacter(Character.Gender.Null).GetComponent<Character.CharacterController>(), avatarHolder.transform);
                        characterController.transform.localScale = Vector3.one;
                        characterController.transform.localPosition = new Vector3(7.75f, -5f, -2.3f);
                        characterController.transform.eulerAngles = new Vector3(0f, 90f, 0f);
                        characterController.SetGachaAnimation();
                    }
                    else
                    {
                        // This reset is needed because HideLoading leaves the character at x
                        // 10.25.
                        characterController.transform.localPosition = new Vector3(7.75f, -5f, -2.3f);
                    }
                    
                    characterController.InitializeRandomCharacter();
                    characterController.PlayAnimation("SoccerRun", 0);

                    

                    onCompleteCallback();
                });

            
        }

        public void HideLoading()
        {
            // Stops a fade-in that may still be running on the cover so it does not race the
            // fade-out.
            LeanTween.cancel(loadingObject);
            if (characterController != null)
            {
                LeanTween.moveLocalX(characterController.gameObject, 10.25f, 0.5f)
                    .setOnComplete(delegate {

                        LeanTween.alpha(loadingObject, 0, 0.15f)
                            .setOnComplete(delegate {
                                loadingObject.SetActive(false);
                            });
                    });
            }
            else
            {
                // No character was ever made, so the cover fades out without the slide.
                LeanTween.alpha(loadingObject, 0, 0.15f)
                            .setOnComplete(delegate {
                                loadingObject.SetActive(false);
                            });
            }
        }
    }
}
