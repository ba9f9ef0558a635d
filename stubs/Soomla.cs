// Stand-in for the billing plug-in (Soomla.Store): the store's items and events. There is no
// market here, so every purchase answers unpaid; only a test's own call raises OnItemPurchased.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class PurchaseWithMarket
    {
        public PurchaseWithMarket(string productId, double price)
        {
        }
    }

    public class PurchasableVirtualItem
    {
        public PurchasableVirtualItem(string name, string description, string itemId, PurchaseWithMarket purchaseType)
        {
            ItemId = itemId;
        }

        public string ItemId { get; private set; }
    }

    public class VirtualCurrency
    {
        public VirtualCurrency(string name, string description, string itemId)
        {
        }
    }

    public class VirtualGood : PurchasableVirtualItem
    {
        public VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount,
            string currencyItemId, PurchaseWithMarket purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
        public VirtualCategory(string name, List<string> goodsItemIds)
        {
        }
    }

    public static class SoomlaStore
    {
        internal static IStoreAssets Assets;

        public static void Initialize(IStoreAssets storeAssets)
        {
            Assets = storeAssets;
        }
    }

    public static class StoreInventory
    {
        /// <summary>
        /// Finds the item among the store's assets and asks the market, which answers unpaid: no
        /// purchase completes.
        /// </summary>
        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem item = SoomlaStore.Assets == null ? null : SoomlaStore.Assets.GetCurrencyPacks()
                .Concat<PurchasableVirtualItem>(SoomlaStore.Assets.GetGoods()).FirstOrDefault(i => i.ItemId == itemId);
            if (item == null)
            {
                throw new ArgumentException("No store item " + itemId);
            }
            // The real store would start a market purchase here and raise
            // StoreEvents.OnItemPurchased once it succeeds. This stub only prints a line, so no
            // purchase ever raises the event.
            Console.WriteLine("[store] " + itemId + ": not paid");
        }
    }

    public static class StoreEvents
    {
        public static Action<PurchasableVirtualItem, string> OnItemPurchased;
    }
}
