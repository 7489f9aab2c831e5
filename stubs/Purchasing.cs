// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service: the IAP button that a scene
// wires to the game. The store answers unpaid; only a test's own call to PayNextPurchase makes it pay.
using System;

namespace UnityEngine.Purchasing;

public class Product { }

public enum PurchaseFailureReason { PaymentDeclined }

public class IAPButton : MonoBehaviour
{
    static bool pays;
    public Action<Product> onPurchaseComplete;
    public Action<Product, PurchaseFailureReason> onPurchaseFailed;

    public static void PayNextPurchase() { pays = true; }

    public void Purchase()
    {
        bool paid = pays;
        pays = false;
        Engine.Later(0.5f, () =>
        {
            if (paid) onPurchaseComplete(new Product());
            else onPurchaseFailed(new Product(), PurchaseFailureReason.PaymentDeclined);
        });
    }
}
