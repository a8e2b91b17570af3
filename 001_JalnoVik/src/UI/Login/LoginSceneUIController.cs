/*
 * Switches the login, register and forgot-password panels on and off, clears their input fields,
 * and shows the error, loading and common popups. Every popup or loading state deactivates all
 * three panels so they take no input. HideLoading or CancelPopupCallback activates them again.
 */
namespace JalnoVik.UI.Login
{
    using UnityEngine;
    using TMPro;
    using CyroNix.UI;
    using MainMenu;

    public class LoginSceneUIController : MonoBehaviour
    {
        [SerializeField] private PanelHandler loginPanel = null;
        [SerializeField] private PanelHandler registerPanel = null;
        [SerializeField] private PanelHandler forgotPasswordPanel = null;

        [SerializeField] private CommonPopupPanel errorPopup = null;
        [SerializeField] private LoadingPanel loadingPopup = null;

        [Header("Login Text Field")]
        [SerializeField] private TextMeshPro emailLoginField = null;
        [SerializeField] private TextMeshPro passwordLoginField = null;

        [SerializeField] private TextMeshPro usernameRegisterField = null;
        [SerializeField] private TextMeshPro emailRegisterField = null;
        [SerializeField] private TextMeshPro passwordRegisterField = null;

        [SerializeField] private TextMeshPro emailForgotPasswordField = null;

        [Header("Common Popup")]
        [SerializeField] private CommonPopupPanel commonPopupPanel = null;



        public void Initialize()
        {
            errorPopup.SetButton(string.Empty, string.Empty, true);
        }



        /// <summary>
        /// Only the login panel is hidden here, since the register panel is opened from it.
        /// </summary>
        public void ShowRegisterPanel()
        {
            loginPanel.gameObject.SetActive(false);
            registerPanel.gameObject.SetActive(true);

            usernameRegisterField.text = string.Empty;
            emailRegisterField.text = string.Empty;
            passwordRegisterField.text = string.Empty;
        }

        /// <summary>
        /// Hides both other panels and blanks the login fields, so the user returns to an empty
        /// sign-in form.
        /// </summary>
        public void ShowLoginPanel()
        {
            loginPanel.gameObject.SetActive(true);
            registerPanel.gameObject.SetActive(false);
            forgotPasswordPanel.gameObject.SetActive(false);

            emailLoginField.text = string.Empty;
            passwordLoginField.text = string.Empty;
        }

        /// <summary>
        /// The register panel is left as it is; this panel is opened from the login panel.
        /// </summary>
        public void ShowForgotPasswordPanel()
        {
            loginPanel.gameObject.SetActive(false);
            forgotPasswordPanel.gameObject.SetActive(true);

            emailForgotPasswordField.text = string.Empty;
        }

        /// <summary>
        /// The popup's callback is CancelPopupCallback, so closing it reactivates the panels.
        /// HideLoading runs before the deactivate calls because it activates the panels; in the
        /// other order, the panels would accept input while the popup is open.
        /// </summary>
        public void ShowErrorPopup(string errorText)
        {
            PopupDetail popupDetail = new PopupDetail();
            popupDetail.SetPopupDetail(
                errorText,
                null,
                CancelPopupCallback,
                PopupEffect.Elastic,
                PopupEffect.Elastic);
            errorPopup.ShowPopup(popupDetail);
            HideLoading();
            loginPanel.DeactivatePanel();
            registerPanel.DeactivatePanel();
            forgotPasswordPanel.DeactivatePanel();
        }

        public void CancelPopupCallback()
        {
            loginPanel.ActivatePanel();
            registerPanel.ActivatePanel();
            forgotPasswordPanel.ActivatePanel();
        }

        /// <summary>
        /// Locks all three panels while loading, including hidden ones, so a panel shown later
        /// stays locked until HideLoading.
        /// </summary>
        public void ShowLoading(string loadingText)
        {
            loadingPopup.ShowLoading(loadingText);
            loginPanel.DeactivatePanel();
            registerPanel.DeactivatePanel();
            forgotPasswordPanel.DeactivatePanel();
        }

        public void HideLoading()
        {
            loadingPopup.HideLoading();
            loginPanel.ActivatePanel();
            registerPanel.ActivatePanel();
            forgotPasswordPanel.ActivatePanel();
        }

        /// <summary>
        /// Unlike ShowErrorPopup, this sets the button text and leaves the loading overlay
        /// unchanged. The caller's PopupDetail supplies the callback that reactivates the panels.
        /// </summary>
        public void ShowCommonPopup(PopupDetail popupDetail, string buttonText)
        {
            commonPopupPanel.SetButton(string.Empty, buttonText, false);
            commonPopupPanel.ShowPopup(popupDetail);
            loginPanel.DeactivatePanel();
            registerPanel.DeactivatePanel();
            forgotPasswordPanel.DeactivatePanel();
        }
    }
}
