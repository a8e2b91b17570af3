/*
 * Binds a diamond goods entry to a store box and shows its store-local price. The goods ID is
 * parsed as an IAPProduct name to look up the price. If the IAP manager is not ready, a
 * placeholder text is shown and a coroutine checks again every second until it is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CyroNix;
using CyroNix.IAP;
using CyroNix.Utility;

namespace JalnoVik.UI.MainMenu.ResourceStore.Diamond
{

    public class DiamondStoreGoodsBox : StoreGoodsBox
    {
        private ResourceGoodsData resourceGoodsData;

        public ResourceGoodsData ResourceGoodsData
        {
            get { return resourceGoodsData; }
        }

        public void SetDiamondStoreGoodsBox(ResourceGoodsData goodsData)
        {
            resourceGoodsData = goodsData;

            if (IAPManager.Instance.IsInitialized())
            {
                // goodsID must exactly match an IAPProduct name, or Enum.Parse throws.
                SetStoreGoodsBox(resourceGoodsData.goodsID, resourceGoodsData.value.ToString(), IAPManager.GetLocalPrice((IAPProduct)System.Enum.Parse(typeof(IAPProduct), resourceGoodsData.goodsID)));
            }
            else
            {
                SetStoreGoodsBox(resourceGoodsData.goodsID, resourceGoodsData.value.ToString(), "Retrieving Price");
                CoroutineHelper.StartQualetraCoroutine(GetLocalPrice());
            }
            
        }

        /// <summary>
        /// Starts a fresh copy of itself through CoroutineHelper rather than looping, so checking
        /// continues with no limit until initialization succeeds.
        /// </summary>
        IEnumerator GetLocalPrice()
        {
            yield return new WaitForSeconds(1);
            if (IAPManager.Instance.IsInitialized())
            {
                SetStoreGoodsBox(resourceGoodsData.goodsID, resourceGoodsData.value.ToString(), IAPManager.GetLocalPrice((IAPProduct)System.Enum.Parse(typeof(IAPProduct), resourceGoodsData.goodsID)));
            }
            else
            {
                CoroutineHelper.StartQualetraCoroutine(GetLocalPrice());
            }
        }

    }

}
