// Stand-in for the in-app billing library the shop buys through: the store connects a second after
// it is first asked, as a store service does, and answers unpaid; only a test's own call marks a
// product paid.
using System;
using System.Collections.Generic;

public static class Billing
{
    private static readonly HashSet<string> _paid = new HashSet<string>();

    private static DateTime _connectedAt = DateTime.MaxValue;

    public static bool IsConnected
    {
        get { return DateTime.Now >= _connectedAt; }
    }

    public static void Connect()
    {
        if (_connectedAt == DateTime.MaxValue)
        {
            _connectedAt = DateTime.Now.AddSeconds(1);
        }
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
