/*
 * Shows one sport's icon, its display name and a cleared marker, and keeps IsCleared in step with
 * whether that marker is visible.
 */
using UnityEngine;

using TMPro;

using CyroNix;
using CyroNix.Utility;

using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu
{
    public class SportGroup : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer sportIcon = null;
        [SerializeField]
        private TextMeshPro sportText = null;
        [SerializeField]
        private GameObject clearSprite = null;

        private int sportID = 0;
        public int SportID
        {
            get { return sportID; }
        }

        private bool isCleared = false;
        public bool IsCleared
        {
            get { return isCleared; }
        }

        public void SetSportGroup(int _sportID)
        {
            sportID = _sportID;

            // The icon asset name is the Sport member name plus Icon, so Archery loads ArcheryIcon
            // from ui/sporticonbox. The label is Value1 of the sport's custom description.
            string spriteName = ((Sport)sportID).ToString() + "Icon";
            string sportName = EnumHelper.GetCustomDescription((Sport)sportID).Value1;

            sportIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/sporticonbox", spriteName);
            sportText.text = sportName;
        }

        public void HideClearSprite()
        {
            isCleared = false;
            clearSprite.gameObject.SetActive(false);
        }

        public void ShowClearSprite()
        {
            isCleared = true;
            clearSprite.gameObject.SetActive(true);
        }
    }
}
