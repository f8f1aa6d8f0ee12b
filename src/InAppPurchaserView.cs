using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using thelab.mvc;

/// <summary>
/// Unity IAP listener view that registers visible shop packages as consumables, validates receipts
/// and hands verified purchases to the application.
/// </summary>
public class InAppPurchaserView : View, IStoreListener
{
    private IStoreController _storeController;
    private IExtensionProvider _storeExtensionProvider;

    public InAppPurchaserView()
    {
    }

    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (_storeController == null)
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            var shoppackages = GameData.Instance.ShopPackages;
            foreach( var item in shoppackages){
              var productid = item.Value.Id.ToString();
              // Hidden packages are never registered, so WithID finds no product for them and
              // Purchase does nothing.
              if( !item.Value.IsVisible )
                  continue;
              // The same id is used for both stores.
              builder.AddProduct(productid, ProductType.Consumable, new IDs
              {
                { productid, GooglePlay.Name},
                { productid, AppleAppStore.Name},
              });
            }

            // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
            // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return _storeController != null && _storeExtensionProvider != null;
    }


    /// <summary>
    /// Precondition: OnInitialized must have run, since _storeController is null until then.
    /// </summary>
    public Product GetProductInfo(string id)
    {
        return _storeController.products.WithID(id);
    }

    public void Purchase(string id)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            /// Buy the consumable product using its general identifier. 
            Product product = _storeController.products.WithID(id);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // ProcessPurchase's failure branches and OnPurchaseFailed hide this panel again.
                Notify("lobby.loadingPanel@show");
                // Buy the product, expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                _storeController.InitiatePurchase(product);
            }
        }
    }


    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... stop.
            return;
        }

    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Overall Purchasing system, configured with products for this application.
        _storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _storeExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("OnInitializeFailed\n" + error.ToString());
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {

        // A receipt-less purchase is still returned as Complete, so it is not redelivered; it
        // hides the loading panel and, outside the editor, shows the failure alert.
        if (!args.purchasedProduct.hasReceipt)
        {
            if (!Application.isEditor)
            {
                OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000172), OMTUtility.GetGameString(105000174), null);
            }
            Notify("lobby.loadingPanel@hide");
            return PurchaseProcessingResult.Complete;
        }


        // Validate throws IAPSecurityException when the receipt does not match the tangle data or
        // this bundle identifier; the catch below then grants nothing.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }

            // Only reached when validation did not throw. Unlike the failure paths, this one
            // leaves the loading panel shown.
            OnCompletePurchase(args.purchasedProduct.definition.id, args.purchasedProduct.transactionID, args.purchasedProduct.receipt);

        }
        catch (IAPSecurityException)
        {

            Debug.Log("Invalid receipt, not unlocking content");
            Notify("lobby.loadingPanel@hide");
            OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000172), OMTUtility.GetGameString(105000174), null);
        }


        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Notify("lobby.loadingPanel@hide");
        OMTUtility.ShowAlertWindow(OMTUtility.GetGameString(105000172), OMTUtility.GetGameString(105000174), null);
    }

    private void OnCompletePurchase(string purchaseProductId, string transactionId, string receipt = null)
    {
        Debug.LogFormat("OnCompletePurchase - {0} , {1}", purchaseProductId, transactionId);

        // Stops scaled game time before handing the purchase to the application.
        Time.timeScale = 0;

        // Precondition: app must be a GameApplication; the as cast yields null otherwise.
        GameApplication app = this.app as GameApplication;
        app.RequestPurchase(purchaseProductId, transactionId);
    }

}
