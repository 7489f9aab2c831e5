/*
 * A store button that grants goldValue balls when an in-app purchase succeeds. The purchase
 * callbacks only record the outcome and set dirty. The next Update hides the waiting spinner and,
 * on success, adds the gold to SaveGame.Ball.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAPGoldButton : MonoBehaviour
{
    [SerializeField]
    private int goldValue;
    [SerializeField]
    private Text textValue;
    [SerializeField]
    private Waiting waiting;
    bool dirty;
    bool purchaseComplete;

    void OnValidate()
    {
        // Editor-only label refresh, such as "+500" for a goldValue of 500.
        textValue.text = string.Format("+{0}", goldValue);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (dirty)
        {
            // Clearing dirty first means each callback is applied once, so one purchase credits
            // the gold once.
            dirty = false;
            waiting.gameObject.SetActive(false);
            if (purchaseComplete)
            {
                SaveGame.Ball += goldValue;
            }
            else
            {

            }
        }
    }

    public void OnPurchaseComplete(Product product)
    {
        dirty = true;
        purchaseComplete = true;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        dirty = true;
        purchaseComplete = false;
    }
}
