using Soomla.Store;

/// <summary>
/// Initial Store Asset for Soomla Store, by default
/// </summary>
public class StoreAssets : IStoreAssets {
    
    /// <summary>
    /// see parent.
    /// </summary>
    public int GetVersion() {
        // Version 0 is what the store uses to tell asset sets apart; changing items likely needs a
        // new number.
        return 0;
    }

    /// <summary>
    /// see parent.
    /// </summary>
    public VirtualCurrency[] GetCurrencies() {
        return new VirtualCurrency[]{ COIN_CURRENCY };
    }
    
    /// <summary>
    /// see parent.
    /// </summary>
    public VirtualGood[] GetGoods() {
        return new VirtualGood[]{ LEVEL_4_GATE, LEVEL_5_GATE };
    }

    /// <summary>
    /// see parent.
    /// </summary>
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        // Only the 1000 and 2000 packs are offered; the 100 and 500 packs are defined but not
        // returned here.
        return new VirtualCurrencyPack[]{THOU_COIN_PACK, TWO_THOU_COIN_PACK};
    }

	/// <summary>
	/// see parent.
	/// </summary>
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{ };
	}

	/// <summary>
	/// Every pack and price below refers to this item id string, so renaming it must be done
	/// everywhere.
	/// </summary>
	public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency(
		"Coin",
		"Coin currency",
		"coin_currency_ID"
	);

	/** Virtual Currency Packs **/

	public static VirtualCurrencyPack HUND_COIN_PACK = new VirtualCurrencyPack(
		"100 Coins", 
		"100 coin currency units",
		"coins_100_ID",
		100, // number of currencies in the pack
		"coin_currency_ID", 
		new PurchaseWithMarket("coins_100_prod_id", 1.99)
	);

	public static VirtualCurrencyPack FIVE_HUND_COIN_PACK = new VirtualCurrencyPack(
		"500 Coins", 
		"500 coin currency units",
		"coins_500_ID",
		500, // number of currencies in the pack
		"coin_currency_ID", 
		new PurchaseWithMarket("coins_500_prod_id", 7.99)
	);

	/// <summary>
	/// Market product ids must match the ones registered in the app store listing.
	/// </summary>
	public static VirtualCurrencyPack THOU_COIN_PACK = new VirtualCurrencyPack(
		"1000 Coins", 
		"1000 coin currency units",
		"coins_1000_ID",
		1000, // number of currencies in the pack
		"coin_currency_ID", 
		new PurchaseWithMarket("coins_1000_prod_id", 0.99)
	);

	public static VirtualCurrencyPack TWO_THOU_COIN_PACK = new VirtualCurrencyPack(
		"2000 Coins", 
		"2000 coin currency units",
		"coins_2000_ID",
		2000, // number of currencies in the pack
		"coin_currency_ID", 
		new PurchaseWithMarket("coins_2000_prod_id", 1.99)
	);
	
	/** Virtual Goods **/
    
	// SingleUse
	VirtualGood LEVEL_4_GATE = new SingleUseVG(
		"Level 4 Gate", 						// name
		"Level 4 gate",			 			// description
		"level4_gate_1000", 				// item id
		new PurchaseWithVirtualItem(		// the way this virtual good is purchased
			"coin_currency_ID", 			// currency id
			1000							// price
		)
	);

	/// <summary>
	/// Both gates cost 1000 coins, so one 1000 pack buys exactly one gate.
	/// </summary>
	VirtualGood LEVEL_5_GATE = new SingleUseVG(
		"Level 5 Gate", 						// name
		"Level 5 gate",			 			// description
		"level5_gate_1000", 				// item id
		new PurchaseWithVirtualItem(		// the way this virtual good is purchased
			"coin_currency_ID", 			// currency id
			1000							// price
		)
	);

}
