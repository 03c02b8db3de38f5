/*
 * Plays the free-game attack sequence on a slot wheel. A JSON result drives wild symbols sending
 * magic to a master character, the master striking a row of monsters, and coins and score texts
 * flying out. The round then ends with either the surviving monsters sliding together and
 * refilling, or the tengu boss dying. AttackCtrlInit must run first, as it caches the pool,
 * animators and home positions that later steps reset to. Control runs MasterPrepareAttack,
 * ExecutionAttack, MonsterDie and ScoreShow, ending in SaveMnosterMove or TenguDie; both despawn
 * every pooled object and raise Event_MnosterDieEnd. Steps are chained by DOTween callbacks, timed
 * waits and two public finish flags.
 */
using DG.Tweening;
using QUAVATO.SlotGameEx;
using PathologicalGames;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// The sequence runs as coroutines started through StartCoroutine, so deactivating this
    /// GameObject stops any step in progress.
    /// </summary>
    public class G114_AttackActionCtrl : MonoBehaviour
    {
        [Header("Properties")]
        [SerializeField]
        private int m_CoinAmount = 10;
        [SerializeField]
        private float m_TenguAttackEndTime = 1f;
        [SerializeField]
        private float m_MasterAttackEndTime = 1f;
        [SerializeField]
        private float m_MonsterDieMoveEndTime = 1f;
        [SerializeField]
        private float m_MonsterMultipleMoveTime = 1f;
        [SerializeField]
        private float m_MonsterMixAttackTime = 1f;
        [SerializeField]
        private float m_ScoreMoveEndTime = 1f;
        [Header("Show Objects")]
        [SerializeField]
        private Animator m_FGBurnFrame;
        [SerializeField]
        private GameObject m_MasterMagicIn;
        [SerializeField]
        private GameObject m_MixAttackShow;
        [SerializeField]
        private Transform m_MixAttackMove;
        [SerializeField]
        private Transform m_MixAttackEffect;
        [SerializeField]
        private Transform m_MixAttackPoint;
        [SerializeField]
        private Transform m_MasterPrefab;
        [SerializeField]
        private Transform m_IceWildPrefab;
        [SerializeField]
        private Transform m_IceMagicIn;
        [SerializeField]
        private Transform m_IceMagicMove;
        [SerializeField]
        private Transform m_IceAttackEffect;
        [SerializeField]
        private Transform m_FireWildPrefab;
        [SerializeField]
        private Transform m_FireMagicIn;
        [SerializeField]
        private Transform m_FireMagicMove;
        [SerializeField]
        private Transform m_FireAttackEffect;
        [SerializeField]
        private Transform m_FiveStarMagic;
        [SerializeField]
        private Transform m_TenguMagicBall;
        public Transform m_CoinPos;
        [SerializeField]
        private Transform m_CoinPrefab;
        public Transform m_CoinBang;
        public Transform m_SymbolAnimaRoot;
        [SerializeField]
        private Text m_IceScore;
        [SerializeField]
        private Text m_FireScore;
        [SerializeField]
        private Text m_TenguScore;

        /// <summary>
        /// Running win total: ScoreShow adds each batch of scores to it and compares the sum with
        /// the free game's total win.
        /// </summary>
        [NonSerialized]
        public double m_dLineWinEndValue = 0;
        /// <summary>
        /// Set true here when the tengu does not die; otherwise MonsterDie waits until it is set
        /// from outside this class, then resets it to false for the next round.
        /// </summary>
        [NonSerialized]
        public bool m_bTenguCoinShowFinish = false;
        /// <summary>
        /// Set true here when no monster dropped a coin; otherwise MonsterDie waits until it is set
        /// from outside this class, then resets it to false.
        /// </summary>
        [NonSerialized]
        public bool m_bMonsterCoinShowFinish = false;

        // TweenKey
        private const string c_TweenKey = "FlyEffect";

        // Symbol ID
        private const int m_SymbolText = 10;
        /// <summary>
        /// Symbol IDs compared with wheel symbols (wilds, master) and with enemy_pos entries
        /// (monsters 11 and 12).
        /// </summary>
        private const int m_FireWildID = 1;
        private const int m_IceWildID = 4;
        private const int m_MasterID = 10;
        private const int m_IceMonsterID = 11;
        private const int m_FireMonsterID = 12;

        /// <summary>
        /// Raised at the end of a round, either by SaveMnosterMove or half a second after TenguDie
        /// starts.
        /// </summary>
        public Action Event_MnosterDieEnd;

        /// <summary>
        /// Attack kind from the JSON hit_type. "lux" takes the mixed-attack path that kills the
        /// tengu, while "ice" and "fire" take the single-effect path. Any other value starts no
        /// attack.
        /// </summary>
        private string m_sHitType = String.Empty;
        /// <summary>
        /// Home position and scale of the mix-attack mover, restored after each lux flight shrinks
        /// it toward the master.
        /// </summary>
        private Vector3 m_MixAttackOriginPos;
        private Vector3 m_MixAttackOriginScale;
        private Animator m_MasterAnima;
        private SpawnPool m_SymbolPool;
        private UGUI_WheelBlockControllerEx m_FGWheelBlockCtrl;
        /// <summary>
        /// Each handle lets a new run stop the previous one before starting, so two copies of the
        /// same step never overlap.
        /// </summary>
        private Coroutine m_MonsterDieMoveEndCoroutine;
        private Coroutine m_ExecutionAttackCoroutine;
        private Coroutine m_MonsterDieCoroutine;
        private Coroutine m_TenguCoinShowCoroutine;
        private Coroutine m_ShowFlyStartCoroutine;

        /// <summary>
        /// Coins spawned over dead monsters wait here until MonsterDie launches them; the list is
        /// then cleared.
        /// </summary>
        private DynamicList<Transform> m_CoinList = new DynamicList<Transform>();
        /// <summary>
        /// Whole result JSON and its "7" section, kept by MasterPrepareAttack for the later
        /// coroutines.
        /// </summary>
        private JSON m_ProcessJsonData = new JSON();
        private JSON m_MasterAttackData = new JSON();
        /// <summary>
        /// Scores gathered for one ScoreShow call and emptied by that call.
        /// </summary>
        private DynamicList<ScoreData> m_ScoreData = new DynamicList<ScoreData>();
        /// <summary>
        /// Home positions captured in AttackCtrlInit; SaveMnosterMove restores monsters to them.
        /// </summary>
        private Vector3[] m_MonsterListOriginPos;
        /// <summary>
        /// Monster animators. Entry i and entry 10 + i are always acted on together, so the array
        /// needs at least 10 more entries than enemy_pos has.
        /// </summary>
        private Animator[] m_MonsterSymbolList;

        /// <summary>
        /// Must be called before any attack. It stores the references and snapshots the current
        /// world positions of the mix-attack mover and each monster, which later steps treat as
        /// home. Calling it again re-snapshots wherever those objects are at that moment.
        /// </summary>
        public void AttackCtrlInit(UGUI_WheelBlockControllerEx _wheelCtrl, Animator[] _monsterList, Animator _master)
        {
            m_SymbolPool = G114_GameManager.Instance.SymbolSpawnPool;
            m_MixAttackOriginPos = m_MixAttackMove.position;
            m_MixAttackOriginScale = m_MixAttackMove.localScale;
            m_MasterAnima = _master;
            m_FGWheelBlockCtrl = _wheelCtrl;
            m_MonsterSymbolList = _monsterList;
            m_MonsterListOriginPos = new Vector3[m_MonsterSymbolList.Length];
            for (int i = 0; i < m_MonsterListOriginPos.Length; i++)
            {
                m_MonsterListOriginPos[i] = m_MonsterSymbolList[i].transform.position;
            }
        }

        #region Tengu
        /// <summary>
        /// Flies the magic ball from the tengu to the master over m_TenguAttackEndTime, then hides
        /// it and plays the master's "Die" animation with a hit sound. The target position is read
        /// when the tween is created, so the ball is not redirected if the master moves later.
        /// </summary>
        public void TenguAttack()
        {
            m_TenguMagicBall.gameObject.SetActive(true);
            m_TenguMagicBall.transform.position = G114_GameManager.Instance.FreeGameCtrl.m_TenguAnima.transform.position;
            m_TenguMagicBall.DOMove(m_MasterAnima.transform.position, m_TenguAttackEndTime).OnComplete(() =>
            {
                m_TenguMagicBall.gameObject.SetActive(false);
                m_MasterAnima.Play("Die");
                SlotAudioManager.Instance.PlayOnce("FG_HitQM");
            });
        }
        #endregion

        /// <summary>
        /// Spins the master one full turn on Z while dropping it to the bottom coin counter's Y,
        /// both over 0.5 s. FastBeyond360 makes the 360° end value give a real turn rather than
        /// none.
        /// </summary>
        private void MasterDown()
        {
            m_MasterAnima.transform.DOLocalRotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360);
            m_MasterAnima.transform.DOMoveY(SlotGameDataEx.s_BottomCoinNumberPosV3.y, 0.5f);
        }

        #region Master Prepare Attack
        /// <summary>
        /// Does nothing unless the result has a "7" section. It reads hit_type and show_symbol,
        /// highlights each listed wheel cell, and after a delay hands over to ExecutionAttack. The
        /// delay is 1 s, or 1.6 s when a wild is found and the hit type is not lux, which leaves
        /// time for the wild's magic to reach the master (a 0.5 s wait plus a 0.5 s flight).
        /// </summary>
        public void MasterPrepareAttack(JSON _jsonData)
        {
            if (_jsonData.fields.ContainsKey("7"))
            {
                float _endTime = 1f;
                JSON _data = _jsonData.ToJSON("7");
                m_sHitType = _data.ToString("hit_type");
                m_MasterAttackData = _data;
                m_ProcessJsonData = _jsonData;
                // show_symbol is a list of [wheel index, symbol index] pairs, e.g. [[2,0],[4,1]]
                // becomes {{2,0},{4,1}}; each entry needs at least two values.
                var IntArys = (IList)_data["show_symbol"];
                short[][] _showSymbolPos = new short[IntArys.Count][];
                for (int i = 0; i < IntArys.Count; i++)
                {
                    var value = (IList)IntArys[i];
                    short[] _temp = new short[value.Count];
                    for (int j = 0; j < value.Count; j++)
                    {
                        _temp[j] = Convert.ToInt16(value[j]);
                    }
                    _showSymbolPos[i] = _temp;
                }
                SlotAudioManager.Instance.PlayOnce("FG_ScoreQMWildEffect");
                for (int i = 0; i < _showSymbolPos.Length; i++)
                {
                    string _currentWildType = String.Empty;
                    // The burn frame is shown and its "In" animation restarted once per listed
                    // cell.
                    m_FGBurnFrame.gameObject.SetActive(true);
                    m_FGBurnFrame.Play("In");
                    // The second value is passed to GetSymbolEx plus one, e.g. pair [2,0] reads
                    // symbol 1 of wheel 2.
                    UGUI_SymbolEx _ryo = m_FGWheelBlockCtrl.WheelAry[_showSymbolPos[i][0]].GetSymbolEx(_showSymbolPos[i][1] + 1);
                    Transform _wildSymbol = null;
                    Transform _wildMagicIn = null;
                    // A master cell gets only a master overlay, and a wild cell gets a wild
                    // overlay plus a magic-in effect. Other IDs get just the five-star effect
                    // below.
                    if (_ryo.m_SymbolInfo.SymbolID == m_MasterID)
                    {
                        Transform _masterSymbol = m_SymbolPool.Spawn(m_MasterPrefab, m_SymbolAnimaRoot);
                        _masterSymbol.position = _ryo.transform.position;
                    }
                    else if (_ryo.m_SymbolInfo.SymbolID == m_FireWildID)
                    {
                        _currentWildType = "fire";
                        _wildSymbol = m_SymbolPool.Spawn(m_FireWildPrefab, m_SymbolAnimaRoot);
                        _wildMagicIn = m_SymbolPool.Spawn(m_FireMagicIn, m_SymbolAnimaRoot);
                    }
                    else if (_ryo.m_SymbolInfo.SymbolID == m_IceWildID)
                    {
                        _currentWildType = "ice";
                        _wildSymbol = m_SymbolPool.Spawn(m_IceWildPrefab, m_SymbolAnimaRoot);
                        _wildMagicIn = m_SymbolPool.Spawn(m_IceMagicIn, m_SymbolAnimaRoot);

                    }
                    // Spawned for every cell and despawned 0.65 s later, whatever the symbol.
                    Transform _fiveStar = m_SymbolPool.Spawn(m_FiveStarMagic, m_SymbolAnimaRoot);
                    _fiveStar.position = _ryo.transform.position;
                    if (_wildSymbol != null && _wildMagicIn != null)
                    {
                        _wildSymbol.position = _ryo.transform.position;
                        _wildMagicIn.position = _wildSymbol.position;
                        _fiveStar.position = _wildSymbol.position;
                        // Only non-lux hits send the wild's magic to the master; lux hits play a
                        // sound here and leave the flight to MixAttackMove.
                        if (m_sHitType != "lux")
                        {
                            _endTime = 1.6f;
                            // The closure captures this iteration's _currentWildType and
                            // _wildSymbol because both are declared inside the loop. The final
                            // true makes this delay ignore Time.timeScale, unlike the false used
                            // for the other delays.
                            DOVirtual.DelayedCall(0.5f, () =>
                            {
                                Transform _magicAnima = null;
                                if (_currentWildType == "fire")
                                {
                                    _magicAnima = m_SymbolPool.Spawn(m_FireMagicMove, m_SymbolAnimaRoot);
                                }
                                else if (_currentWildType == "ice")
                                {
                                    _magicAnima = m_SymbolPool.Spawn(m_IceMagicMove, m_SymbolAnimaRoot);
                                }
                                SlotAudioManager.Instance.PlayOnce("FG_Move");
                                _magicAnima.position = _wildSymbol.position;
                                _magicAnima.DOMove(m_MasterAnima.transform.position, 0.5f).OnComplete(() =>
                                {
                                    // Shown when the magic arrives; ExecutionAttack hides it again
                                    // when it starts.
                                    m_MasterMagicIn.SetActive(true);
                                });

                            }, true);
                        }
                        else
                        {
                            SlotAudioManager.Instance.PlayOnce("QM_DoubleWildBoard");
                        }
                    }
                    DOVirtual.DelayedCall(0.65f, () =>
                    {
                        m_SymbolPool.Despawn(_fiveStar);
                    }, false);
                }
                // _endTime is read here, after the loop, so one wild cell is enough to lengthen
                // the delay for the whole call.
                DOVirtual.DelayedCall(_endTime, () =>
                {
                    if (m_ExecutionAttackCoroutine != null)
                        StopCoroutine(m_ExecutionAttackCoroutine);
                    m_ExecutionAttackCoroutine = StartCoroutine(ExecutionAttack());
                }, false);
            }
        }

        /// <summary>
        /// Runs the master's attack for the stored hit type and then starts MonsterDie, stopping
        /// any MonsterDie still running. Lux plays the mixed-attack animation, while ice and fire
        /// spawn a pooled effect that slides to the first monster.
        /// </summary>
        private IEnumerator ExecutionAttack()
        {
            Transform _attackEffect = null;
            m_MasterMagicIn.SetActive(false);
            if (m_MonsterDieCoroutine != null)
                StopCoroutine(m_MonsterDieCoroutine);
            if (m_sHitType == "lux")
            {
                SlotAudioManager.Instance.PlayOnce("FG_DoubleWildBoard3+1");
                // MixAttackMove removes itself from this event when it fires, so subscribing on
                // every lux run leaves at most one pending handler per show.
                m_MixAttackShow.GetComponent<G114_AnimeEvent>().Event_MixAttackShowEnd += MixAttackMove;
                m_MixAttackShow.SetActive(true);
                // The fixed 3.2 s covers the show animation and the 0.8 s flight. Afterwards the
                // mover is hidden and reset to its home position and scale for the next lux run.
                yield return new WaitForSeconds(3.2f);
                m_MixAttackMove.gameObject.SetActive(false);
                m_MixAttackMove.position = m_MixAttackOriginPos;
                m_MixAttackMove.localScale = m_MixAttackOriginScale;
                m_MasterAnima.Play("Win");
                SlotAudioManager.Instance.PlayOnce("QM_DoubleWildAttack");
                yield return new WaitForSeconds(m_MonsterMixAttackTime);
                SlotAudioManager.Instance.PlayOnce("FG_DoubleWildAttack");
                m_MonsterDieCoroutine = StartCoroutine(MonsterDie());
            }
            else if (m_sHitType == "ice")
            {
                SlotAudioManager.Instance.PlayOnceWithVolume("FG_IceAttack2", 0.8f);
                SlotAudioManager.Instance.PlayOnce("QM_IceAttack");
                _attackEffect = m_SymbolPool.Spawn(m_IceAttackEffect, m_SymbolAnimaRoot);
            }
            else if (m_sHitType == "fire")
            {
                SlotAudioManager.Instance.PlayOnceWithVolume("FG_FireAttack2", 0.8f);
                SlotAudioManager.Instance.PlayOnce("QM_FireAttack");
                _attackEffect = m_SymbolPool.Spawn(m_FireAttackEffect, m_SymbolAnimaRoot);
            }
            if (_attackEffect != null)
            {
                m_MasterAnima.Play("Win");
                // Starts 100 units right of and 20 below the master, with Z set to 0 by the
                // two-argument Vector3.
                _attackEffect.position = new Vector3(m_MasterAnima.transform.position.x + 100, m_MasterAnima.transform.position.y - 20);
                yield return new WaitForSeconds(m_MonsterMixAttackTime - 0.1f);
                // Only X is tweened, so the effect keeps its Y while reaching the first monster's
                // X. Its completion, not a timer, starts MonsterDie.
                _attackEffect.DOMoveX(m_MonsterSymbolList[0].transform.position.x, m_MasterAttackEndTime).OnComplete(() =>
                 {
                     m_MonsterDieCoroutine = StartCoroutine(MonsterDie());
                 });
            }
        }

        /// <summary>
        /// Handler for the end of the mix-attack show: it swaps the show for the mover and flies
        /// the mover to the master while halving its scale over 0.8 s.
        /// </summary>
        private void MixAttackMove()
        {
            SlotAudioManager.Instance.PlayOnce("FG_Move");
            m_MixAttackShow.GetComponent<G114_AnimeEvent>().Event_MixAttackShowEnd -= MixAttackMove;
            m_MixAttackShow.SetActive(false);
            m_MixAttackMove.gameObject.SetActive(true);
            m_MixAttackMove.DOMove(m_MasterAnima.transform.position, 0.8f);
            m_MixAttackMove.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.8f);
        }
        #endregion

        #region Monster Die
        /// <summary>
        /// Kills the monsters listed in enemy_pos, flies coins from them and shows the ice, fire
        /// and tengu scores. It then hides the dead monsters and ends through SaveMnosterMove or
        /// TenguDie. Two flags make monster coins finish before the first score and tengu coins
        /// finish before the tengu score.
        /// </summary>
        private IEnumerator MonsterDie()
        {
            bool _tenguDie = false;
            short[] _enemyPos = null;
            Vector3 _targetPos = new Vector3(SlotGameDataEx.s_BottomCoinNumberPosV3.x, SlotGameDataEx.s_BottomCoinNumberPosV3.y + 80);
            if (m_MasterAttackData.fields.ContainsKey("enemy_pos"))
            {
                var IntArys = (IList)m_MasterAttackData["enemy_pos"];
                _enemyPos = new short[IntArys.Count];
                for (int i = 0; i < IntArys.Count; i++)
                {
                    _enemyPos[i] = Convert.ToInt16(IntArys[i]);
                }
                // After reversal, entry i drives monster i and its partner 10 + i; e.g. [11,0,12]
                // becomes [12,0,11], so monster 0 plays FireDie and monster 2 plays IceDie.
                Array.Reverse(_enemyPos);
                if (m_sHitType == "ice")
                {
                    SlotAudioManager.Instance.PlayOnce("FG_HitIceMonster");
                }
                else if (m_sHitType == "fire")
                {
                    SlotAudioManager.Instance.PlayOnce("FG_HitFireMonster");
                }
                for (int i = 0; i < _enemyPos.Length; i++)
                {
                    // Only values 11 and 12 play a death and drop a coin here; any positive value
                    // still hides the monster later.
                    bool _monsterDie = false;
                    if (m_sHitType == "lux")
                    {
                        Transform _attackPoint = m_SymbolPool.Spawn(m_MixAttackPoint, m_SymbolAnimaRoot);
                        _attackPoint.position = m_MonsterSymbolList[i].transform.position;
                    }
                    if (_enemyPos[i] == m_IceMonsterID)
                    {
                        _monsterDie = true;
                        m_MonsterSymbolList[i].Play("IceDie");
                        m_MonsterSymbolList[10 + i].Play("IceDie");
                    }
                    else if (_enemyPos[i] == m_FireMonsterID)
                    {
                        _monsterDie = true;
                        m_MonsterSymbolList[i].Play("FireDie");
                        m_MonsterSymbolList[10 + i].Play("FireDie");
                    }
                    if (_monsterDie)
                    {
                        Transform _coin = m_SymbolPool.Spawn(m_CoinPrefab, m_SymbolAnimaRoot);
                        _coin.position = m_MonsterSymbolList[i].transform.position;
                        // Coins grow from zero scale over 0.5 s, matching the 0.5 s wait below
                        // before they fly.
                        _coin.localScale = new Vector3(0, 0, 0);
                        _coin.DOScale(new Vector3(1, 1, 1), 0.5f);
                        m_CoinList.Add(_coin);
                    }
                }
                if (m_CoinList.Count > 0)
                {
                    SlotAudioManager.Instance.PlayOnce("FG_CoinAppear");
                }
            }
            // Lux always kills the tengu, whether or not enemy_pos exists.
            if (m_sHitType == "lux")
            {
                _tenguDie = true;
                m_MixAttackEffect.gameObject.SetActive(true);
                Animator _bossAnimator = G114_GameManager.Instance.FreeGameCtrl.m_TenguAnima;
                Transform _bangMagicPoint = m_SymbolPool.Spawn(m_MixAttackPoint, m_SymbolAnimaRoot);
                _bangMagicPoint.position = _bossAnimator.transform.position;
                _bossAnimator.Play("Die");
                m_FGBurnFrame.Play("Out");
                SlotAudioManager.Instance.PlayOnce("FG_HitBoss");
            }
            yield return new WaitForSeconds(0.5f);
            if (_tenguDie)
            {
                if (m_TenguCoinShowCoroutine != null)
                    StopCoroutine(m_TenguCoinShowCoroutine);
                m_TenguCoinShowCoroutine = StartCoroutine(TenguCoinShow());
            }
            else
            {
                m_bTenguCoinShowFinish = true;
            }
            if (m_CoinList.Count > 0)
            {
                int _iCurrentCoinAmount = 0;
                int _iTotalCoinAmount = m_CoinList.Count;
                // Coins leave newest first, 0.08 s apart, and only the last one launched gets
                // m_endCoin; e.g. with 3 coins that is the coin at index 0.
                for (int i = m_CoinList.Count - 1; i >= 0; i--)
                {
                    _iCurrentCoinAmount++;
                    SlotAudioManager.Instance.PlayOnce("FG_Move");
                    Transform _item = m_CoinList[i];
                    G114_CoinFlyCtrl _flyCtrl = _item.GetComponent<G114_CoinFlyCtrl>();
                    _flyCtrl.m_sMonsterType = "Monster";
                    _flyCtrl.enabled = true;
                    if (_iCurrentCoinAmount >= _iTotalCoinAmount)
                    {
                        _flyCtrl.m_endCoin = true;
                    }
                    yield return new WaitForSeconds(0.08f);
                }
                // Cleared after launch so no coin is launched twice; the coins stay spawned until
                // DespawnAll.
                m_CoinList.Clear();
            }
            else
            {
                m_bMonsterCoinShowFinish = true;
            }
            yield return new WaitUntil(() => m_bMonsterCoinShowFinish);
            m_bMonsterCoinShowFinish = false;

            // Keys "9" and "10" hold the ice and fire scores. Each one present becomes "+" plus N0
            // text (e.g. 12345.6 shows as "+12,346"), and both go out in one ScoreShow call.
            if (m_ProcessJsonData.fields.ContainsKey("9"))
            {
                ScoreData _iceScore = new ScoreData();
                double _amount = m_ProcessJsonData.ToDouble("9");
                m_IceScore.gameObject.SetActive(true);
                m_IceScore.text = "+" + _amount.ToString("N0");
                _iceScore.m_ScoreText = m_IceScore;
                _iceScore.m_dScoreValue = _amount;
                m_ScoreData.Add(_iceScore);
            }
            if (m_ProcessJsonData.fields.ContainsKey("10"))
            {
                ScoreData _fireScore = new ScoreData();
                double _amount = m_ProcessJsonData.ToDouble("10");
                m_FireScore.gameObject.SetActive(true);
                m_FireScore.text = "+" + _amount.ToString("N0");
                _fireScore.m_ScoreText = m_FireScore;
                _fireScore.m_dScoreValue = _amount;
                m_ScoreData.Add(_fireScore);
            }
            ScoreShow();

            int _dieMonsterIndex = 0;
            if (_enemyPos != null)
            {
                while (_dieMonsterIndex < _enemyPos.Length)
                {
                    // Positive entries are hidden together with their partner at 10 + index; -1
                    // and 0 entries stay visible.
                    if (_enemyPos[_dieMonsterIndex] > 0)
                    {
                        m_MonsterSymbolList[_dieMonsterIndex].gameObject.SetActive(false);
                        m_MonsterSymbolList[10 + _dieMonsterIndex].gameObject.SetActive(false);
                    }
                    _dieMonsterIndex++;
                }
            }

            // Waits for the tengu coins, or for the flag already set above when the tengu lives,
            // before adding the tengu score from key "11".
            yield return new WaitUntil(() => m_bTenguCoinShowFinish);
            m_bTenguCoinShowFinish = false;
            if (m_ProcessJsonData.fields.ContainsKey("11"))
            {
                ScoreData _tenguScore = new ScoreData();
                double _amount = m_ProcessJsonData.ToDouble("11");
                m_TenguScore.gameObject.SetActive(true);
                m_TenguScore.text = "+" + _amount.ToString("N0");
                _tenguScore.m_ScoreText = m_TenguScore;
                _tenguScore.m_dScoreValue = _amount;
                m_ScoreData.Add(_tenguScore);
            }
            ScoreShow();
            yield return new WaitForSeconds(m_ScoreMoveEndTime);

            // Non-lux rounds with enemy_pos rearrange the monster row; lux rounds, and rounds
            // without enemy_pos, finish with TenguDie.
            if (m_sHitType != "lux" && _enemyPos != null)
            {
                if (m_MonsterDieMoveEndCoroutine != null)
                    StopCoroutine(m_MonsterDieMoveEndCoroutine);
                m_MonsterDieMoveEndCoroutine = StartCoroutine(SaveMnosterMove(_enemyPos));

            }
            else
            {
                TenguDie();
                yield break;
            }
        }
        #endregion

        #region Score Move
        /// <summary>
        /// Shows the gathered score texts stacked 60 units apart, starting 80 above the bottom coin
        /// counter, and floats each up 60 while fading it out. It then adds their sum to
        /// m_dLineWinEndValue and updates the win counter. E.g. with ice 500 and fire 300, the
        /// texts start at y+80 and y+140 and the counter target grows by 800.
        /// </summary>
        private void ScoreShow()
        {
            Vector3 _textTargetPos = new Vector3(SlotGameDataEx.s_BottomCoinNumberPosV3.x, SlotGameDataEx.s_BottomCoinNumberPosV3.y + 80);
            if (m_ScoreData.Count > 0)
            {
                double _combineValue = 0;
                for (int i = 0; i < m_ScoreData.Count; i++)
                {
                    _combineValue += m_ScoreData[i].m_dScoreValue;
                }
                for (int i = 0; i < m_ScoreData.Count; i++)
                {
                    Text _item = m_ScoreData[i].m_ScoreText;
                    _item.transform.position = _textTargetPos;
                    _item.transform.DOMoveY(_textTargetPos.y + 60, m_ScoreMoveEndTime * 1.2f);
                    // Alpha goes from 1 to 0 over m_ScoreMoveEndTime while the rise takes 1.2
                    // times that, so each text is hidden before it reaches the top.
                    DOVirtual.Float(1f, 0f, m_ScoreMoveEndTime, (value) =>
                    {
                        _item.color = new Color(_item.color.r, _item.color.g, _item.color.b, value);
                    }).OnComplete(() =>
                    {
                        _item.gameObject.SetActive(false);
                    });
                    _textTargetPos.y += 60;
                }
                double _target = (m_dLineWinEndValue += _combineValue);
                // Exact double comparison: a sum equal to the free game's total win is passed with
                // 0.75 as the second argument, any other sum with 0.25.
                if (_target == G114_GameManager.Instance.FreeGameCtrl.m_dTotalWinValue)
                {
                    SlotGDK.Instance.Event_ShowWinAnimCount(G114_GameManager.Instance.FreeGameCtrl.m_dTotalWinValue, 0.75f);
                }
                else
                {
                    SlotGDK.Instance.Event_ShowWinAnimCount(_target, 0.25f);
                }
            }
            // Cleared even when empty, so each call only shows scores added since the previous
            // call.
            m_ScoreData.Clear();
        }
        #endregion

        #region Move
        /// <summary>
        /// Rearranges the monster row after deaths in timed phases, then rebuilds it from
        /// result_symbol and result_odds and ends the round. For each -1 entry, the partner at 10 +
        /// i is first lowered to monster i's Y and shrunk to zero. After the gaps close, the
        /// partners are raised and regrown.
        /// </summary>
        private IEnumerator SaveMnosterMove(short[] _enemyPos)
        {
            int _moveAmount = 0;
            int _listIndex = 0;
            bool[] _move = new bool[_enemyPos.Length];
            bool[] _remadeMonsterListPos = new bool[_enemyPos.Length];
            for (int i = 0; i < _enemyPos.Length; i++)
            {
                if (_enemyPos[i] == -1)
                {
                    m_MonsterSymbolList[10 + i].transform.DOMoveY(m_MonsterSymbolList[i].transform.position.y, m_MonsterMultipleMoveTime);
                    m_MonsterSymbolList[10 + i].transform.DOScale(0, m_MonsterMultipleMoveTime);
                }
            }
            // Waits twice the tween time, leaving a pause after the lowering finishes.
            yield return new WaitForSeconds(m_MonsterMultipleMoveTime + m_MonsterMultipleMoveTime);
            // Closes the gaps left by positive (removed) entries. _moveAmount counts runs of
            // removed neighbours, so each survivor slides left by the number of removed slots
            // before it. Trace [5,0,5,0]: monster 1 slides to slot 0's X, then monster 3 slides to
            // slot 1's X.
            for (int i = 0; i < _enemyPos.Length; i++)
            {
                if (_enemyPos[i] > 0 || _move[i])
                {
                    if (i == _enemyPos.Length - 1)
                    {
                        break;
                    }
                    else
                    {
                        int _nextIndex = i + 1;
                        if (_nextIndex < _enemyPos.Length && _enemyPos[_nextIndex] > 0)
                        {
                            _move[i + 1] = true;
                            _moveAmount++;
                        }
                        else
                        {
                            _move[i + 1] = true;
                            // The target X is read when each tween is created, before any slide
                            // advances, so it is the slot's current X.
                            m_MonsterSymbolList[i + 1].transform.DOMoveX(m_MonsterSymbolList[i - _moveAmount].transform.position.x, m_MonsterDieMoveEndTime);
                            m_MonsterSymbolList[10 + i + 1].transform.DOMoveX(m_MonsterSymbolList[i - _moveAmount].transform.position.x, m_MonsterDieMoveEndTime);
                        }
                    }
                }
            }
            yield return new WaitForSeconds(m_MonsterDieMoveEndTime + 0.5f);

            // Counts -1 entries, so the k-th one rises to the home Y of partner slot 10 + k rather
            // than its own; e.g. -1 at indices 1 and 3 send partner 11 to slot 10's Y and partner
            // 13 to slot 11's Y.
            int _textTargetPos = 0;
            for (int i = 0; i < _enemyPos.Length; i++)
            {
                if (_enemyPos[i] == -1)
                {
                    m_MonsterSymbolList[10 + i].transform.DOMoveY(m_MonsterListOriginPos[10 + _textTargetPos].y, m_MonsterMultipleMoveTime);
                    m_MonsterSymbolList[10 + i].transform.DOScale(1, m_MonsterMultipleMoveTime);
                    _textTargetPos++;
                }
            }
            yield return new WaitForSeconds(m_MonsterMultipleMoveTime + m_MonsterMultipleMoveTime);
            m_FGBurnFrame.Play("Out");
            // The free game's monster list is rebuilt from scratch from result_symbol.
            G114_GameManager.Instance.FreeGameCtrl.m_sMonsterData.Clear();
            if (m_MasterAttackData.fields.ContainsKey("result_symbol"))
            {
                var _resultSymbol = (IList)m_MasterAttackData["result_symbol"];
                // result_odds needs at least as many items as result_symbol, and result_symbol no
                // more items than enemy_pos, since both are indexed up to the symbol count.
                var _resultOdds = (IList)m_MasterAttackData["result_odds"];
                short[] _symbol = new short[_resultSymbol.Count];
                double[] _odds = new double[_resultOdds.Count];
                for (int i = 0; i < _resultSymbol.Count; i++)
                {
                    _symbol[i] = Convert.ToInt16(_resultSymbol[i]);
                    _odds[i] = Convert.ToDouble(_resultOdds[i]);
                }

                // Both arrays are reversed together so symbol and odds stay paired, in the same
                // reversed order used for enemy_pos.
                Array.Reverse(_symbol);
                Array.Reverse(_odds);
                for (int i = 0; i < _symbol.Length; i++)
                {
                    _remadeMonsterListPos[i] = true;
                    m_MonsterSymbolList[i].gameObject.SetActive(true);
                    m_MonsterSymbolList[i].transform.position = m_MonsterListOriginPos[i];
                    m_MonsterSymbolList[10 + i].gameObject.SetActive(true);
                    m_MonsterSymbolList[10 + i].transform.position = m_MonsterListOriginPos[10 + i];
                    G114_GameManager.Instance.FreeGameCtrl.m_sMonsterData.Add(_symbol[i]);
                    G114_GameManager.Instance.FreeGameCtrl.RemakeMonsterListSwitch(i, _symbol[i], _odds[i]);
                }
            }

            // Slots not refilled from result_symbol are returned home and hidden, along with their
            // partners.
            if (_remadeMonsterListPos != null)
            {
                while (_listIndex < _remadeMonsterListPos.Length)
                {
                    if (!_remadeMonsterListPos[_listIndex])
                    {
                        m_MonsterSymbolList[_listIndex].transform.position = m_MonsterListOriginPos[_listIndex];
                        m_MonsterSymbolList[_listIndex].gameObject.SetActive(false);
                        m_MonsterSymbolList[10 + _listIndex].transform.position = m_MonsterListOriginPos[10 + _listIndex];
                        m_MonsterSymbolList[10 + _listIndex].gameObject.SetActive(false);
                    }
                    _listIndex++;
                }
            }

            // Despawns every pooled overlay, effect and coin from this round before signalling the
            // end.
            m_SymbolPool.DespawnAll();
            Event_MnosterDieEnd?.Invoke();
        }
        #endregion

        #region Tengu
        /// <summary>
        /// Spawns m_CoinAmount coins at the tengu, 0.1 s apart, each flying as type "Tegun"; the
        /// last one (the 10th with the default of 10) is flagged m_endCoin.
        /// </summary>
        private IEnumerator TenguCoinShow()
        {

            int _iCurrentCoinAmount = 0;
            for (int i = 0; i < m_CoinAmount; i++)
            {
                _iCurrentCoinAmount++;
                SlotAudioManager.Instance.PlayOnce("FG_CoinAppear");
                Transform _coin = m_SymbolPool.Spawn(m_CoinPrefab, m_SymbolAnimaRoot);
                _coin.position = G114_GameManager.Instance.FreeGameCtrl.m_TenguAnima.transform.position;
                G114_CoinFlyCtrl _flyCtrl = _coin.GetComponent<G114_CoinFlyCtrl>();
                _flyCtrl.m_sMonsterType = "Tegun";
                _flyCtrl.enabled = true;
                if (_iCurrentCoinAmount >= m_CoinAmount)
                {
                    _flyCtrl.m_endCoin = true;
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Ends a lux round, or one without enemy_pos. It hides the mix-attack effect and burn
        /// frame, then after 0.5 s despawns all pooled objects and raises Event_MnosterDieEnd.
        /// </summary>
        private void TenguDie()
        {
            SlotAudioManager.Instance.PlayOnce("QM_KillBoss");
            m_MixAttackEffect.gameObject.SetActive(false);
            m_FGBurnFrame.gameObject.SetActive(false);
            DOVirtual.DelayedCall(0.5f, () =>
            {
                m_SymbolPool.DespawnAll();
                Event_MnosterDieEnd?.Invoke();
            }, false);
        }
        #endregion

        /// <summary>
        /// One score to display: the amount added to the win total and the Text that shows it.
        /// </summary>
        private class ScoreData
        {
            public double m_dScoreValue;
            public Text m_ScoreText;
        }
    }
}
