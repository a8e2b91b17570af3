/*
 * Public entry points that store the given item or avatar detail, when there is one, and pass it
 * to the ItemBox base to redraw the icon and count.
 */
using JalnoVik.Data;
using UnityEngine;

namespace JalnoVik
{
    public class CommonItemBox : ItemBox
    {
        public ItemDetail itemDetail;
        public AvatarDetail avatarDetail;

        /// <summary>
        /// Stores no detail, so itemDetail and avatarDetail keep whatever an earlier call set.
        /// </summary>
        public void SetItemBoxData(string resourceName, int quantity)
        {
            SetItemBox(resourceName, quantity);
        }

        public void SetItemBoxData(ItemDetail _itemDetail, int quantity)
        {
            itemDetail = _itemDetail;
            SetItemBox(itemDetail, quantity);
        }

        public void SetItemBoxData(AvatarDetail _avatarDetail)
        {
            avatarDetail = _avatarDetail;
            SetItemBox(avatarDetail);
        }
    }
}
