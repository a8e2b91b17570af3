/*
 * Base for unit tiles. Awake finds the CanvasComponent when none is assigned and sets the sprite
 * order. SetUnitBox fills the face icon, rank badge, level and first name from a UnitData,
 * skipping any part that is not wired. SetSortingLayer moves every part to one layer.
 */
using UnityEngine;
using CyroNix.UI.Canvas;
using JalnoVik.Data;
using TMPro;

namespace JalnoVik.UI.MainMenu
{
    public class UnitBox : MonoBehaviour
    {

        [SerializeField]
        protected CanvasComponent unitComponent;

        [SerializeField]
        protected SpriteRenderer background;

        [SerializeField]
        protected HeadIcon unitIcon;

        [SerializeField]
        protected SpriteRenderer unitRank;

        [SerializeField]
        protected SpriteRenderer levelNameBox;

        [SerializeField]
        protected TextMeshPro levelText;

        [SerializeField]
        protected TextMeshPro nameText;

        void Awake()
		{
			if (unitComponent == null) 
			{
				unitComponent = GetComponent<CanvasComponent>();
				unitComponent.UpdateSpriteOrder();
			}
		}

        protected void SetUnitBox(UnitData unitData)
        {
            if(unitComponent != null)
            {
                unitComponent.UpdateSpriteOrder();
            }
            if (unitIcon != null)
            {
                unitIcon.SetAvatarIcon(unitData.SkinColor, unitData.HairIndex, unitData.EyeIndex, unitData.Gender);
            }
            if (unitRank != null)
            {
                // The rank sprite name is the Rank value as text plus "Team", loaded from
                // "ui/rank".
                unitRank.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/rank", unitData.Rank + "Team");
            }
            if(levelText != null)
            {
                levelText.text = unitData.Level.ToString();
            }
            if(nameText != null)
            {
                // Keeps the first word with its trailing space, so "Alex Smith" gives "Alex ";
                // with no space, IndexOf returns -1, the length is 0 and the name shows empty.
                nameText.text = unitData.UnitName.Substring(0, unitData.UnitName.IndexOf(' ') + 1);
            }
        }

        /// <summary>
        /// Every part is used directly, so all six must be assigned before this is called.
        /// </summary>
        public virtual void SetSortingLayer(string sortingLayer)
        {
            unitIcon.SetSortingLayer(sortingLayer);
            background.sortingLayerName = sortingLayer;
            unitRank.sortingLayerName = sortingLayer;
            levelNameBox.sortingLayerName = sortingLayer;
            levelText.sortingLayerID = SortingLayer.NameToID(sortingLayer);
            nameText.sortingLayerID = SortingLayer.NameToID(sortingLayer);
        }
    }
}
