  /*
   * Connects the game to Unity In-App Purchasing and turns completed store transactions into game
   * rewards. InitializePurchasing registers the remove-ads product, every skin sold for real money
   * and every regular offer, and the store later reports back through OnInitialized,
   * ProcessPurchase or OnPurchaseFailed. The Buy methods first store the coin and gem bonus and
   * the UI origin in static fields, then start the purchase. ProcessPurchase reads those fields,
   * removes ads, unlocks boats or credits currency, and reports the transaction to analytics and
   * Tenjin. Error and status messages go through ShowError, which also turns UI interactivity back
   * on.
   */
  using UnityEngine;
 using UnityEngine.Purchasing;
 using System.Collections.Generic;
 using System;
 using GameAnalyticsSDK;
 using Localization;
 
 // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
 public class Purchaser : MonoBehaviour, IStoreListener
 {
   public static string kProductIDConsumable = "consumable";
   /// <summary>
   /// Holds the remove-ads product ID. InitializePurchasing overwrites it with androidConsumable,
   /// and ProcessPurchase compares purchased IDs against it to pick the remove-ads branch.
   /// </summary>
   public static string kProductIDNonConsumable = "gardenix.flippyrace.noads";
 
   public static string kProductIDSubscription = "subscription";
 
   public static string androidConsumable = "gardenix.flippyrace.noads";
   public static string iOSNonConsumable = "gardenix.flippyrace.noads";
 
   // Apple App Store-specific product identifier for the subscription product.
   private static string kProductNameAppleSubscription =
     "com.unity3d.subscription.new";
 
   // Google Play Store-specific product identifier subscription product.
   private static string kProductNameGooglePlaySubscription =
     "com.unity3d.subscription.original";
 
   /// <summary>
   /// The two references are set together in OnInitialized, and IsInitialized checks both. They are
   /// static, so a second Purchaser instance sees the same store.
   /// </summary>
   private static IStoreController m_StoreController;
   private static IExtensionProvider m_StoreExtensionProvider;
 
   /// <summary>
   /// Set only by RestorePurchases and cleared by every Buy call, so ProcessPurchase can tell a
   /// restored remove-ads purchase from a new one and skip the success popup.
   /// </summary>
   private bool restoring = false;
 
   void Awake()
   {
     // Publishes this instance globally. Other scripts reach the purchaser only through
     // The.purchaser.
     The.purchaser = this;
   }
 
   /// <summary>
   /// These bonuses are stored before a purchase starts and read in ProcessPurchase when the store
   /// calls back. Each one is reset to 0 once it has been credited, so a later callback cannot
   /// grant it twice.
   /// </summary>
   private static int bonusCoins = 0;
   private static int bonusGems = 0;
 
   /// <summary>
   /// Starting point of the currency fly effect. Buy calls only overwrite it with a non-null
   /// source, so an earlier origin stays in use when the next call passes none.
   /// </summary>
   private static Transform currencyOrigin = null;
 
   void Start()
   {
     InitializePurchasing();
   }
 
   public void InitializePurchasing()
   {
     // Re-initializing would rebuild the product lists and register with the store a second time,
     // so an existing connection is kept.
     if (IsInitialized())
     {
       return;
     }
 
     // BuyBoat and ProcessPurchase use these lists as the set of known product IDs. They stay null
     // until this method runs.
     boatStrings = new List<string>();
     consumables = new List<string>();
 
     var builder = ConfigurationBuilder.Instance(
       StandardPurchasingModule.Instance());
 
     //add the remove ads IAP
     kProductIDNonConsumable = androidConsumable;
     builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);
 
     //add the boat skins
     foreach (ShipSkin skin in The.gameLogic.shipSkins)
     {
       // Only skins flagged for real currency are registered, always under their Android purchase
       // string. ProcessPurchase matches purchased IDs against that same string.
       if (skin.buyForRealCurrency)
       {
         builder.AddProduct(skin.androidPurchaseString, ProductType.NonConsumable);
         boatStrings.Add(skin.androidPurchaseString);
       }
     }
 
     //add the consumables
     foreach (OfferData offerData in The.gameUI.storeMenu.regularOffers)
     {
       // Every regular store offer is registered as a consumable under its Android ID, so it can
       // be bought more than once.
       builder.AddProduct(offerData.purchaseIdAndroid, ProductType.Consumable);
       consumables.Add(offerData.purchaseIdAndroid);
     }
 
     // Initialization finishes asynchronously. Until OnInitialized sets the store references,
     // IsInitialized returns false and purchases report "couldNotConnect".
     UnityPurchasing.Initialize(this, builder);
 
 
   }
 
 
   private bool IsInitialized()
   {
     // Only say we are initialized if both the Purchasing references are set.
     return m_StoreController != null && m_StoreExtensionProvider != null;
   }
 
   public void BuyConsumable()
   {
     // Buy the consumable product using its general identifier. Expect a response either
     // through ProcessPurchase or OnPurchaseFailed asynchronously.
     BuyProductID(kProductIDNonConsumable);
   }
 
   public void BuyRemoveAds()
   {
     // Interactivity comes back when ShowError runs or when the purchase flow reaches a screen
     // that restores it.
     The.gameUI.DisableInteractivity();
     BuyRemoveAds(0, 0, null);
   }
 
   public void BuyRemoveAds(int bonusCoins = 0, int bonusGems = 0,
     Transform gemSource = null)
   {
     // Var.adsEnabled is false once the remove-ads product is owned, so a second purchase is
     // refused with "alreadyPurchased".
     if (!Var.adsEnabled)
     {
       ShowError("alreadyPurchased");
       return;
     }
 
     if (!GameLogic.CheckInternetConnection())
     {
       ShowError("couldNotConnect");
       return;
     }
 
     The.gameUI.ShowBlocker("contactingStore");
 
     restoring = false;
 
     if (gemSource != null)
     {
       currencyOrigin = gemSource;
     }
 
     if (!IsInitialized())
     {
       // Otherwise ...
       ShowError("couldNotConnect");
     }
 
     // The bonus goes into the static fields because the reward is applied later, in
     // ProcessPurchase, and not here.
     Purchaser.bonusCoins = bonusCoins;
     Purchaser.bonusGems = bonusGems;
 
     BuyProductID(kProductIDNonConsumable);
   }
 
   public void BuyBoat(string boatID, int bonusCoins = 0, int bonusGems = 0,
     Transform gemSource = null)
   {
     if (!GameLogic.CheckInternetConnection())
     {
       ShowError("couldNotConnect");
       return;
     }
     // Boat IDs that were never registered are ignored without any message, and the blocker is
     // never shown for them.
     if (!boatStrings.Contains(boatID))
     {
       return;
     }
 
     The.gameUI.ShowBlocker("contactingStore");
 
     restoring = false;
 
     if (gemSource != null)
     {
       currencyOrigin = gemSource;
     }
 
     if (!IsInitialized())
     {
       // Otherwise ...
       ShowError("couldNotConnect");
     }
 
     Purchaser.bonusCoins = bonusCoins;
     Purchaser.bonusGems = bonusGems;
 
     BuyProductID(boatID);
   }
 
   public void BuyConsumable(string consumableID, int bonusCoins = 0, int bonusGems = 0,
     Transform gemSource = null)
   {
     if (!GameLogic.CheckInternetConnection())
     {
       ShowError("couldNotConnect");
       return;
     }
 
     The.gameUI.ShowBlocker("contactingStore");
 
     restoring = false;
 
     if (gemSource != null)
     {
       currencyOrigin = gemSource;
     }
 
     if (!IsInitialized())
     {
       // Otherwise ...
       ShowError("couldNotConnect");
     }
 
     Purchaser.bonusCoins = bonusCoins;
     Purchaser.bonusGems = bonusGems;
 
     Debug.LogError("currency origin 1: " + currencyOrigin);
     BuyProductID(consumableID);
     Debug.LogError("currency origin 2: " + currencyOrigin);
   }
 
 
   public void BuySubscription()
   {
     // Buy the subscription product using its the general identifier. Expect a response either
     // through ProcessPurchase or OnPurchaseFailed asynchronously.
     BuyProductID(kProductIDSubscription);
   }
 
   public void ShowError(string errorKey = "couldNotConnect")
   {
     // The key is swapped for its localized text. If no LocalizationManager is in the scene, a
     // fixed English message is shown instead.
     errorKey = LocalizationManager.Instance ?
       LocalizationManager.Instance.GetLocalizedValue(errorKey, null)
       : "No Localization Manager in Scene";
     // Any exception while filling the error text or opening the popup is swallowed, so a missing
     // UI object does not break the purchase callbacks.
     try
     {
       The.gameUI.errorText.text = errorKey;
 
       MenuScreen.Open("ErrorPopup", true);
       The.gameUI.EnableInteractivity();
     }
     catch { }
   }
 
   /// <summary>
   /// Returns the store's localized price string, or null if the store is not initialized or the
   /// lookup throws. Callers must handle null.
   /// </summary>
   public string GetPrice(string productID)
   {
     if (!IsInitialized())
     {
       return null;
     }
 
     try
     {
       return m_StoreController.products.WithID(productID).metadata.localizedPriceString;
     }
     catch
     {
       return null;
     }
   }
 
   /// <summary>
   /// Every Buy method funnels into this one. A product that is missing or not available on this
   /// store gives "purchaseNotCompleted", and an uninitialized store gives "couldNotConnect".
   /// </summary>
   private void BuyProductID(string productId)
   {
     // If Purchasing has been initialized ...
     if (IsInitialized())
     {
       // ... look up the Product reference with the general product identifier and the Purchasing 
       // system's products collection.
       Product product = m_StoreController.products.WithID(productId);
 
       // If the look up found a product for this device's store and that product is ready to be sold ... 
       if (product != null && product.availableToPurchase)
       {
         // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
         // asynchronously.
         m_StoreController.InitiatePurchase(product);
         The.gameUI.ShowBlocker("contactingStore");
 
       } else
       {
         ShowError("purchaseNotCompleted");
         // ... report the product look-up failure situation  
         Debug.Log(
           "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
       }
     } else
     {
       ShowError("couldNotConnect");
       // ... report the fact Purchasing has not succeeded initializing 
       Debug.Log("BuyProductID FAIL. Not initialized.");
     }
   }
 
   // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
   // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
   public void RestorePurchases()
   {
     if (!IsInitialized())
     {
       ShowError("couldNotConnect");
       return;
     }
     // Restored products must not grant currency again, so any bonus left from an earlier Buy call
     // is cleared.
     bonusCoins = 0;
     bonusGems = 0;
 
     // From here on, ProcessPurchase treats remove-ads callbacks as restores and shows no "ads
     // removed" popup.
     restoring = true;
 
     // If we are running on an Apple device ... 
     if (Application.platform == RuntimePlatform.IPhonePlayer ||
       Application.platform == RuntimePlatform.OSXPlayer)
     {
       // A restore is requested only while ads are still enabled. If remove-ads is already owned,
       // the code falls through to the immediate "purchasesRestored" message.
       if (Var.adsEnabled)
       {
         The.gameUI.ShowBlocker("contactingStore");
 
         // ... begin restoring purchases
         m_StoreExtensionProvider.GetExtension<IAppleExtensions>()
           .RestoreTransactions((result) =>
           {
             // The first phase of restoration. If no more responses are received on ProcessPurchase then 
             // no purchases are available to be restored.
             if (result)
             {
 
               MenuScreen.Close("IntegrationLoading", false, true);
 
               The.gameUI.ShowBlocker("restoringPurchases");
               LeanTween.delayedCall(1.5f, delegate ()
               {
                 ShowError("purchasesRestored");
               }).setUseEstimatedTime(true);
             }
           });
         // Returning here prevents the generic "purchasesRestored" message below from showing
         // while the Apple restore is still running.
         return;
       }
     }
 
     // Nothing to restore on this platform.
     ShowError("purchasesRestored");
   }
 
 
   //  
   // --- IStoreListener
   //
 
   public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
   {
     // Purchasing has succeeded initializing. Collect our Purchasing references.
     try
     {
       // The loading screen is closed first. Any exception from that is ignored so the store
       // references below are still stored.
       MenuScreen.Close("IntegrationLoading", false, true);
     }
     catch
     {
 
     }
     Debug.Log("OnInitialized: PASS");
 
     // Overall Purchasing system, configured with products for this application.
     m_StoreController = controller;
     // Store specific subsystem, for accessing device-specific store features.
     m_StoreExtensionProvider = extensions;
   }
 
   public void OnInitializeFailed(InitializationFailureReason error)
   {
     // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
     Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
 
     // No case changes state. The failure is only logged, so IsInitialized stays false and later
     // purchases report "couldNotConnect".
     switch (error)
     {
       case InitializationFailureReason.AppNotKnown:
         break;
       case InitializationFailureReason.PurchasingUnavailable:
         // Ask the user if billing is disabled in device settings.
         break;
       case InitializationFailureReason.NoProductsAvailable:
         // Developer configuration error; check product metadata.
         break;
     }
   }
 
   private static List<string> boatStrings;
   private static List<string> consumables;
 
 
   public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
   {
     string productId = args.purchasedProduct.definition.id;
     // A product not registered by InitializePurchasing, and not the hard-coded remove-ads ID, is
     // left Pending without granting anything.
     if (!boatStrings.Contains(productId) && !consumables.Contains(productId)
         && productId != "gardenix.flippyrace.noads"
     )
     {
       return PurchaseProcessingResult.Pending;
     }
 
     try
     {
       MenuScreen.Close("IntegrationLoading", false, true);
 
     }
     catch
     {
     }
     Debug.LogError("currency origin 3: " + currencyOrigin);
 
     // This branch runs for the remove-ads product, and for any product while
     // Var.remove_ads_with_purchase is set. In both cases ads are disabled.
     if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal) || Var.remove_ads_with_purchase)
     {
       Debug.Log(String.Format("ProcessPurchase: PASS. Product: '{0}'",
         args.purchasedProduct.definition.id));
 
       // The success popup needs all three conditions: this is not a restore, ads were still
       // enabled, and the ID is exactly the remove-ads product.
       if (!restoring && Var.adsEnabled &&
           String.Equals(args.purchasedProduct.definition.id,
             kProductIDNonConsumable, StringComparison.Ordinal))
       {
         NativePopups.ShowMessagePopup(
         LocalizationManager.Instance?
           LocalizationManager.Instance.GetLocalizedValue("adsRemoved", null)
           : "No Localization Manager in Scene",
           LocalizationManager.Instance ?
          LocalizationManager.Instance.GetLocalizedValue("transactionSuccessful", null)
          : "No Localization Manager in Scene"
         );
       }
       Var.adsEnabled = false;
 
       if (The.gameUI.storeMenu.open)
       {
         The.gameUI.storeMenu.Refresh(false);
       }
 
       // This analytics event fires only when the purchased ID equals kProductIDConsumable.
       if (kProductIDConsumable == args.purchasedProduct.definition.id)
       {
         GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined,
           "IAP", "Remove ads");
         UnityEngine.Analytics.AnalyticsEvent.IAPTransaction("removeAds",
           ((float)args.purchasedProduct.metadata.localizedPrice),
           kProductIDNonConsumable);
       }
 
       // Destroying the banner, saving and updating the menus run inside a try. A failure in any
       // of them is ignored so the boat and currency handling below still runs.
       try
       {
         Heyzap.HZBannerAd.Destroy();
         Var.SaveData();
 
         if (Var.tutorialCompleted)
         {
           The.gameUI.gameOverScreen.removeAdsPurchased.SetActive(true);
 
           if (The.optionsMenu != null)
           {
             The.optionsMenu.removeAdsButton.interactable = Var.adsEnabled;
             The.optionsMenu.removeAdsInactive.SetActive(!Var.adsEnabled);
           }
         }
       }
       catch { }
     }
 
     // For a boat purchase, the loop unlocks the first skin whose Android purchase string matches
     // the ID and then stops.
     if (boatStrings.Contains(args.purchasedProduct.definition.id))
     {
       foreach (ShipSkin skin in The.gameLogic.shipSkins)
       {
 
         if (skin.androidPurchaseString.Equals(args.purchasedProduct.definition.id))
         {
           UnlockBoughtBoat(skin, (float)args.purchasedProduct.metadata.localizedPrice,
             args.purchasedProduct.definition.id);
 
           break;
         }
       }
 
       GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "IAP",
         "Buy Ducky");
       UnityEngine.Analytics.AnalyticsEvent.IAPTransaction("buyDucky",
         ((float)args.purchasedProduct.metadata.localizedPrice),
         args.purchasedProduct.definition.id);
 
       // If the special boat popup is the active screen, it is told that its purchase finished.
       if(MenuScreen.activeScreen == MenuScreen.GetByName("SpecialBoatPopup"))
       {
         The.gameUI.specialBoatPopup.CompletePurchase();
       }
 
       if (The.gameUI.storeMenu.open)
       {
         The.gameUI.storeMenu.Close();
         MenuScreen.Open(The.gameUI.mainScreen);
       }
     }
 
     try
     {
       // A non-zero bonusGems means the matching Buy call promised gems. The amount is added to
       // Var.totalGems.
       if (bonusGems != 0)
       {
         GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "IAP",
           "Buy Gems");
         UnityEngine.Analytics.AnalyticsEvent.IAPTransaction("buyGems",
           ((float)args.purchasedProduct.metadata.localizedPrice),
           args.purchasedProduct.definition.id);
 
         int bonusAmount = bonusGems;
 
         Var.totalGems += bonusAmount;
 
         // The Transform test is false for null or destroyed objects. With a valid origin, gems
         // fly to the counter and 0.8 s later the label counts up over 1.2 s. For example, 100
         // gems plus a 50 bonus makes Var.totalGems 150, and the text tweens from 100 to 150.
         if (currencyOrigin)
         {
           try
           {
             StartCoroutine(The.gameUI.CoinFlyEffect(currencyOrigin.position,
               The.gameUI.secondaryCurrencyText.transform, false));
 
             LeanTween.delayedCall(0.8f, delegate ()
             {
               LeanTween.value(
                 gameObject,
                 delegate (float val)
                 {
                   The.gameUI.secondaryCurrencyText.text = Rennotra.Math.Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
                 },
                 Var.totalGems - bonusAmount, Var.totalGems, 1.2f)
                 .setEaseOutQuad();
             });
           }
           catch
           {
             // If starting the effect throws, the counter is refreshed at once so the label still
             // shows the new total.
             The.gameUI.RefreshCurrency();
             Debug.LogError("gem fly coroutine error");
           }
         } else
         {
           The.gameUI.RefreshCurrency();
         }
 
         if (The.gameUI.offerPopup.open)
         {
           // The offer popup is closed 2.2 s later, after the fly and count animation have had
           // time to play.
           LeanTween.delayedCall(2.2f, delegate
           {
             The.gameUI.offerPopup.Back();
           });
         }
 
         if (The.gameUI.storeMenu.open)
         {
           The.gameUI.storeMenu.Refresh(false);
         }
 
         bonusGems = 0;
       }
 
       if (bonusCoins != 0)
       {
         GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GAProgressionStatus.Undefined, "IAP",
           "Buy Coins");
         UnityEngine.Analytics.AnalyticsEvent.IAPTransaction("buyCoins",
           ((float)args.purchasedProduct.metadata.localizedPrice),
           args.purchasedProduct.definition.id);
 
         int bonusAmount = bonusCoins;
 
         // Coin bonuses go into Var.scoreInRun. The count-up starts from the value minus the
         // bonus, in the same way as gems.
         Var.scoreInRun += bonusAmount;
 
         if (currencyOrigin)
         {
           StartCoroutine(The.gameUI.CoinFlyEffect(currencyOrigin.position,
             The.gameUI.primaryCurrencyText.transform, false));
 
           LeanTween.delayedCall(0.8f, delegate ()
           {
             LeanTween.value(
               gameObject,
               delegate (float val)
               {
                 The.gameUI.primaryCurrencyText.text = Rennotra.Math.Math.GetNumberWithSuffix(val, 2, false, Var.suffixSize);
               },
               (int)Var.scoreInRun - bonusAmount, (int)Var.scoreInRun, 1.2f)
               .setEaseOutQuad();
           });
         } else
         {
           The.gameUI.RefreshCurrency();
         }
 
       bonusCoins = 0;
       }
 
       // The remaining steps build the Tenjin report. The receipt is JSON whose "Payload" string
       // is itself JSON holding "json" and "signature". A missing key throws, and the catch below
       // only logs it.
       double unitPriceDouble =
         decimal.ToDouble(args.purchasedProduct.metadata.localizedPrice);
       string isoCurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
       Dictionary<string, object> receiptWrapper =
         (Dictionary<string, object>)MiniJson.JsonDecode(
           args.purchasedProduct.receipt);
       if (receiptWrapper == null)
       {
         // If the receipt cannot be decoded, the method returns early, after the rewards above
         // have already been applied.
         return PurchaseProcessingResult.Pending;
       }
       string payloadInner = (string)receiptWrapper["Payload"];
       string productID = args.purchasedProduct.definition.id;
 
       Dictionary<string, object> payloadDictionary =
         (Dictionary<string, object>)MiniJson.JsonDecode(payloadInner);
 
       string purchaseData = (string)payloadDictionary["json"];
       string purchaseSignature = (string)payloadDictionary["signature"];
 
       CompletedAndroidPurchase(productID, isoCurrencyCode, 1, unitPriceDouble,
         purchaseData, purchaseSignature);
     }
     catch (System.Exception e)
     {
       Debug.LogError("currency: " + e.Message);
     }
 
     // Pending is returned on this path, and also on both early returns.
     return PurchaseProcessingResult.Pending; // Return the product's fulfillment state to this system.
   }
 
   /// <summary>
   /// Grants the skin through BuySkin, and only after the tutorial, with a non-null skin, plays the
   /// unlock effect and equips it. The transaction is then logged and the save data written.
   /// </summary>
   public void UnlockBoughtBoat(ShipSkin skin, float price, string id)
   {
     The.gameLogic.BuySkin(skin, false);
 
     if (Var.tutorialCompleted && skin != null)
     {
       The.shopMenu.ShowUnlockEffect();
       The.player.SetSkin(skin);
     }
     UnityEngine.Analytics.AnalyticsEvent.IAPTransaction("boughtDucky",
       price, id);
     Var.SaveData();
   }
 
   public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
   {
     // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
     // this reason with the user to guide their troubleshooting actions.
     Debug.Log(
       String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
         product.definition.storeSpecificId, failureReason));
 
     // DuplicateTransaction, UserCancelled and Unknown close the loading screen without an error
     // popup. Every other reason shows "purchaseNotCompleted".
     if (failureReason != PurchaseFailureReason.DuplicateTransaction &&
         failureReason != PurchaseFailureReason.UserCancelled &&
         failureReason != PurchaseFailureReason.Unknown)
     {
       ShowError("purchaseNotCompleted");
     }
     else
     {
       MenuScreen.Close("IntegrationLoading", false, true);
     }
   }
 
   public void CloseErrorPopup()
   {
     MenuScreen.Close("IntegrationLoading", false, true);
     MenuScreen.Close("ErrorPopup", false, true);
   }
 
   /// <summary>
   /// Android reports send the receipt and signature with no transaction ID. The quantity is always
   /// 1 when called from ProcessPurchase.
   /// </summary>
   private static void CompletedAndroidPurchase(string ProductId, string CurrencyCode,
     int Quantity, double UnitPrice, string Receipt, string Signature)
   {
     Tenjin instance = Tenjin.getInstance(Ads.TenjinApiKey);
     instance.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice,
       null, Receipt, Signature);
   }
 
   /// <summary>
   /// iOS reports send a transaction ID and receipt, with no signature.
   /// </summary>
   private static void CompletedIosPurchase(string ProductId, string CurrencyCode,
     int Quantity, double UnitPrice, string TransactionId, string Receipt)
   {
     Tenjin instance = Tenjin.getInstance(Ads.TenjinApiKey);
     instance.Transaction(ProductId, CurrencyCode, Quantity, UnitPrice,
       TransactionId, Receipt, null);
   }
 }
