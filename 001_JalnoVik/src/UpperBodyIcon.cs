/*
 * Loads the clothing icon sprite for an avatar ID, adding to its clothes index a base that depends
 * on the player's avatar gender.
 */
using UnityEngine;

namespace JalnoVik
{
    public class UpperBodyIcon : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer avatarBody;

        public void SetAvatarIcon(string avatarID)
        {
            int defaultID = JalnoVik.Data.PlayerData.PlayerAvatar.Gender == 0 ? 1 : 5001; 
            // With gender 0 and index 3 the name is "CLO0004"; with any other gender it is
            // "CLO5004".
            string avatarIDName = "CLO" + (JalnoVik.Data.AvatarData.GetClothesIndex(avatarID) + defaultID).ToString("0000");
            avatarBody.sprite = CyroNix.AssetBundleManager.RequestAsset<Sprite>("ui/avatar", avatarIDName);
        }

        public void SetSortingLayer(string sortingLayer)
        {
            avatarBody.sortingLayerName = sortingLayer;
        }
    }
}
