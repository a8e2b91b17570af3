/*
 * Draws the energy refill panel and fills in the deficit and its diamond cost each time the menu
 * is shown.
 */
using JalnoVik.Data;
using TMPro;
using UnityEngine;

namespace JalnoVik.UI.MainMenu.ResourceStore.Energy
{
    public class EnergyStoreMenuUIController : BaseMenuUIController
    {
        [SerializeField] private GameObject storePanel;
        [SerializeField] private TextMeshPro messageText;
        [SerializeField] private TextMeshPro priceText;

        public void Initialize()
        {
        }

        public override void ShowMenu()
        {
            base.ShowMenu();

            storePanel.SetActive(true);
            // With MaxEnergy 30 and Energy 20 this reads "recover 10 energy", and the price line
            // shows EnergyCost × ceil(10 / 6) = EnergyCost × 2. This is the same formula the
            // controller checks and charges.
            messageText.text = "Would you like to recover " + (PlayerData.MaxEnergy - PlayerData.Energy) + " energy?";
            priceText.text = (TransactionCostData.EnergyCost * Mathf.Ceil((PlayerData.MaxEnergy - PlayerData.Energy) / 6f)).ToString();
        }

        /// <summary>
        /// Hides only the panel while a purchase is in flight; the menu itself stays open.
        /// </summary>
        public void HidePanel()
        {
            storePanel.SetActive(false);
        }

        public override void HideMenu()
        {
            base.HideMenu();
            storePanel.SetActive(false);

            CyroNix.Utility.Messenger.Broadcast("HidePopupMenuEvent");
        }
    }
}
