/*
 * Plays the electric crab bonus on the FeatureFish lifecycle: Create resets state, records seat
 * and win, reports the crab as killed and builds a hidden sign under the UI camera, TriggerSign
 * shows it, and DropElecticGunTotem hides the crab's sprites and launches a GunTotem from the crab
 * toward the seat. Play adds the extra kills to the totals and then starts the score count itself,
 * so Update makes one call telling the sign to count iTotalWin and schedules the win sound and
 * Finished by name. Finished arms a per-frame fade of the sign, after which FeatureEnd destroys
 * it, restores the crab sprites, ends the Fish2D and raises the static OnRelease event.
 */
using UnityEngine;
using OceanKing;

public class ElecCrab : FeatureFish
{
    public delegate void ReleaseAction(int seat, string iFeatureID);
    /// <summary>
    /// Static event shared by all ElecCrab instances; FeatureEnd raises it with the trigger seat
    /// and feature id.
    /// </summary>
    public static event ReleaseAction OnRelease;

    public GameObject ElecticGunTotemPrefabObj = null;
    public GameObject ElecticCrabSignPrefabObj = null;
    GameObject electic_gun_totem_obj = null;
    GameObject m_electic_crab_sign_obj = null;
    /// <summary>
    /// Filled by DropElecticGunTotem and read by FeatureEnd to reactivate the same objects, so the
    /// drop must happen before the end.
    /// </summary>
    SpriteRenderer[] sr;

    bool is_trigger_counting_score = false;
    bool is_trigger_finish = false;
    Vector3 target_pos;
    Vector3 show_counting_target_pos;
    float counting_tick = 0;
    int m_iSeat;
    GameObject m_crab_obj;
    Vector3 target_player_seat_pos;
    OceanKing_CountingScore counting_obj = null;
    UnitySteer2D.Behaviors.Fish2D m_fish2D;


    public float SIGN_COLLECT_POS_BIAS;
    public float SIGN_COLLECT_SPEED;
    /// <summary>
    /// initData resets this to 1 second on every Create, so inspector values are replaced.
    /// </summary>
    public float SIGN_FADE_OUT_TIME;


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // if trigger collect score
        if (is_trigger_counting_score)
        {
            // CountingScore clears its own flag, so it runs on a single frame.
            CountingScore();
        }

