// Stand-in for the app store that InAppManager talks to. Every purchase answers unpaid, unless a
// test has called PayNextPurchase for it. The store knows a product's price only once told
// (SetPrice), and is reachable unless a test says otherwise.
using System;
using System.Collections.Generic;

public static class AppStore
{
    static readonly Dictionary<string, string> _prices = new Dictionary<string, string>();
    static bool _payNext;

    /// <summary>True while the store can be reached (stand-in only: tests may set it).</summary>
    public static bool Reachable = true;

    /// <summary>The product's price as the store formats it, or null when it knows none.</summary>
    public static string GetPrice(string productId)
    {
        string price;
        return productId != null && _prices.TryGetValue(productId, out price) ? price : null;
    }

    /// <summary>Buys the product; the callback hears whether it was paid.</summary>
    public static void Purchase(string productId, Action<bool> callback)
    {
        bool paid = _payNext;
        _payNext = false;
        UnityEngine.Debug.Log("Store: purchase of " + productId + (paid ? " paid" : " not paid"));
        callback(paid);
    }

    /// <summary>Stand-in only: tells the store a product's price.</summary>
    public static void SetPrice(string productId, string price)
    {
        _prices[productId] = price;
    }

    /// <summary>Stand-in only: the next purchase is paid.</summary>
    public static void PayNextPurchase()
    {
        _payNext = true;
    }
}
