/*
 * Shows a loading screen with a message. When the asset bundle manager is initialized and a
 * GameManager exists, it shows a randomly dressed running character, created once under
 * avatarHolder and reused after that. Otherwise it shows a plain loading sprite in its place.
 * Hiding only switches the screen off and keeps the character for the next show.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CyroNix;

namespace JalnoVik
{
	public class LoadingPanel : MonoBehaviour
	{
        [SerializeField]
        private GameObject loadingObject;

        [SerializeField]
        private GameObject loadingSprite;

        [SerializeField]
        private TextMeshPro loadingTextMessage;

        [SerializeField]
        private Character.CharacterController characterController;
        [SerializeField]
        private GameObject avatarHolder;

        public void ShowLoading(string textMessage)
		{
            // Both conditions must hold before the character is made; otherwise only the fallback
            // sprite is shown.
            if(Manager<AssetBundleManager>.Initialized && Game.GameManager.Instance != null)
            {
                if(characterController == null)
                {
                    characterController = Instantiate(Character.CharacterFactory.GetCharacter(Character.Gender.Null).GetComponent<Character.CharacterController>(), avatarHolder.transform);
                    characterController.transform.localScale = Vector3.one;
                    characterController.transform.localPosition = new Vector3(0f, -0.8f, -0.5f);
                    characterController.transform.eulerAngles = new Vector3(0f, 90f, 0f);
                    characterController.SetGachaAnimation();
                }

                // Runs on every show, so the character gets new clothes each time.
                characterController.InitializeRandomCharacter();
                characterController.PlayAnimation("SoccerRun", 0);
                loadingSprite.SetActive(false);
            }
            else
            {
                loadingSprite.SetActive(true);
            }

            loadingTextMessage.text = textMessage;
            loadingObject.SetActive(true);
        }

        public void HideLoading()
        {
            loadingObject.SetActive(false);
        }
    }
}
