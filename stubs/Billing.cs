// Stand-in for the in-app billing library the shop buys through: the store connects at once and
// answers unpaid; only a test's own call marks a product paid.
using System.Collections.Generic;

public static class Billing
{
    private static readonly HashSet<string> _paid = new HashSet<string>();

    public static bool IsConnected { get; private set; }

    public static void Connect()
    {
        IsConnected = true;
    }

    public static bool IsPurchased(string productId)
    {
        return _paid.Contains(productId);
    }

    /// <summary>
    /// Reports success only for a product that is paid.
    /// </summary>
    public static bool Purchase(string productId)
    {
        return _paid.Contains(productId);
    }

    public static void MarkPaidForTest(string productId)
    {
        _paid.Add(productId);
    }
}
