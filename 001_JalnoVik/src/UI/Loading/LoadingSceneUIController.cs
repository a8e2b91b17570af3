/*
 * Shows loading state for LoadingSceneController: a shader-driven progress bar, a status line, a
 * switch to the instruction panel when loading is done, and a common popup.
 */
using JalnoVik.UI.MainMenu;
using TMPro;
using UnityEngine;
namespace JalnoVik.UI.Loading
{
	public class LoadingSceneUIController : MonoBehaviour 
	{
		[Header("Loading")]
		[SerializeField] private GameObject loadingObject;
		[SerializeField] private GameObject progressBar;
		private Material progressBarMaterial;
		[SerializeField] private TextMeshPro loadingText;
		[Header("Instruction")]
		[SerializeField] private GameObject instructionObject;
		[Header("Common Popup")]
		[SerializeField] private CommonPopupPanel commonPopupPanel;

		private void Start()
		{
			// The material is fetched once here, and UpdateProgressBar writes to it, so it is
			// unset before Start runs.
			progressBarMaterial = progressBar.GetComponent<Renderer>().material;
		}

		public void UpdateProgressBar(float progress)
		{
			// Progress from 0 to 1 is written to the _CutOut shader property.
			progressBarMaterial.SetFloat("_CutOut", progress);
		}

		public void UpdateLoadingText(string text)
		{
			// A null text shows "Loading..." instead.
			if(text == null)
			{
				text = "Loading...";
			}
			loadingText.text = text;
		}

		public void FinishLoading()
		{
			UpdateProgressBar(1f);
			UpdateLoadingText(string.Empty);
			loadingObject.SetActive(false);
			instructionObject.SetActive(true);
		}

		public void ShowCommonPopup(PopupDetail popupDetail, string buttonText)
		{
			commonPopupPanel.SetButton(string.Empty, buttonText);
			commonPopupPanel.ShowPopup(popupDetail);
		}
	}
}
