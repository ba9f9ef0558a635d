using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

public class StoreAsset : IStoreAssets
{
	/// <summary>
	/// Market product IDs passed to PurchaseWithMarket; the packs' own item IDs are the separate
	/// "coins_N" strings.
	/// </summary>
	public const string coins1000_no_ads = "1000coins_no_ads";
	public const string coins3000_no_ads = "3000coins_no_ads";
	public const string coins5000_no_ads = "5000coins_no_ads";

	/// <summary>
	/// Soomla compares this to the stored asset version; raise it whenever the items below change.
	/// </summary>
	public int GetVersion() {
		return 2;
	}

	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{COIN_CURRENCY};
	}

	public VirtualGood[] GetGoods() {
		return new VirtualGood[]{Empty};
	}

	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[]{COINS_1000_PACK,COINS_3000_PACK,COINS_5000_PACK};
	}

	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{GENERAL_CATEGORY};
	}
		
	/// <summary>
	/// Its item ID must equal COIN_CURRENCY_ITEM_ID and each pack's currency string; only hand
	/// edits keep the three in step.
	/// </summary>
	public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency(
		"coins", "",                                        // Description
		"currency_coin"                                     // Item ID
	);

	/** Virtual Goods **/


	public static VirtualGood Empty = new SingleUseVG(
		"", "",                                             // Name and Description
		"no", new PurchaseWithMarket("", 0)  // Purchase Type (Android SKU and Price)
	);


	/** Virtual Currency Packs **/

	public static VirtualCurrencyPack COINS_1000_PACK = new VirtualCurrencyPack(
		"1000 coins",                                           // Name
		"Buy 1000 coins and as a gift no more Ads!",         // Description
		"coins_1000",                                           // Item ID
		1000,                                           // Number of currencies in the pack
		"currency_coin",                                        // The currency associated with this pack
		new PurchaseWithMarket(coins1000_no_ads, 21)  // Purchase type and price
	);

	public static VirtualCurrencyPack COINS_3000_PACK = new VirtualCurrencyPack(
		"3000 coins",                                           // Name
		"Buy 3000 coins and as a gift no more Ads!",         // Description
		"coins_3000",                                           // Item ID
		3000,                                           // Number of currencies in the pack
		"currency_coin",                                        // The currency associated with this pack
		new PurchaseWithMarket(coins3000_no_ads, 32)  // Purchase type and price
	);

	public static VirtualCurrencyPack COINS_5000_PACK = new VirtualCurrencyPack(
		"5000 coins",                                           // Name
		"Buy 5000 coins and as a gift no more Ads!",         // Description
		"coins_5000",                                           // Item ID
		5000,                                           // Number of currencies in the pack
		"currency_coin",                                        // The currency associated with this pack
		new PurchaseWithMarket(coins5000_no_ads, 43)  // Purchase type and price
	);

	/// <summary>
	/// Nothing ties this constant to the literals above, so renaming one alone breaks the match.
	/// </summary>
	public const string COIN_CURRENCY_ITEM_ID = "currency_coin";


	/** Virtual Categories **/

	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory("General", new List<string>{coins1000_no_ads, coins3000_no_ads, coins5000_no_ads});

};
