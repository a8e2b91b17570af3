/*
 * Shows a trophy as two sprites from the "ui/trophy" bundle, a type badge and the trophy itself.
 * Passing null, or no argument, clears both. SetSortingLayer puts both renderers on one layer.
 */
using UnityEngine;

using JalnoVik.Data;

namespace JalnoVik
{
	public class TrophyIcon : MonoBehaviour
	{
		[SerializeField]
		SpriteRenderer trophyTypeIcon;
		[SerializeField]
		SpriteRenderer trophyIcon;

		public void SetTrophyIcon(TrophyDetail trophyDetail = null)
		{
			if(trophyDetail != null)
			{
				// The badge name is the trophy type's text plus "Trophy"; the trophy sprite is
				// looked up by its ID.
				trophyTypeIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/trophy", trophyDetail.trophyType + "Trophy");
				trophyIcon.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/trophy", trophyDetail.trophyID);
			}
			else
			{
				trophyTypeIcon.sprite = null;
				trophyIcon.sprite = null;
			}
		}

		public void SetSortingLayer(string sortingLayer)
		{
			trophyTypeIcon.sortingLayerName = sortingLayer;
			trophyIcon.sortingLayerName = sortingLayer;
		}
	}
}
