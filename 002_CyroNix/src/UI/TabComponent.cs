/*
 * Holds the two looks of one tab and the content it shows. ActivateTab and DeactivateTab swap the
 * button sprite and text material and show or hide the content object. Each part is skipped when
 * its references are unset, so a tab can have any subset of sprite, text and content.
 */
using CyroNix.UI.Canvas;
using System;
using TMPro;
using UnityEngine;

namespace CyroNix.UI
{
    [Serializable]
    public class TabComponent : MonoBehaviour
    {
        [Header("Tab Sprite")]
        [SerializeField]
        private SpriteRenderer tabButton;
        [SerializeField]
        private Sprite activeSprite;
        [SerializeField]
        private Sprite inactiveSprite;

        [Header("Tab Text")]
        [SerializeField]
        private TextMeshPro tabText;
        [SerializeField]
        private Material activeTextMaterial;
        [SerializeField]
        private Material inactiveTextMaterial;

        [Header("Tab Object")]
        [SerializeField]
        private GameObject tabObject;

        /// <summary>
        /// TabGroup and other callers reach the tab's content through this.
        /// </summary>
        public GameObject TabObject { get { return tabObject; } }

        public void ActivateTab()
        {
            if(tabButton != null && activeSprite != null)
            {
                tabButton.sprite = activeSprite;
            }
            if(tabText != null && activeTextMaterial != null)
            {
                tabText.fontMaterial = activeTextMaterial;
            }
            if(tabObject != null)
            {
                tabObject.SetActive(true);
            }
        }

        public void DeactivateTab()
        {
            if (tabButton != null && inactiveSprite != null)
            {
                tabButton.sprite = inactiveSprite;
            }
            if (tabText != null && inactiveTextMaterial != null)
            {
                tabText.fontMaterial = inactiveTextMaterial;
            }
            if(tabObject != null)
            {
                tabObject.SetActive(false);
            }
        }

        /// <summary>
        /// After the new sprites are stored, the tab is shown as inactive and its content hidden,
        /// whatever state it was in before.
        /// </summary>
        public void SetTabSprite(Sprite activeSprite, Sprite inactiveSprite)
        {
            this.activeSprite = activeSprite;
            this.inactiveSprite = inactiveSprite;
            DeactivateTab();
        }

        /// <summary>
        /// Only stores the reference. The new object is not shown or hidden until the tab is next
        /// activated or deactivated.
        /// </summary>
        public void SetTabObject(GameObject tabObject)
        {
            this.tabObject = tabObject;
        }
    }
}
