/*
 * Init reads a JSON list of product ids, registers each as a consumable and starts store
 * initialization, whose result arrives through OnInitialized or OnInitializeFailed. PurchaseItem
 * checks readiness and availability, stores the caller's three result callbacks and starts the
 * purchase. The store later answers through ProcessPurchase or OnPurchaseFailed, and each one
 * clears the stored callbacks before calling one of them. Only one purchase's callbacks are held
 * at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's in-app purchases over the store: the product ids come from Resources/IAPProducts, each
/// purchase reports back through the callbacks its caller hands in.
/// </summary>
public class Purchaser : IStoreListener
{
    [Serializable]
    private class ProductsList
    {
        /// <summary>
        /// JsonUtility fills this field from a top-level "products" array in the resource's text.
        /// </summary>
        public List<string> products = new List<string>();
    }

    private IStoreController storeController;

    public bool errorInitialiazingPurchases;

    private Action<string> onPurchaseComplete;
    private Action onPurchaseError;
    private Action<PurchaseFailureReason> onPurchaseFailed;

    public void Init()
    {
        // Returns early once the store has answered with a controller.
        if (IsInitialized())
            return;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        TextAsset file = Resources.Load<TextAsset>("IAPProducts");
        foreach (string id in JsonUtility.FromJson<ProductsList>(file.text).products)
            builder.AddProduct(id, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return storeController != null;
    }

    public Product[] GetAllProducts()
    {
        // Null, not an empty array, while the store is not ready.
        return IsInitialized() ? storeController.products.all : null;
    }

    public void PurchaseItem(string id, Action notReady, Action notPurchasable, Action<string> onComplete, Action onError, Action<PurchaseFailureReason> onFailed)
    {
        if (!IsInitialized())
        {
            notReady();
            return;
        }
        Product product = storeController.products.WithID(id);
        if (product == null || !product.availableToPurchase)
        {
            notPurchasable();
            return;
        }
        // Starting a new purchase replaces any callbacks still held from an earlier one.
        onPurchaseComplete = onComplete;
        onPurchaseError = onError;
        onPurchaseFailed = onFailed;
        storeController.InitiatePurchase(product);
    }

    /// <summary>
    /// The products are consumables, which the store gives back by itself: nothing is left to ask.
    /// onRestored hears whether the store could be asked.
    /// </summary>
    public void RestorePurchases(Action<bool> onRestored)
    {
        Debug.Log("RestorePurchases: " + (IsInitialized() ? "no purchases to restore" : "store not initialized"));
        onRestored(IsInitialized());
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        errorInitialiazingPurchases = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchaser init failed: " + error);
        errorInitialiazingPurchases = true;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Copied and then cleared before the call, so a callback that starts another purchase
        // keeps its new callbacks. Returning Complete tells the store no later confirmation will
        // follow.
        Action<string> callback = onPurchaseComplete;
        ClearCallbacks();
        if (callback != null)
            callback(e.purchasedProduct.receipt);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Action<PurchaseFailureReason> failed = onPurchaseFailed;
        Action error = onPurchaseError;
        ClearCallbacks();
        // The failure-reason callback takes precedence; onError runs only when no failure callback
        // was given.
        if (failed != null)
            failed(reason);
        else if (error != null)
            error();
    }

    private void ClearCallbacks()
    {
        onPurchaseComplete = null;
        onPurchaseError = null;
        onPurchaseFailed = null;
    }
}
