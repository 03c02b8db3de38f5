/*
 * Base for bonus fish that keeps the totals and identity of one feature run and gives subclasses
 * logging hooks for its stages. Create seeds the win and odds from the triggering fish and looks
 * up its GameObject by SID; Play adds the wins and odds of further dead fish; PlayWinScoreAudio
 * picks one of four result sounds from the accumulated odds. The other virtual stages only log,
 * and subclasses call base before adding their own behaviour.
 */
using UnityEngine;
using OceanKing;

public class FeatureFish : MonoBehaviour
{
    public string strFeatureID;
    /// <summary>
    /// Stored so GetFishSID can find the triggering fish's object.
    /// </summary>
    public OceanKing.DieFishData dFishInfo;

    protected int GetFishSID()
    {
        return dFishInfo.Sid;
    }
    public int iTriggerSeatID;
    public int iOdds = 0;
    public GameObject fish_go;
    public GameObject UICameraObj;

    /// <summary>
    /// Win and odds accumulated over one run, shown by subclasses when counting and read by
    /// PlayWinScoreAudio.
    /// </summary>
    public int iTotalWin;
    public int iTotalOdds;

    public virtual void Create(int _iSeat, OceanKing.DieFishData _dFishInfo, string _sFeatureID)
    {
        // Totals restart from the triggering fish on every Create, so a reused component carries
        // nothing over from a previous run.
        iTotalWin = 0;
        iTotalWin += _dFishInfo.Wins;
        iTotalOdds = 0;
        iTotalOdds += _dFishInfo.Odds;

        iTriggerSeatID = _iSeat;
        dFishInfo = _dFishInfo;
        // Looked up after dFishInfo is stored, because GetFishSID reads that field.
        fish_go = UnitySteer2D.Behaviors.FishMaintainer.Instance.GetFishObjectBySID(GetFishSID());
        strFeatureID = _sFeatureID;

        Debug.Log("[OC_FeatureHandler].FeatureFish[ Create ] _iSeat:" + _iSeat + ",feature id:" + _sFeatureID, Debug.PrintLevel.all);
    }



    public virtual void Trigger()
    {
        Debug.Log("[OC_FeatureHandler].FeatureFish[ Trigger ] _iSeat:" + GetSeatID() + ",feature id:" + GetFeatureID(), Debug.PrintLevel.all);
    }

    public virtual void TriggerSign()
    {
        Debug.Log("[OC_FeatureHandler].FeatureFish[ TriggerSign ] _iSeat:" + GetSeatID() + ",feature id:" + GetFeatureID(), Debug.PrintLevel.all);
    }

    public virtual void Play(OceanKing.DieFishData[] diefishlist, int _iBet)
    {
        // A null list logs a warning and leaves the totals unchanged; an empty list adds nothing
        // but still logs the Play entry.
        if (diefishlist == null)
        {
            Debug.LogWarning("[FeatureHandler] Dead fish array is null.");
            return;
        }
        for (int i = 0; i < diefishlist.Length; ++i)
        {
            // Example: a triggering fish with odds 8 plus kills with odds 5 and 20 leaves
            // iTotalOdds at 33.
            iTotalWin += diefishlist[i].Wins;
            iTotalOdds += diefishlist[i].Odds;
        }

        Debug.Log("[OC_FeatureHandler].FeatureFish[ Play ] _iSeat:" + GetSeatID() + ",feature id:" + GetFeatureID(), Debug.PrintLevel.all);
    }

    public virtual void TriggerCountingScore()
    {
        Debug.Log("[OC_FeatureHandler].FeatureFish[ TriggerCountingScore ] _iSeat:" + GetSeatID() + ",feature id:" + GetFeatureID(), Debug.PrintLevel.all);
    }

    public virtual void FeatureEnd()
    {
        Debug.Log("[OC_FeatureHandler].FeatureFish[ FeatureEnd ] _iSeat:" + GetSeatID() + ",feature id:" + GetFeatureID(), Debug.PrintLevel.all);
    }

    public virtual void PlayWinScoreAudio()
    {
        int _targetNGUISeat = UnitySeatIDtoNGUISeatID(iTriggerSeatID);
        var _isOtherSeat = PlayerInfoManager.Instance.IsOtherPlayersSeat(iTriggerSeatID);

        // The second Play argument is 0.4 for another player's seat and 0.8 for the local one.
        float _yunit = PlayerInfoManager.Instance.IsOtherPlayersSeat(iTriggerSeatID) ? 0.4f : 0.8f;

        // Tiers by odds: 51 and above plays result4, 26 to 50 result3, 10 to 25 result2, below 10
        // result1, so 33 picks result3. Each sound is stopped before it plays so a repeat restarts
        // it.
        if (iTotalOdds >= 51)
        {
            OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._25_bonus_result4);
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._25_bonus_result4, _yunit);
        }
        else if (iTotalOdds >= 26)
        {
            OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._25_bonus_result3);
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._25_bonus_result3, _yunit);
        }
        else if (iTotalOdds >= 10)
        {
            OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._25_bonus_result2);
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._25_bonus_result2, _yunit);
        }
        else
        {
            OceanKing_AudioManager.Instance.Stop(OceanKing_AudioManager.Sound._25_bonus_result1);
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._25_bonus_result1, _yunit);
        }
    }

    public virtual void EnforceRelease()
    {
        Debug.Log("[OC_FeatureHandler].FeatureFish[ EnforceRelease ] _iSeat:" + GetSeatID() + ",feature id:" + GetFeatureID(), Debug.PrintLevel.all);
    }

    /// <summary>
    /// Mirrors ids under IsReverseSeat, 0 with 3 and 1 with 2, passes them through otherwise, and
    /// returns -1 for other ids when reversed.
    /// </summary>
    int UnitySeatIDtoNGUISeatID(int _unitySeatID)
    {
        int _iNGUISeatID = -1;

        if (PlayerInfoManager.Instance.IsReverseSeat)
        {
            if (_unitySeatID == 0)
            {
                _iNGUISeatID = 3;
            }
            else if (_unitySeatID == 1)
            {
                _iNGUISeatID = 2;
            }
            else if (_unitySeatID == 2)
            {
                _iNGUISeatID = 1;
            }
            else if (_unitySeatID == 3)
            {
                _iNGUISeatID = 0;
            }
        }
        else
        {
            _iNGUISeatID = _unitySeatID;
        }

        return _iNGUISeatID;
    }


    protected int GetSeatID()
    {
        return iTriggerSeatID;
    }

    protected string GetFeatureID()
    {
        return strFeatureID;
    }

    protected GameObject GetFishGameObject()
    {
        return fish_go;
    }
}
