// Stand-in for Unity IAP (UnityEngine.Purchasing): products and the IAP button, which never sells.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
    }

    /// <summary>A product's ids.</summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }
    }

    /// <summary>A product of the store (public constructor so a test can make one).</summary>
    public class Product
    {
        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; private set; }
    }

    /// <summary>
    /// A purchase button: placed beside a Button, it buys productId on click. There is no store
    /// here, so a click is refused and raises onPurchaseFailed(product, PurchasingUnavailable).
    /// A test makes a purchase succeed by calling onPurchaseComplete.Invoke itself. At start
    /// priceText, when set, shows the product's price from the store (JalleraIAPManager).
    /// </summary>
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }

        public string productId;
        public Text priceText;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void Start()
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(PurchaseProduct);
            }
            if (priceText != null && JalleraIAPManager.Instance != null)
            {
                priceText.text = JalleraIAPManager.Instance.GetPrice(productId);
            }
        }

        private void PurchaseProduct()
        {
            Debug.Log("UnityIAP: purchase of " + productId + " refused (no store here)");
            onPurchaseFailed.Invoke(new Product(new ProductDefinition(productId, productId)), PurchaseFailureReason.PurchasingUnavailable);
        }
    }
}
