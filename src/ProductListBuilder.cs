/*
 * Builds the Unity IAP configuration listing every coin pack and bundle for sale, once per run.
 * GetConfigurationBuilder creates the static builder on the first call and registers consumables
 * (packs that can be bought again) and non-consumables (one-time packs). Every later call returns
 * that same builder. Each product goes through AddProduct with one id for the Apple App Store and
 * one for Google Play.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class ProductListBuilder
{
	/// <summary>
	/// Shared by all callers; stays null until the first GetConfigurationBuilder call.
	/// </summary>
	private static ConfigurationBuilder builder = null;

	public ProductListBuilder()
	{
	}

	public static ConfigurationBuilder GetConfigurationBuilder()
	{
		if (builder == null)
		{
			// Must be created before the Add calls below, because AddProduct does nothing while
			// builder is null.
			builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			// In each pair, the Google Play id differs from the first id only in letter case.
			AddConsumableProduct("com.dalvelor.miraTo2.xs_coin", "com.dalvelor.mirato2.xs_coin");
			AddConsumableProduct("com.dalvelor.miraTo2.s_coin", "com.dalvelor.mirato2.s_coin");
			AddConsumableProduct("com.dalvelor.miraTo2.m_coin", "com.dalvelor.mirato2.m_coin");
			AddConsumableProduct("com.dalvelor.miraTo2.l_coin", "com.dalvelor.mirato2.l_coin");
			AddConsumableProduct("com.dalvelor.miraTo2.xl_coin", "com.dalvelor.mirato2.xl_coin");

			AddConsumableProduct("com.dalvelor.miraTo2.starterpack_0", "com.dalvelor.mirato2.starterpack_0");
			AddConsumableProduct("com.dalvelor.miraTo2.starterpack", "com.dalvelor.mirato2.starterpack");
			AddConsumableProduct("com.dalvelor.miraTo2.2ndchancepack", "com.dalvelor.mirato2.2ndchancepack");

			AddConsumableProduct("com.dalvelor.miraTo2.xs2_coin", "com.dalvelor.mirato2.xs2_coin");
			AddConsumableProduct("com.dalvelor.miraTo2.xl2_coin", "com.dalvelor.mirato2.xl2_coin");

			AddConsumableProduct("com.dalvelor.miraTo2.coinstarterpack", "com.dalvelor.mirato2.coinstarterpack");
			AddConsumableProduct("com.dalvelor.miraTo2.holidaypack", "com.dalvelor.mirato2.holidaypack");


			// Non-consumables are bought once and stay owned.
			AddNonConsumableProduct("com.dalvelor.miraTo2.premiumpack", "com.dalvelor.mirato2.premiumpack");
			AddNonConsumableProduct("com.dalvelor.miraTo2.premiumpack_discount_1", "com.dalvelor.mirato2.premiumpack_discount_1");

			AddNonConsumableProduct("com.dalvelor.miraTo2.specialpack", "com.dalvelor.mirato2.specialpack");
			AddNonConsumableProduct("com.dalvelor.miraTo2.specialpack_discount_1", "com.dalvelor.mirato2.specialpack_discount_1");
		}
		return builder;
	}

	private static void AddConsumableProduct(string unifiedAndAppStoreId, string googlePlayId)
	{
		AddProduct(unifiedAndAppStoreId, googlePlayId, ProductType.Consumable);
	}

	private static void AddNonConsumableProduct(string unifiedAndAppStoreId, string googlePlayId)
	{
		AddProduct(unifiedAndAppStoreId, googlePlayId, ProductType.NonConsumable);
	}

	private static void AddProduct(string unifiedAndAppStoreId, string googlePlayId,  ProductType productType)
	{
		if (builder != null)
		{
			// The first id is both the product id the game uses and the App Store id.
			builder.AddProduct(unifiedAndAppStoreId, productType, new IDs() {
				{ unifiedAndAppStoreId, "AppleAppStore" },
				{ googlePlayId, "GooglePlay" },
			});
		}
	}
}
