using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

// Deriving from IStoreListener enables this class to receive messages from Unity Purchasing.
public class IAP : MonoBehaviour, IStoreListener
{

    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Fill this before Init; the product list is read only when purchasing is initialized.
    /// </summary>
    public static List<ProductDefinition> products = new List<ProductDefinition>();

    private static Action<string> _successCallback;
    private static Action _failCallback;
    private static Action _initCallBack;

    private static IAP Inst;
    private static int _cents;
    /// <summary>
    /// Until initialization finishes, each call replaces the pending callback, so only the latest
    /// one runs. Once initialized, calls do nothing and their callback never runs.
    /// </summary>
    public void Init(Action a_initCallBack)
    {
        if (m_StoreController == null)
        {
            _initCallBack = a_initCallBack;
            Inst = this;
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        Debug.Log("InitializePurchasing");

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProducts(products);
        
        UnityPurchasing.Initialize(this, builder);
    }

    private static bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Callbacks and price are static and overwritten on every call, so only one purchase is
    /// tracked at a time. If purchasing is not ready or the product is unavailable, neither
    /// callback is called.
    /// </summary>
    public static void BuyProductID(string productId, Action<string> a_successCallback, Action a_failCallback, int a_cents)
    {

        _successCallback = a_successCallback;
        _failCallback = a_failCallback;
        _cents = a_cents;

        // E.g. with identifier "com.example.game", "coins" becomes "com.example.game.coins".
        productId = makeGameSpecificProductID(productId);

        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: " + productId + " FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public static void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // call back to anyone that cared
        if (_initCallBack != null)
        {
            _initCallBack.Invoke();
            _initCallBack = null;
        }
    }

    /// <summary>
    /// On failure the pending init callback is kept but never invoked.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase - " + args.purchasedProduct.definition.id);

        // Maps the store id back to a neutral item, e.g. "com.example.game.coins" gives
        // "item:coins".
        string item = "item:" + makeGameNeutralProductID(args.purchasedProduct.definition.id);

        // A zero price marks a purchase not started by BuyProductID, such as a restore, and it is
        // granted through SceneController instead of the success callback. _cents is zero only
        // until the first BuyProductID call.
        if (_cents == 0)
        {
            Debug.Log("restoring IAP: " + item);
            SceneController.ProcessReward(null, item);
        }
        else
        {
            Storage.MoneySpent += _cents;
            Debug.Log("spent: " + _cents);

            _successCallback(item);
            // Cleared so the callback fires at most once per purchase.
            _successCallback = null;

            InfluenceMedia.Inst().PostAdvertisingIDStuff("IAP_" + makeGameNeutralProductID(args.purchasedProduct.definition.id));
        }

        // Complete tells Unity Purchasing the transaction is finished and will not be delivered
        // again, so the reward must be granted above.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(product.definition.id + " - " + failureReason);

        // call back to anyone that cared
        if (_failCallback != null)
        {
            _failCallback();
            _failCallback = null;
        }
    }

    public static string makeGameSpecificProductID(string a_productId)
    {
        return Application.identifier + "." + a_productId;
    }

    public static string makeGameNeutralProductID(string a_productId)
    {
        // Removes the prefix wherever it occurs, not only at the start; ids without it come back
        // unchanged.
        return a_productId.Replace(Application.identifier + ".", string.Empty);
    }

    public static Product GetProduct(string a_id)
    {
        // Call only after OnInitialized; before that m_StoreController is null.
        return m_StoreController.products.WithID(a_id);
    }
}
