using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.EventSystems;

/*
	This script is used to build products for sale. 
	It also checks whether a purchase receipt has already been processed.
*/


[CreateAssetMenu]
public class IAPItem : ScriptableObject
{
	public Sprite image;
	public string InternalProductID;
	public string description1;
	public string description2;
	public string purchaseSuccessText;
	public string GoogleProductCode;
	public string AppleProductCode;
}

/// <summary>
/// Builds the store catalogue from IAPItem assets and grants rewards when Unity IAP reports a
/// purchase, skipping receipts already recorded.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Static, so a later Purchaser instance sees the existing store connection and skips building
	/// it again.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	// Product identifiers
	public IAPItem ProductSoulGem1;
	public IAPItem ProductSoulGem2;
	public IAPItem ProductSoulGem3;
	public IAPItem ProductSoulGem4;
	public IAPItem AlchemyDelivery1;
	public IAPItem AlchemyRoomUpgrade;
	public IAPItem ProductStarterPackage;

	Action AfterPurchaserInitializedMethod;

	/// <summary>
	/// Holds purchases delivered while GameManager.Instance is still null, since the grant code
	/// below needs it.
	/// </summary>
	public Queue<PurchaseEventArgs> queuedRestoredPurchases;

	public void InitializePurchasing(string playerPlayfabID, LoadingManager _loadingManager, Action HandleAfterInitialzePurchaser)
	{
		AfterPurchaserInitializedMethod = HandleAfterInitialzePurchaser;

		queuedRestoredPurchases = new Queue<PurchaseEventArgs>();

		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			try
			{
				// If we've already connected to Purchasing ...
				if (IsInitialized()) { return;}

				// Create a builder, passing in the standard purchasing module.
				ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

				// Add a product to sell / restore by way of its identifier, associating the general identifier
				// with its store-specific identifiers.
				builder.AddProduct(ProductSoulGem1.InternalProductID, ProductType.Consumable, new IDs { { ProductSoulGem1.GoogleProductCode, GooglePlay.Name }, { ProductSoulGem1.AppleProductCode, AppleAppStore.Name } });
				builder.AddProduct(ProductSoulGem2.InternalProductID, ProductType.Consumable, new IDs { { ProductSoulGem2.GoogleProductCode, GooglePlay.Name }, { ProductSoulGem2.AppleProductCode, AppleAppStore.Name } });
				builder.AddProduct(ProductSoulGem3.InternalProductID, ProductType.Consumable, new IDs { { ProductSoulGem3.GoogleProductCode, GooglePlay.Name }, { ProductSoulGem3.AppleProductCode, AppleAppStore.Name } });
				builder.AddProduct(ProductSoulGem4.InternalProductID, ProductType.Consumable, new IDs { { ProductSoulGem4.GoogleProductCode, GooglePlay.Name }, { ProductSoulGem4.AppleProductCode, AppleAppStore.Name } });
				builder.AddProduct(AlchemyDelivery1.InternalProductID, ProductType.Consumable, new IDs { { AlchemyDelivery1.GoogleProductCode, GooglePlay.Name }, { AlchemyDelivery1.AppleProductCode, AppleAppStore.Name } });
				// Room upgrade and starter package are non-consumable, so the store treats them as
				// owned once and restores them; the rest can be bought repeatedly.
				builder.AddProduct(AlchemyRoomUpgrade.InternalProductID, ProductType.NonConsumable, new IDs { { AlchemyRoomUpgrade.GoogleProductCode, GooglePlay.Name }, { AlchemyRoomUpgrade.AppleProductCode, AppleAppStore.Name } });
				builder.AddProduct(ProductStarterPackage.InternalProductID, ProductType.NonConsumable, new IDs { { ProductStarterPackage.GoogleProductCode, GooglePlay.Name }, { ProductStarterPackage.AppleProductCode, AppleAppStore.Name } });
				// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
				// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
				UnityPurchasing.Initialize(this, builder);
			}
			catch (Exception e)
			{
				// On this path the after-initialize callback is never invoked; the loading manager
				// is told loading failed instead.
				_loadingManager.SetLoadingErrorMessage("Failed to initialize and/or restore in-app p.", e);
				_loadingManager.BroadCast(LoadingManager.LoadingState.FAILED_LOAD);
			}
		}
	}

	// ASYNC - OnInitialized / OnInitialized Failed

	private bool IsInitialized()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyConsumable(IAPItem listing)
	{
		// Both Buy methods behave identically; the product type only matters in the catalogue
		// built above.
		BuyProductID(listing.InternalProductID);
	}

	public void BuyNonConsumable(IAPItem listing)
	{
		BuyProductID(listing.InternalProductID);
	}

	void BuyProductID(string productId)
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
			Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				// WithID returns null when the ID was not added to the builder in
				// InitializePurchasing.
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			// Otherwise ...
			else
			{
				// ... report the product look-up failure situation  
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Otherwise ...
		else
		{
			//Need To Connect Error
			GameManager.Instance.ui.iapFailureScreen.ShowIAPFailure("Cannot connect to store. Please try again shortly.");
			// Only the not-initialized case shows a message to the player; a missing or
			// unavailable product is only logged.
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
	// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
	public void RestorePurchases()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized())
		{
			// ... stop restoring.
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			// ... begin restoring purchases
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
	}


	//  
	// --- IStoreListener
	//

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;

		// Called on success and on failure alike, so loading continues either way.
		AfterPurchaserInitializedMethod();
	}


	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded; continue loading without it.
		AfterPurchaserInitializedMethod();
	}


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{

		// Returning Complete tells Unity IAP the transaction is finished and will not be delivered
		// again, so this queue is the only record of it.
		if (GameManager.Instance == null)
		{
			if (queuedRestoredPurchases == null) { queuedRestoredPurchases = new Queue<PurchaseEventArgs>(); }

			queuedRestoredPurchases.Enqueue(args);

			return PurchaseProcessingResult.Complete;
		}

		string receipt = args.purchasedProduct.receipt;
		// A null or empty receipt skips the duplicate check, so such a purchase is always granted.
		if (receipt != null)
		{
			if (receipt != string.Empty)
			{
				if (GameManager.Instance.AlreadyHasReceipt(receipt))
				{
					Debug.Log("Item already owned: " + args.purchasedProduct.definition.id);
					return PurchaseProcessingResult.Complete;
				}
			}
		}

		// Ordinal comparison: the product ID must match the asset's InternalProductID exactly,
		// including case.
		if (String.Equals(args.purchasedProduct.definition.id, ProductSoulGem1.InternalProductID, StringComparison.Ordinal))
		{
			// Gem amounts per pack: 100, 250, 500, 1000; the starter package also gives 250.
			GameManager.Instance.AddSoulGem(100);
			GameManager.Instance.ParticleAt(2, GameManager.Instance.ui.playWindow.soulgemText.transform.position);
			GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(ProductSoulGem1);
			// The receipt is recorded before saving so the saved state already marks it as
			// processed; a later redelivery of the same receipt is then skipped above.
			GameManager.Instance.AddIAPReceipt(receipt);
			GameManager.Instance.SaveLocalAndOnlineSections(true);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, ProductSoulGem2.InternalProductID, StringComparison.Ordinal))
		{
			GameManager.Instance.AddSoulGem(250);
			GameManager.Instance.ParticleAt(2, GameManager.Instance.ui.playWindow.soulgemText.transform.position);
			GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(ProductSoulGem2);
			GameManager.Instance.AddIAPReceipt(receipt);
			GameManager.Instance.SaveLocalAndOnlineSections(true);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, ProductSoulGem3.InternalProductID, StringComparison.Ordinal))
		{
			GameManager.Instance.AddSoulGem(500);
			GameManager.Instance.ParticleAt(2, GameManager.Instance.ui.playWindow.soulgemText.transform.position);
			GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(ProductSoulGem3);
			GameManager.Instance.AddIAPReceipt(receipt);
			GameManager.Instance.SaveLocalAndOnlineSections(true);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, ProductSoulGem4.InternalProductID, StringComparison.Ordinal))
		{
			GameManager.Instance.AddSoulGem(1000);
			GameManager.Instance.ParticleAt(2, GameManager.Instance.ui.playWindow.soulgemText.transform.position);
			GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(ProductSoulGem4);
			GameManager.Instance.AddIAPReceipt(receipt);
			GameManager.Instance.SaveLocalAndOnlineSections(true);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, AlchemyDelivery1.InternalProductID, StringComparison.Ordinal))
		{
			GameManager.Instance.AddAlchemySupply(20);
			GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(AlchemyDelivery1);
			GameManager.Instance.AddIAPReceipt(receipt);
			GameManager.Instance.SaveLocalAndOnlineSections(true);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, AlchemyRoomUpgrade.InternalProductID, StringComparison.Ordinal))
		{
			GameManager.Instance.AddAlchemyRoomUpgrade();
			// Broadcast so listeners can react to the upgrade right away instead of waiting for a
			// reload.
			GameManager.Instance.MessagingManager.BroadCast(MessagingManager.MessageType.AlchemyRoomUpgradePurchased);
			GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(AlchemyRoomUpgrade);
			GameManager.Instance.AddIAPReceipt(receipt);
			GameManager.Instance.SaveLocalAndOnlineSections(true);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, ProductStarterPackage.InternalProductID, StringComparison.Ordinal))
		{
			// Unlike the gem packs, no particle effect is played here.
			GameManager.Instance.AddSoulGem(250);
			GameManager.Instance.AddStarterBoost();
			GameManager.Instance.ui.iapSuccessScreen.ShowIAPSuccess(ProductStarterPackage);
			GameManager.Instance.AddIAPReceipt(receipt);
			GameManager.Instance.SaveLocalAndOnlineSections(true);
		}
		else
		{
			// Still falls through to Complete, so an unrecognized product is finished without any
			// grant.
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		return PurchaseProcessingResult.Complete;
	}


	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for reason. Consider sharing this reason with the user.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

		// Reasons not listed here, and UserCancelled, show no message to the player.
		switch (failureReason)
		{
			case PurchaseFailureReason.ExistingPurchasePending:
				GameManager.Instance.ui.iapFailureScreen.ShowIAPFailure("Purchase Failed: Existing purchase already pending. Please try again in a short while.");
				break;
			case PurchaseFailureReason.PaymentDeclined:
				GameManager.Instance.ui.iapFailureScreen.ShowIAPFailure("Purchase Failed: Your payment was declined. Please try again in a short while.");
				break;
			case PurchaseFailureReason.ProductUnavailable:
				GameManager.Instance.ui.iapFailureScreen.ShowIAPFailure("Purchase Failed: Product is unavailable. Please try again in a short while.");
				break;
			case PurchaseFailureReason.PurchasingUnavailable:
				GameManager.Instance.ui.iapFailureScreen.ShowIAPFailure("Purchase Failed: Purchasing unavailable. Please try again in a short while.");
				break;
			case PurchaseFailureReason.SignatureInvalid:
				GameManager.Instance.ui.iapFailureScreen.ShowIAPFailure("Purchase Failed: Signature invalid. Please try again in a short while.");
				break;
			case PurchaseFailureReason.Unknown:
				GameManager.Instance.ui.iapFailureScreen.ShowIAPFailure("Purchase Failed: Unknown. Please try again in a short while.");
				break;
			case PurchaseFailureReason.UserCancelled:
				break;
		}
	}
}
