/*
 * Runs the drill crab bonus on the FeatureFish lifecycle. Create records the triggering seat and
 * win, reports the crab as killed and builds a hidden sign under the UI camera; TriggerSign shows
 * that sign through its FeatureDeclare; DropDrillGunTotem hides the crab's sprites and sends a
 * GunTotem from the crab toward the player. TriggerCountingScore arms a flag that Update turns
 * into one call asking the sign to count up iTotalWin, with Finished scheduled by name six seconds
 * later. Finished arms a per-frame fade of the sign, after which FeatureEnd destroys it, shows the
 * crab sprites again, ends the Fish2D and raises the static OnRelease event. DropDrillGunTotem
 * must run before FeatureEnd, which reads the sprite array and Fish2D it stores.
 */
using UnityEngine;
using OceanKing;

public class DrillCrab : FeatureFish
{
    public delegate void ReleaseAction(int seat, string featureID);
    /// <summary>
    /// Static, so one subscriber list is shared by every DrillCrab; FeatureEnd raises it once with
    /// the trigger seat and feature id.
    /// </summary>
    public static event ReleaseAction OnRelease;

    public GameObject DrillGunTotemPrefabObj = null;
    /// <summary>
    /// Offset along y between a player's seat position and the sign target; initData sets it to 120
    /// on every Create, replacing any inspector value.
    /// </summary>
    public float SIGN_COLLECT_POS_BIAS;
    public float SIGN_COLLECT_SPEED;
    /// <summary>
    /// Length in seconds of the sign fade in FinishTitle; Start forces it to 1, and Create does not
    /// reset it.
    /// </summary>
    public float SIGN_FADE_OUT_TIME;
    public GameObject DrillCrabSignPrefabObj = null;

    /// <summary>
    /// Set by TriggerCountingScore and cleared by the first CountingScore call, so the sign is told
    /// to count only once per trigger.
    /// </summary>
    bool is_trigger_counting_score = false;
    /// <summary>
    /// Set by Finished and cleared by FeatureEnd; while true, every frame advances the fade.
    /// </summary>
    bool is_trigger_finish = false;
    Vector3 target_pos;
    GameObject drill_gun_totem_obj = null;
    GameObject m_drill_crab_sign_obj = null;
    /// <summary>
    /// Renderers under the crab captured in DropDrillGunTotem; FeatureEnd reactivates exactly these
    /// objects, so it depends on that call having run first.
    /// </summary>
    SpriteRenderer[] sr;
    Vector3 show_counting_target_pos;
    Vector3 target_player_seat_pos;
    /// <summary>
    /// Reused as a timer: zeroed when counting is armed and when Finished starts, then advanced by
    /// frame time only during the fade.
    /// </summary>
    float counting_tick = 0;
    GameObject _crab_obj;
    OceanKing_CountingScore counting_obj = null;
    UnitySteer2D.Behaviors.Fish2D m_fish2D;

    void Start()
    {
        is_trigger_counting_score = false;
        is_trigger_finish = false;
        counting_tick = 0.0f;

        SIGN_FADE_OUT_TIME = 1.0f;
    }

    // Update is called once per frame
    void Update()
    {
        // if trigger collect score
        if (is_trigger_counting_score)
        {
            CountingScore();
        }

        if (is_trigger_finish)
        {
            // FinishTitle keeps running each frame until its FeatureEnd call clears
            // is_trigger_finish.
            FinishTitle();
        }
    }

    public void DropDrillGunTotem(Vector3 _player_pos, int _kill_weaponIndex, UnitySteer2D.Behaviors.Fish2D _fish2D)
    {
        m_fish2D = _fish2D;

        // Collects every SpriteRenderer on the crab object found in Create and its descendants;
        // each renderer's GameObject is then deactivated, hiding the crab while the totem plays.
        sr = _crab_obj.GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < sr.Length; ++i)
        {
            sr[i].gameObject.SetActive(false);
        }

