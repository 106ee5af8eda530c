using Prime31;
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
    // The one purchase: every mode without limits, and no ads.
    public string productId = "premium";

    public bool isPurchased()
    {
        return StoreKitManager.isProductPurchased(productId);
    }
}
