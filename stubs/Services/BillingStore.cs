// Stand-in for the platform store's billing: every real-money purchase answers unpaid, except one
// purchase of a product a test approved with ApproveForTest.
using System;
using System.Collections;
using System.Collections.Generic;

public static class BillingStore
{
    private static readonly HashSet<string> approved = new HashSet<string>();

    /// <summary>
    /// The product ids asked for, in order.
    /// </summary>
    public static readonly List<string> Requests = new List<string>();

    public static void ApproveForTest(string productId)
    {
        approved.Add(productId);
    }

    public static IEnumerator Purchase(string productId, Action<bool> paid)
    {
        Requests.Add(productId);
        paid(approved.Remove(productId));
        yield break;
    }
}