        // 播放關閉音
        float _yunit = PlayerInfoManager.Instance.IsOtherPlayersSeat(_kill_weaponIndex) ? 0.5f : 1;
        // The second Play argument is 0.5 when IsOtherPlayersSeat reports the kill weapon index as
        // another player's seat, and 1 otherwise.
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._drill_hit_2, _yunit);

        if (DrillGunTotemPrefabObj != null)
        {
            if (drill_gun_totem_obj == null)
            {
                // Created at most once per Create, because initData clears drill_gun_totem_obj; a
                // later drop in the same run reuses the object and only re-initialises it.
                drill_gun_totem_obj = Instantiate(DrillGunTotemPrefabObj, _crab_obj.transform.position, Quaternion.identity);
            }
            drill_gun_totem_obj.transform.rotation = GetRotation(iTriggerSeatID);
            // The totem starts at the crab and targets the caller's player position raised 60
            // units on y; a player at (200, -400, 0) gives a target of (200, -340, 0).
            drill_gun_totem_obj.GetComponent<GunTotem>().Init(_crab_obj.transform.position, _player_pos + new Vector3(0, 60, 0), _kill_weaponIndex, 4, GetFeatureID());
        }
    }


    #region collect score and move

    public override void TriggerCountingScore()
    {
        base.TriggerCountingScore();

        // Seats 0 and 1 shift the counting position 50 up, the others 50 down; with a seat-0
        // player at y = -400 the sign target is -280 and this position -230.
        Vector3 _pos_bias = iTriggerSeatID <= 1 ? new Vector3(0, 50, 0) : new Vector3(0, -50, 0);
        show_counting_target_pos = target_player_seat_pos + _pos_bias;
        counting_tick = 0.0f;

        is_trigger_counting_score = true;
    }

    void CountingScore()
    {
        // Hands iTotalWin, the triggering fish's win plus anything added by Play, to the sign's
        // FeatureDeclare, which switches to its counting state and animates the label.
        m_drill_crab_sign_obj.GetComponent<FeatureDeclare>().TriggerCountingScore(iTotalWin);

        // Invoke finds methods by name, so renaming Finished or PlayWinScoreAudio silently stops
        // these timers; the win sound starts 0.5 s in and the fade 6 s in.
        Invoke("Finished", 6.0f);
        Invoke("PlayWinScoreAudio", 0.5f);
        is_trigger_counting_score = false;
    }

    public override void PlayWinScoreAudio()
    {
        base.PlayWinScoreAudio();
    }

    void Finished()
    {
        counting_tick = 0.0f;
        is_trigger_finish = true;

        // Only fades an OceanKing_CountingScore if one has been assigned; the sign fade starts
        // either way.
        if(counting_obj!=null)
        {
            counting_obj.TriggerFinishFadeOut();
        }
    }

    void FinishTitle()
    {
        counting_tick += Time.deltaTime;

        // Searched again every frame, and only the first SpriteRenderer found under the sign is
        // faded.
        SpriteRenderer child_sr = m_drill_crab_sign_obj.GetComponentInChildren<SpriteRenderer>();
        if (counting_tick < SIGN_FADE_OUT_TIME && child_sr != null)
        {
            // Alpha falls linearly from 1 to 0: with SIGN_FADE_OUT_TIME 1 and 0.25 s elapsed,
            // alpha is 0.75. Once the time is reached, or if the sign has no sprite, the else
            // branch ends the feature.
            Color _color = new Color(child_sr.color.r, child_sr.color.g, child_sr.color.b, 1 - counting_tick / SIGN_FADE_OUT_TIME);
            child_sr.color = _color;

        }
        else
        {
            FeatureEnd();
        }
    }

    #endregion

    #region private method
    Quaternion GetRotation(int iSeatID)
    {
        // Seat ids above 1 get a 180 degree turn about z; seats 0 and 1, and any lower id, stay
        // unrotated.
        if (iSeatID > 1)
        {
            return Quaternion.Euler(new Vector3(0, 0, 180));
        }
        return Quaternion.Euler(new Vector3(0, 0, 0));
    }

    Vector3 GetSignPosition(int iSeatID)
    {
        Vector3 retV = Vector3.zero;
        // For seats above 1 the bias is subtracted from y, otherwise added; with bias 120 a seat-2
        // player at y = 400 gives 280 and a seat-0 player at y = -400 gives -280.
        if (iSeatID > 1)
        {
            retV = PlayerInfoManager.Instance.GetPlayerPosition(iSeatID).position;
            retV -= new Vector3(0, SIGN_COLLECT_POS_BIAS, 0);
        }
        else
        {
            retV = PlayerInfoManager.Instance.GetPlayerPosition(iSeatID).position;
            retV += new Vector3(0, SIGN_COLLECT_POS_BIAS, 0);
        }

        return retV;
    }

    Vector3 GetTotemPosition(int iSeatID)
    {
        // Same shape as GetSignPosition, with a fixed 60 offset in place of SIGN_COLLECT_POS_BIAS.
        Vector3 retV = Vector3.zero;
        if (iSeatID > 1)
        {
            retV = PlayerInfoManager.Instance.GetPlayerPosition(iSeatID).position;
            retV -= new Vector3(0, 60, 0);
        }
        else
        {
            retV = PlayerInfoManager.Instance.GetPlayerPosition(iSeatID).position;
            retV += new Vector3(0, 60, 0);
        }

        return retV;
    }

    private void initData()
    {
        // Called first in Create; clearing the sign and totem references makes Create build a
        // fresh sign and DropDrillGunTotem a fresh totem for each run.
        counting_tick = 0.0f;
        SIGN_COLLECT_POS_BIAS = 120.0f;
        SIGN_COLLECT_SPEED = 5.0f;

        drill_gun_totem_obj = null;
        m_drill_crab_sign_obj = null;
        is_trigger_counting_score = false;
    }
    #endregion


    #region override
    public override void Create(int _iSeat, OceanKing.DieFishData _dFishInfo, string _sFeatureID)
    {
        initData();

        // base.Create fills iTriggerSeatID, iTotalWin and the fish object, so the sign position
        // and crab lookup must come after it.
        base.Create(_iSeat, _dFishInfo, _sFeatureID);
        target_player_seat_pos = GetSignPosition(iTriggerSeatID);

        // After taking the crab object, the fish is reported to FishMaintainer as killed by the
        // trigger seat with feature kind NON.
        _crab_obj = GetFishGameObject();

        // dead fish
        UnitySteer2D.Behaviors.FishMaintainer.Instance.FishKilledByServerID(iTriggerSeatID, 0, _dFishInfo, OceanKing.OceanKing_FeatureKind.NON);

        // init sign obj
        if (m_drill_crab_sign_obj == null)
        {
            m_drill_crab_sign_obj = Instantiate(DrillCrabSignPrefabObj, Vector3.zero, Quaternion.identity);
            // Parented under the UI camera object and kept inactive until TriggerSign.
            m_drill_crab_sign_obj.transform.parent = UICameraObj.transform;
            m_drill_crab_sign_obj.SetActive(false);
        }
    }

    public override void Trigger()
    {
        base.Trigger();
    }

    public override void TriggerSign()
    {
        base.TriggerSign();

        m_drill_crab_sign_obj.SetActive(true);
        // Trigger receives the Camera component on UICameraObj for the sign's UIAnchor; the
        // transform is reset afterwards so the sign sits at its parent's origin at unit scale.
        m_drill_crab_sign_obj.GetComponent<FeatureDeclare>().Trigger(iTriggerSeatID, UICameraObj.GetComponent<Camera>());
        m_drill_crab_sign_obj.transform.position = Vector3.zero;
        m_drill_crab_sign_obj.transform.localPosition = Vector3.zero;
        m_drill_crab_sign_obj.transform.localScale = Vector3.one;

        // 音效
        float _yunit = PlayerInfoManager.Instance.IsOtherPlayersSeat(iTriggerSeatID) ? 0.25f : 0.5f;
        // The second Play argument is 0.25 for another player's seat and 0.5 for the local seat.
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._drill_title, _yunit);
    }

    public override void Play(OceanKing.DieFishData[] diefishlist, int _iBet)
    {
        // Only the base totals change here; counting for this crab starts when
        // TriggerCountingScore is called from outside.
        base.Play(diefishlist, _iBet);
    }

    public override void FeatureEnd()
    {
        base.FeatureEnd();

        is_trigger_finish = false;

        if (m_drill_crab_sign_obj != null)
        {
            Destroy(m_drill_crab_sign_obj);
            m_drill_crab_sign_obj = null;
        }

        // Restores the crab sprites hidden by DropDrillGunTotem.
        for (int i = 0; i < sr.Length; ++i)
        {
            sr[i].gameObject.SetActive(true);
        }

        m_fish2D.End();

        // Raised last, after all cleanup, so subscribers see the sign gone and the crab sprites
        // visible again.
        OnRelease(iTriggerSeatID, GetFeatureID());
    }
    #endregion
}
