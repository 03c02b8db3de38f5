// Stand-in for the platform app store (Google Play / App Store in-app billing) behind BuyCtrl.
// There is no store here: every purchase answers unpaid (cancelled by the player). Only a test's
// own call to PlatformStore.SetNextPurchasePaidForTest makes the next purchase come back paid, with
// a receipt that still has to be committed to the game server, which alone credits it.
using System;
using System.Collections.Generic;

public static class PlatformStore
{
    public enum Result
    {
        Paid,
        Cancelled,
        Failed,
    }

    private static bool s_bIsInited = false;
    private static bool s_bPayNext = false;
    private static readonly List<string> s_UnfinishedReceipts = new List<string>();

    public static bool IsInited { get { return s_bIsInited; } }

    public static void Init()
    {
        s_bIsInited = true;
    }

    /// <summary>For tests only: the next purchase is paid.</summary>
    public static void SetNextPurchasePaidForTest()
    {
        s_bPayNext = true;
    }

    /// <summary>The store's local price of a product: the stand-in lists none.</summary>
    public static JSON GetLocalPrice(string sPayID)
    {
        return null;
    }

    /// <summary>Asks the player to pay for the product of an order; told the result and, when
    /// paid, the receipt (kept as unfinished until Consume).</summary>
    public static void Purchase(string sPayID, string sOrderID, Action<Result, string> callback)
    {
        if (!s_bIsInited)
        {
            callback(Result.Failed, null);
            return;
        }
        if (!s_bPayNext)
        {
            callback(Result.Cancelled, null);
            return;
        }
        s_bPayNext = false;
        JSON receipt = new JSON();
        receipt["order_id"] = sOrderID;
        receipt["pay_id"] = sPayID;
        receipt["purchase_token"] = Guid.NewGuid().ToString("N");
        string sReceipt = receipt.serialized;
        s_UnfinishedReceipts.Add(sReceipt);
        callback(Result.Paid, sReceipt);
    }

    /// <summary>Paid receipts the game has not yet had credited.</summary>
    public static List<string> GetUnfinishedReceipts()
    {
        return new List<string>(s_UnfinishedReceipts);
    }

    public static void Consume(string sReceipt)
    {
        s_UnfinishedReceipts.Remove(sReceipt);
    }
}
