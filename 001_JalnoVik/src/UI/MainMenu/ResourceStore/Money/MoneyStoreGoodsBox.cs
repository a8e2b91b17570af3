/*
 * Holds one money pack's data and shows it in the shared goods box layout.
 */
namespace JalnoVik.UI.MainMenu.ResourceStore.Money
{
    public class MoneyStoreGoodsBox : StoreGoodsBox
    {
        private ResourceGoodsData resourceGoodsData;
        public ResourceGoodsData ResourceGoodsData
        {
            get { return resourceGoodsData; }
        }

        public MoneyStoreGoodsBox() { }

        /// <summary>
        /// The data is stored first, so the ResourceGoodsData property read by the button returns
        /// this pack; the pack's value is shown as the quantity.
        /// </summary>
        public void SetMoneyStoreGoodsBox(ResourceGoodsData goodsData)
        {
            resourceGoodsData = goodsData;
            SetStoreGoodsBox(resourceGoodsData.goodsID, resourceGoodsData.value, resourceGoodsData.price);
        }
    }
}