        if (is_trigger_finish)
        {
            FinishTitle();
        }
    }

    public void DropElecticGunTotem(Vector3 _player_pos, int _kill_weaponIndex, UnitySteer2D.Behaviors.Fish2D _fish2D)
    {
        m_fish2D = _fish2D;
        // m_crab_obj is set only in Create, which must precede this call.
        sr = m_crab_obj.GetComponentsInChildren<SpriteRenderer>();

        for (int i = 0; i < sr.Length; ++i)
        {
            sr[i].gameObject.SetActive(false);
        }
        // 播放關閉音
        float _yunit = PlayerInfoManager.Instance.IsOtherPlayersSeat(_kill_weaponIndex) ? 0.5f : 1;
        // The second Play argument is 0.5 when _kill_weaponIndex is another player's seat, and 1
        // otherwise.
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._drill_hit_2, _yunit);
        if (ElecticGunTotemPrefabObj != null)
        {
            if (electic_gun_totem_obj == null)
            {
                // Instantiated with no position; the lines below place it on the crab and rotate
                // it for the trigger seat on every drop, whether new or reused.
                electic_gun_totem_obj = GameObject.Instantiate(ElecticGunTotemPrefabObj);
            }
            electic_gun_totem_obj.transform.position = m_crab_obj.transform.position;
            electic_gun_totem_obj.transform.rotation = GetRotation(iTriggerSeatID);
            // Flies from the crab to the seat position offset 60 on y, down for seats above 1 and
            // up otherwise; a seat-1 player at (300, -400, 0) gives (300, -340, 0).
            electic_gun_totem_obj.GetComponent<GunTotem>().Init(m_crab_obj.transform.position, GetTotemPosition(iTriggerSeatID), _kill_weaponIndex, 3, GetFeatureID());

        }
    }


    #region collect score and move

    public override void TriggerCountingScore()
    {
        base.TriggerCountingScore();

        // Same 50-unit rule as the drill crab: up for seats 0 and 1, down for the rest.
        Vector3 _pos_bias = iTriggerSeatID <= 1 ? new Vector3(0, 50, 0) : new Vector3(0, -50, 0);
        show_counting_target_pos = target_player_seat_pos + _pos_bias;
        counting_tick = 0.0f;

        is_trigger_counting_score = true;
    }

    void CountingScore()
    {
        // iTotalWin already includes the wins summed in Play, since Play arms counting only after
        // base.Play.
        m_electic_crab_sign_obj.GetComponent<FeatureDeclare>().TriggerCountingScore(iTotalWin);

        // Both methods are found by name through Invoke; the win sound comes 0.5 s in and the fade
        // starts 6 s in.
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
        // From the next frame Update runs FinishTitle until FeatureEnd clears this flag.
        is_trigger_finish = true;

    }

    void FinishTitle()
    {
        counting_tick += Time.deltaTime;

        // Only the first SpriteRenderer under the sign is faded, and it is searched for every
        // frame.
        SpriteRenderer child_sr = m_electic_crab_sign_obj.GetComponentInChildren<SpriteRenderer>();

        if (counting_tick < SIGN_FADE_OUT_TIME && child_sr != null)
        {
            // Alpha is 1 - elapsed / SIGN_FADE_OUT_TIME, so halfway through a 1 s fade the sprite
            // is at 0.5; reaching the time, or finding no sprite, ends the feature.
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
        if (iSeatID > 1)
        {
            // Turns objects for seats above 1 by 180 degrees about z.
            return Quaternion.Euler(new Vector3(0, 0, 180));
        }
        return Quaternion.Euler(new Vector3(0, 0, 0));
    }

    Vector3 GetSignPosition(int iSeatID)
    {
        Vector3 retV = Vector3.zero;
        if (iSeatID > 1)
        {
            // With the bias of 150 from initData, a seat-3 player at y = 400 gives a sign target
            // at 250 and a seat-0 player at y = -400 gives -250.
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
        // Clearing the sign, totem and crab references makes each Create instantiate a new sign
        // and each first drop a new totem; the sign bias here is 150.
        counting_tick = 0.0f;
        SIGN_COLLECT_POS_BIAS = 150.0f;
        SIGN_COLLECT_SPEED = 5.0f;
        electic_gun_totem_obj = null;
        m_electic_crab_sign_obj = null;
        is_trigger_counting_score = false;
        m_crab_obj = null;
        is_trigger_finish = false;

        SIGN_FADE_OUT_TIME = 1.0f;
    }
    #endregion


    #region override

    public override void Create(int _iSeat, OceanKing.DieFishData _dFishInfo, string _sFeatureID)
    {
        initData();
        base.Create(_iSeat, _dFishInfo, _sFeatureID);
        // Needs iTriggerSeatID from base.Create and SIGN_COLLECT_POS_BIAS from initData, hence
        // this order.
        target_player_seat_pos = GetSignPosition(iTriggerSeatID);

        // The crab object is the fish found by SID in base.Create, taken before that fish is
        // reported killed below.
        m_crab_obj = GetFishGameObject();

        // dead fish
        UnitySteer2D.Behaviors.FishMaintainer.Instance.FishKilledByServerID(iTriggerSeatID, 0, _dFishInfo, OceanKing.OceanKing_FeatureKind.NON);

        // init sign obj
        if (m_electic_crab_sign_obj == null)
        {
            m_electic_crab_sign_obj = Instantiate(ElecticCrabSignPrefabObj, Vector3.zero, Quaternion.identity);
            // Kept inactive under the UI camera until TriggerSign.
            m_electic_crab_sign_obj.transform.parent = UICameraObj.transform;
            m_electic_crab_sign_obj.SetActive(false);
        }
    }

    public override void Trigger()
    {
        base.Trigger();
    }

    public override void TriggerSign()
    {
        base.TriggerSign();

        m_electic_crab_sign_obj.SetActive(true);
        // Once the sign is active, FeatureDeclare's Update drives the state Trigger sets; the
        // transform is then reset to the parent's origin at unit scale.
        m_electic_crab_sign_obj.GetComponent<FeatureDeclare>().Trigger(iTriggerSeatID, UICameraObj.GetComponent<Camera>());
        m_electic_crab_sign_obj.transform.position = Vector3.zero;
        m_electic_crab_sign_obj.transform.localPosition = Vector3.zero;
        m_electic_crab_sign_obj.transform.localScale = Vector3.one;

        // 音效
        float _yunit = PlayerInfoManager.Instance.IsOtherPlayersSeat(iTriggerSeatID) ? 0.5f : 1;
        // The second Play argument is halved for another player's seat.
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._50_shell_info_j, _yunit);

    }

    public override void Play(OceanKing.DieFishData[] diefishlist, int _iBet)
    {
        base.Play(diefishlist, _iBet);

        // Counting is armed right after the extra wins are added, so no outside call to
        // TriggerCountingScore is needed.
        TriggerCountingScore();
    }

    public override void FeatureEnd()
    {
        base.FeatureEnd();

        is_trigger_finish = false;


        if (m_electic_crab_sign_obj != null)
        {
            Destroy(m_electic_crab_sign_obj);
            m_electic_crab_sign_obj = null;
        }

        // Reactivates the crab sprites hidden by DropElecticGunTotem before the Fish2D is ended.
        for (int i = 0; i < sr.Length; ++i)
        {
            sr[i].gameObject.SetActive(true);
        }
        m_fish2D.End();

        // Raised after all cleanup with the trigger seat and feature id.
        OnRelease(iTriggerSeatID, GetFeatureID());
    }
    #endregion
}
