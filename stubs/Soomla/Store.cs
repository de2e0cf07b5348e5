// Stand-in for the Soomla Store plug-in: a small working virtual economy. Balances are kept in
// PlayerPrefs. The market (real-money billing) is a stand-in that tells its prices and answers
// unpaid unless a test sets it to pay.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Soomla.Store {

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType {
		internal MarketItem MarketItem;

		public PurchaseWithMarket (string productId, double price) {
			MarketItem = new MarketItem { ProductId = productId, MarketPriceMicros = (long)(price * 1000000), MarketCurrencyCode = "$" };
		}
	}

	public class PurchaseWithVirtualItem : PurchaseType {
		internal string TargetItemId;
		internal int Amount;

		public PurchaseWithVirtualItem (string targetItemId, int amount) {
			TargetItemId = targetItemId;
			Amount = amount;
		}
	}

	public class MarketItem {
		public string ProductId;
		public string MarketCurrencyCode;
		public long MarketPriceMicros;
	}

	public abstract class VirtualItem {
		public string ItemId;

		protected VirtualItem (string name, string description, string itemId) { ItemId = itemId; }
	}

	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency (string name, string description, string itemId) : base (name, description, itemId) { }
	}

	public abstract class PurchasableVirtualItem : VirtualItem {
		internal PurchaseType PurchaseType;

		protected PurchasableVirtualItem (string name, string description, string itemId, PurchaseType purchaseType) : base (name, description, itemId) {
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem {
		internal int CurrencyAmount;
		internal string CurrencyItemId;

		public VirtualCurrencyPack (string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base (name, description, itemId, purchaseType) {
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem {
		protected VirtualGood (string name, string description, string itemId, PurchaseType purchaseType) : base (name, description, itemId, purchaseType) { }
	}

	public class SingleUseVG : VirtualGood {
		public SingleUseVG (string name, string description, string itemId, PurchaseType purchaseType) : base (name, description, itemId, purchaseType) { }
	}

	public class VirtualCategory { }

	public interface IStoreAssets {
		int GetVersion ();
		VirtualCurrency[] GetCurrencies ();
		VirtualGood[] GetGoods ();
		VirtualCurrencyPack[] GetCurrencyPacks ();
		VirtualCategory[] GetCategories ();
	}

	public static class SoomlaStore {
		internal static readonly Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem> ();

		/// <summary>
		/// Billing stand-in: false, so the market answers unpaid. Only a test's own call sets it.
		/// </summary>
		public static bool MarketPays;

		/// <summary>
		/// Keeps the catalogue; the balances stay as they are. The market then answers as its refresh
		/// does, with the items of the packs it sells, in the catalogue's order.
		/// </summary>
		public static void Initialize (IStoreAssets storeAssets) {
			items.Clear ();
			IEnumerable<VirtualItem> all = storeAssets.GetCurrencies ().Cast<VirtualItem> ().Concat (storeAssets.GetGoods ()).Concat (storeAssets.GetCurrencyPacks ());
			foreach (VirtualItem item in all) {
				items[item.ItemId] = item;
			}
			StoreEvents.OnMarketItemsRefreshFinished (storeAssets.GetCurrencyPacks ().Select (pack => pack.PurchaseType).OfType<PurchaseWithMarket> ()
				.Select (market => market.MarketItem).ToList ());
		}
	}

	public static class StoreEvents {
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate { };
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
		public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
	}

	public static class StoreInventory {

		public static int GetItemBalance (string itemId) { return PlayerPrefs.GetInt ("balance." + itemId); }

		/// <summary>
		/// Giving a currency pack gives its currency.
		/// </summary>
		public static void GiveItem (string itemId, int amount) {
			VirtualItem item = SoomlaStore.items[itemId];
			VirtualCurrencyPack pack = item as VirtualCurrencyPack;
			if (pack != null) {
				GiveItem (pack.CurrencyItemId, pack.CurrencyAmount * amount);
				return;
			}
			int balance = GetItemBalance (itemId) + amount;
			PlayerPrefs.SetInt ("balance." + itemId, balance);
			if (item is VirtualCurrency) {
				StoreEvents.OnCurrencyBalanceChanged ((VirtualCurrency)item, balance, amount);
			} else {
				StoreEvents.OnGoodBalanceChanged ((VirtualGood)item, balance, amount);
			}
		}

		public static void TakeItem (string itemId, int amount) { GiveItem (itemId, -amount); }

		/// <summary>
		/// Pays with the item's price in coins, or asks the market; with too little, or unpaid,
		/// nothing changes.
		/// </summary>
		public static void BuyItem (string itemId) {
			PurchasableVirtualItem item = (PurchasableVirtualItem)SoomlaStore.items[itemId];
			PurchaseWithVirtualItem withItem = item.PurchaseType as PurchaseWithVirtualItem;
			if (withItem != null) {
				if (GetItemBalance (withItem.TargetItemId) < withItem.Amount) {
					return;
				}
				TakeItem (withItem.TargetItemId, withItem.Amount);
			} else {
				if (!SoomlaStore.MarketPays) {
					Debug.Log ("Market: " + ((PurchaseWithMarket)item.PurchaseType).MarketItem.ProductId + " not paid");
					return;
				}
				StoreEvents.OnMarketPurchase (item, "token", new Dictionary<string, string> ());
			}
			GiveItem (itemId, 1);
			StoreEvents.OnItemPurchased (item, string.Empty);
		}
	}
}
