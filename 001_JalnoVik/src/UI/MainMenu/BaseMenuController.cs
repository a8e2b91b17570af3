/*
 * Provides a base for menu screens: the controller looks up its UI controller and PanelHandler on
 * the same GameObject once, then shows or hides the menu and toggles input. AcceptInput mirrors
 * the panel's activation. InitializeController must run before ShowMenu or the input methods,
 * because those use the cached components.
 */
namespace JalnoVik.UI.MainMenu
{
    using UnityEngine;
    using CyroNix.UI;

    public class BaseMenuController : MonoBehaviour
    {
        protected BaseMenuUIController menuUIController = null;
        protected PanelHandler menuPanel = null;

        protected bool isInitialized = false;
        protected bool isActive = true;

        private bool acceptInput = true;

        protected bool AcceptInput
        {
            get
            {
                return acceptInput;
            }
        }

        /// <summary>
        /// The isInitialized guard means the components are looked up only on the first call.
        /// </summary>
        public virtual void InitializeController()
        {
            if (!isInitialized)
            {
                menuUIController = GetComponent<BaseMenuUIController>();
                menuPanel = GetComponent<PanelHandler>();
                isInitialized = true;
            }
        }

        /// <summary>
        /// Showing a menu also turns input back on, so a menu that was hidden while locked opens
        /// ready for input.
        /// </summary>
        public virtual void ShowMenu()
        {
            menuUIController.ShowMenu();
            ActivateInput();
        }

        public virtual void HideMenu()
        {
            menuUIController.HideMenu();
        }

        public virtual void ActivateInput()
        {
            acceptInput = true;
            menuPanel.ActivatePanel();
        }

        public virtual void DeactivateInput()
        {
            acceptInput = false;
            menuPanel.DeactivatePanel();
        }

        /// <summary>
        /// Left empty for subclasses to override.
        /// </summary>
        public virtual void RefreshMenu()
        {

        }
    }

    /// <summary>
    /// Shows or hides the menuObject assigned in the inspector.
    /// </summary>
    public class BaseMenuUIController : MonoBehaviour
    {
        [SerializeField] private GameObject menuObject = null;

        public virtual void ShowMenu()
        {
            menuObject.gameObject.SetActive(true);
        }

        public virtual void HideMenu()
        {
            menuObject.SetActive(false);
        }
    }
}
