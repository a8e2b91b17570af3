/*
 * Shows a confirmation popup for retiring a unit, with its retire price and the number of small,
 * medium and large experience books for its sport that retiring gives. ShowPopup fills the unit
 * box and price, loads one book icon per size, and writes the three counts that
 * CalculateRetireBook returns in small, medium, large order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using CyroNix;
using JalnoVik.Data;

namespace JalnoVik.UI.MainMenu.Team
{
    public class UnitRetirePopupPanel : BasePopupPanel
    {
        [SerializeField]
        private CommonUnitBox unitBox;
        [SerializeField]
        private TextMeshPro priceText;

        [SerializeField]
        private SpriteRenderer smallBookIcon;
        [SerializeField]
        private SpriteRenderer mediumBookIcon;
        [SerializeField]
        private SpriteRenderer largeBookIcon;

        [SerializeField]
        private TextMeshPro smallQuantityText;
        [SerializeField]
        private TextMeshPro mediumQuantityText;
        [SerializeField]
        private TextMeshPro largeQuantityText;


        public void SetSortingLayer(string sortingLayer)
        {
            unitBox.SetSortingLayer(sortingLayer);
        }

       /// <summary>
       /// Ignored while the popup is already open, so a second call cannot replace the unit being
       /// shown.
       /// </summary>
       public void ShowPopup(PopupDetail _popupDetail, UnitData unitData)
        {
            if (!isPopupActive)
            {
                popupDetail = _popupDetail;
                popupTextMessage.text = popupDetail.message;

                unitBox.SetUnitBoxData(unitData);
                // Price comes from the retire cost table indexed by the rank's numeric value, the
                // same lookup the team detail panel uses.
                priceText.text = TransactionCostData.RetireCost[(int)unitData.Rank].ToString();

                gameObject.SetActive(true);

                // Book IDs are derived from the unit's sport and used directly as sprite names in
                // the "ui/item" bundle.
                string smallBookID = ItemData.GetExpBookID(unitData.SportID, BookSize.Small);
                string mediumBookID = ItemData.GetExpBookID(unitData.SportID, BookSize.Medium);
                string largeBookID = ItemData.GetExpBookID(unitData.SportID, BookSize.Large);

                smallBookIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/item", smallBookID);
                mediumBookIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/item", mediumBookID);
                largeBookIcon.sprite = AssetBundleManager.RequestAsset<Sprite>("ui/item", largeBookID);

                List<int> quantity = CalculateRetireBook(unitData);

                smallQuantityText.text = quantity[0].ToString();
                mediumQuantityText.text = quantity[1].ToString();
                largeQuantityText.text = quantity[2].ToString();

                DoShowEffect(ActivatePopup);
            }
        }

       /// <summary>
       /// Turns rank and level into an experience total, 5 * Level^factor plus a fixed amount per
       /// rank, then splits a percentage of that total into three book counts, always in small,
       /// medium, large order. A rank outside the switch keeps factor 1 and no fixed amount, which
       /// gives 5 * Level.
       /// </summary>
       private List<int> CalculateRetireBook(UnitData unitData)
        {
            double calculationFactor = 1f;
            int expUnitsInventory = 0;

            switch (unitData.Rank)
            {
                case UnitRank.E:
                    {
                        calculationFactor = 1.2050F;
                        expUnitsInventory = 20;
                        break;
                    }
                case UnitRank.D:
                    {
                        calculationFactor = 1.3120F;
                        expUnitsInventory = 45;
                        break;
                    }
                case UnitRank.C:
                    {
                        calculationFactor = 1.4550F;
                        expUnitsInventory = 145;
                        break;
                    }
                case UnitRank.B:
                    {
                        calculationFactor = 1.5645F;
                        expUnitsInventory = 395;
                        break;
                    }
                case UnitRank.A:
                    {
                        calculationFactor = 1.6356F;
                        expUnitsInventory = 995;
                        break;
                    }
                case UnitRank.S:
                    {
                        calculationFactor = 1.73188F;
                        expUnitsInventory = 1995;
                        break;
                    }
                case UnitRank.SS:
                    {
                        calculationFactor = 1.77627F;
                        expUnitsInventory = 3995;
                        break;
                    }
                case UnitRank.SSS:
                    {
                        calculationFactor = 1.82178F;
                        expUnitsInventory = 9995;
                        break;
                    }
            }

            // Example: rank E at level 10 gives 5 * 10^1.205 ≈ 80.16, plus 20, for about 100.16.
            double totalRetireExpUnit = (5 * Math.Pow(unitData.Level, calculationFactor)) + expUnitsInventory;

            List<int> returnQuantity = new List<int>();

            // Higher totals shift the split toward bigger books: below 100 it is 10% small; below
            // 500, 5% small and 5% medium; below 1667, 2/4/4%; below 6250, 1/3/6%; above that,
            // 0/2/8%. Each count is floored, so the rank E level 10 total of about 100.16 yields 5
            // small, 5 medium and 0 large, while rank E at level 1 (total 25) yields 2 small only.
            if (totalRetireExpUnit < 100)
            {
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 10/100f));
                returnQuantity.Add(0);
                returnQuantity.Add(0);
            }
            else if (totalRetireExpUnit < 500)
            {
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 5 / 100f));
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 5 / 100f));
                returnQuantity.Add(0);
            }
            else if (totalRetireExpUnit < 1667)
            {
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 2 / 100f));
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 4 / 100f));
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 4 / 100f));
            }              
            else if (totalRetireExpUnit < 6250)
            {
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 1 / 100f));
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 3 / 100f));
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 6 / 100f));
            }
            else
            {
                returnQuantity.Add(0);
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 2 / 100f));
                returnQuantity.Add((int)Math.Floor(totalRetireExpUnit * 8 / 100f));
            }

            return returnQuantity;
        }
    }
}
