/*
 * Describes one store product: its ID, its Unity IAP product type and whether it has been
 * purchased.
 */
using System;

using UnityEngine.Purchasing;

namespace DalraVo.TransportLayer
{
    public enum PurchaseStatus
    {
        NotPurchased,
        Purchased
    }

    [Serializable]
    public class ProductInfo
    {
        public string id;
        public ProductType type;
        public PurchaseStatus purchaseStatus;
    }
}
