/*
 * Six in-app products, each tagged by CustomDescription with a store product identifier and the
 * type Consumable.
 */
using CyroNix.Utility;

namespace CyroNix.IAP
{
    public enum IAPProduct
    {
        /// <summary>
        /// Members are numbered 0 to 5 by position, so reordering them changes their stored values.
        /// </summary>
        [CustomDescription("com.cyronix.jalnovik.iap001", "Consumable")]
        STO10001,

        [CustomDescription("com.cyronix.jalnovik.iap002", "Consumable")]
        STO10002,

        [CustomDescription("com.cyronix.jalnovik.iap003", "Consumable")]
        STO10003,

        [CustomDescription("com.cyronix.jalnovik.iap004", "Consumable")]
        STO10004,

        [CustomDescription("com.cyronix.jalnovik.iap005", "Consumable")]
        STO10005,

        [CustomDescription("com.cyronix.jalnovik.iap006", "Consumable")]
        STO10006
    }
}
