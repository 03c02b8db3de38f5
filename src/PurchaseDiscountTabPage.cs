/*
 * Turns on the tip-effect objects whose GameObject names equal strings in the "tipicon" array of
 * the given JSON. Any exception is logged, not rethrown.
 */
using System;
using UnityEngine;

public class PurchaseDiscountTabPage : MonoBehaviour
{
    [SerializeField] GameObject[] m_TipEffectGobjAry;

    public void Init(JSON _DataJson)
    {
        try
        {
            if (_DataJson.fields.ContainsKey("tipicon"))
            {
                string[] _sTipAry = _DataJson.ToArray<string>("tipicon");
                // Every tip string is compared with every effect object by name. A duplicate only
                // re-activates the same object, and nothing is ever switched off here, so objects
                // left active from earlier data stay on.
                for (int i = 0; i < _sTipAry.Length; i++)
                {
                    for (int j = 0; j < m_TipEffectGobjAry.Length; j++)
                    {
                        if (m_TipEffectGobjAry[j].name == _sTipAry[i].ToString())
                        {
                            m_TipEffectGobjAry[j].SetActive(true);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    public enum TipIcon
    {
        OceanKing2_Jackpot,
        OceanKing2_Item,
        OceanKing2_VipRoom,
        VIP_SLOT,
        MoreDailyBonus,
        DailyFreePass,
        HigherBet,
        MoreShareBonus,
        MoreContests,
        UnlockJackpotRestriction,
        MorePurchaseBonus,
        SpecialEvent
    }

}
