/*
 * Eagerly created singleton that tallies client-side and server-side money and fish events in
 * double counters, logging each change to the Unity console so the two sides' tallies can be
 * compared. It is a plain class, not a component, so it exists as soon as Instance is first
 * touched.
 */
using UnityEngine;

public class MoneyDebugLog
{
    /// <summary>
    /// Fields ending in ModifyCount count calls, while Total fields sum the amounts passed in.
    /// </summary>
    public double serverBalance = 0;
    public double clientWinTotal = 0;
    public double clientWinModifyCount = 0;
    public double clientBetTotal = 0;
    public double clientBetModifyCount = 0;
    public double clientHitModifyCount = 0;
    public double clientFishCount = 0;
    public double serverFishCount = 0;
    public double client2CatchCount = 0;
    public double client3CatchCount = 0;
    public double client2HitCount = 0;
    public double server2HitCount = 0;
    public double clientBulletUnload = 0;
    public double clientBulletUnloadCnt = 0;

    public double serverWinTotal = 0;
    public double serverWinModifyCount = 0;
    public double serverBetTotal = 0;
    public double serverBetModifyCount = 0;
    public double serverHitModifyCount = 0;
    public double serverHitInvalidCount = 0;

    private static MoneyDebugLog _Instance = new MoneyDebugLog();
    public static MoneyDebugLog Instance
    {
        get
        {
            return _Instance;
        }
    }

    public void ServerBalanceSet(double dValue)
    {
        serverBalance = dValue;
        Debug.Log("serverBalence:" + serverBalance.ToString());
    }

    public void ClientWinAdd(double add)
    {
        clientWinModifyCount += 1;
        clientWinTotal += add;
        Debug.Log("ClientWinAdd:" + add.ToString());
    }

    public void ClientBetAdd(double add)
    {
        clientBetModifyCount += 1;
        clientBetTotal += add;
        Debug.Log("ClientBetAdd:" + add.ToString());
    }

    /// <summary>
    /// Only the call count changes. The amount is logged but not summed.
    /// </summary>
    public void ClientHitAdd(double add)
    {
        clientHitModifyCount += 1;
        Debug.Log("ClientHitAdd:" + add.ToString());
    }

    /// <summary>
    /// Passing needCount false adds to serverWinTotal without counting a modification. For example,
    /// two calls of 50 with the second uncounted give a total of 100 and a count of 1.
    /// </summary>
    public void serverWinAdd(double add, bool needCount = true)
    {
        if (needCount)
        {
            serverWinModifyCount += 1;
        }
        serverWinTotal += add;
        Debug.Log("serverWinAdd:" + add.ToString());
    }

    public void serverBetAdd(double add)
    {
        serverBetModifyCount += 1;
        serverBetTotal += add;
        Debug.Log("serverBetAdd:" + add.ToString());
    }

    public void serverHitAdd(double add)
    {
        serverHitModifyCount += 1;
        Debug.Log("serverHitAdd:" + add.ToString());
    }

    public void serverHitInvalidAdd(double add)
    {
        serverHitInvalidCount += 1;
        Debug.Log("serverHitInvalidAdd:" + add.ToString());
    }

    /// <summary>
    /// The fish methods log the running total rather than the amount added, unlike the win and bet
    /// methods.
    /// </summary>
    public void ClientFishAdd(double add)
    {
        clientFishCount += add;
        Debug.Log("ClientFishAdd:" + clientFishCount.ToString());
    }

    public void ServerFishAdd(double add)
    {
        serverFishCount += add;
        Debug.Log("ServerFishAdd:" + serverFishCount.ToString());
    }

    public void ClientFishCatchAdd(double catchCount)
    {
        // Exactly 2 goes to the 2-catch counter. Any other value, including 1 or 4, counts as a
        // 3-catch.
        if (catchCount == 2)
        {
            client2CatchCount += 1;
            Debug.Log("ClientFish2CatchAdd:" + client2CatchCount.ToString());
        }
        else
        {
            client3CatchCount += 1;
            Debug.Log("ClientFish3CatchAdd:" + client3CatchCount.ToString());
        }
    }

    public void Client2HitAdd(double add)
    {
        client2HitCount += add;
        Debug.Log("Client2HitRequestAdd:" + client2HitCount.ToString());
    }

    public void Server2HitAdd(double add)
    {
        server2HitCount += add;
        Debug.Log("Server2HitAdd:" + server2HitCount.ToString());
    }

    public void ClientBulletUnload(double add)
    {
        clientBulletUnload += add;
        // Sums the unloaded amounts and counts calls separately.
        clientBulletUnloadCnt += 1;
        Debug.Log("ClientBulletUnload:" + clientBulletUnload.ToString());
    }
}
