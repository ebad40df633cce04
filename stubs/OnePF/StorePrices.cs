// Stand-in data: the store's price list, the one place both the billing stand-in (OpenIAB's SKU details) and
// the backend stand-in (its price answer, stubs/GameServer) read. Store SKUs are those of Resources/Configs/Config.json.
namespace OnePF
{
    internal static class StorePrices
    {
        /// <summary>Game SKU, store SKU, price, currency, type ("inapp" a product, "subs" a subscription).</summary>
        internal static readonly (string Sku, string StoreSku, string Price, string Currency, string Type)[] List =
        {
            ("RemoveAdsThisGame", "com.example.game.noads", "1.99", "USD", "inapp"),
            ("RemoveAdsAllGames", "com.example.game.subscription", "2.99", "USD", "subs"),
        };
    }
}
