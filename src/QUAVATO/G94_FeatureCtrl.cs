/*
 * Runs the collect-to-level-up feature. Init subscribes to three G94_AwardCtrl events. Collected
 * symbols spawn particles that fly to the level bar, and rainbow-bear hits send particles to
 * symbols that then turn wild. SetFeatureData stores the level, count and rainbow-bear table that
 * those handlers read. When the bar is full, FeatureUpLevelProcess moves the level through 1, 2, 3
 * and back to 1, breaks or restores the side locks, changes the wheel size and shows the
 * next-level board before calling back. Recovery rebuilds the same visual state from a saved level
 * and count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public class G94_FeatureCtrl : MonoBehaviour 
    {
        #region Enum & Struct

        #endregion

        #region Public Member

        public int CurrentLevel 
        {
            get { return m_iLevel; }
        }
        #endregion

        #region Const

        /// <summary>
        /// The visible wheel size cycles between these bounds; Recovery shows size 5 for level 2
        /// and size 6 for level 3.
        /// </summary>
        private const int WheelMinSize = 4;
        private const int WheelMaxSize = 6;
        #endregion

        #region Private Member

        [SerializeField]
        private G94_AwardCtrl m_AwardCtrl;

        [SerializeField]
        private M3G_WheelBlockCtrl m_WheelBlockCtrl;

        [SerializeField]
        private G94_FeatureLevelBarCtrl m_LevelBarCtrl; 

        [SerializeField]
        private G94_FeatureNextLevelBoardCtrl m_NextLevelBoardCtrl;

        [SerializeField]
        private G94_BackgrandCtrl m_BGCtrl;

        [SerializeField]
        private Animator m_LevelLock_L;

        [SerializeField]
        private Animator m_LevelLock_R;

        [SerializeField]
        private PathologicalGames.SpawnPool m_ParticlePool;

        [SerializeField]
        private Transform m_FlyParticleRoot;

        [SerializeField]
        private GameObject m_CollectParticle;

        [SerializeField]
        private GameObject m_WheelEffect;

        [SerializeField]
        private Transform m_ParticleFlyIn;

        [SerializeField]
        private Transform m_ParticleFlyRelay;

        [SerializeField]
        private float m_fParticleFlyTime = 0.5f;

        [SerializeField]
        private float m_fDelayFlyTime = 0.5f;

        [SerializeField]
        private float m_fLevelUpShowTime = 2.0f;

        /// <summary>
        /// Paired by index with m_FlyingParticle: entry i is the start point of particle i. Both
        /// lists are rebuilt on each collect and cleared when the flight ends.
        /// </summary>
        private List<Vector3> m_ParticleStart;
        private List<Transform> m_FlyingParticle;

        /// <summary>
        /// Size last applied to the wheel block. ChangeWheelBlockSize compares against it, so a
        /// call with no change does nothing.
        /// </summary>
        private int m_iLastWheelSize = WheelMinSize;
        private int m_iCurrentWheelSize = WheelMinSize;

        private int m_iLevel = 1;
        private int m_iCount = 0;
        /// <summary>
        /// Highest index of the wheel array, captured in Init, which must therefore run before
        /// ChangeWheelBlockSize.
        /// </summary>
        private short m_iWheelAryLastIndex = 0;

        /// <summary>
        /// Table from the latest SetFeatureData. It is null until then, and both rainbow-bear
        /// handlers check for that.
        /// </summary>
        private Dictionary<int, short[]> m_RainbowBearBeat;
        #endregion

        #region Public Function
        /// <summary>
        /// Must run once before any award events fire; OnDestroy removes the same three handlers.
        /// </summary>
        public void Init()
        {
            m_AwardCtrl.Event_SymbolCollect += FlyCollectParticle;
            m_AwardCtrl.Event_FlyWildBeatCheck += CheckRainbowBear;
            m_AwardCtrl.Event_FlyWildBeat += BeatRainbowBear;
            m_iWheelAryLastIndex = (short)(m_WheelBlockCtrl.m_WheelAry.Length - 1);

            m_LevelBarCtrl.Init();
            m_NextLevelBoardCtrl.Init();
        }

        private void OnDestroy()
        {
            m_AwardCtrl.Event_SymbolCollect -= FlyCollectParticle;
            m_AwardCtrl.Event_FlyWildBeatCheck -= CheckRainbowBear;
            m_AwardCtrl.Event_FlyWildBeat -= BeatRainbowBear;
            // Drops any level-up callback still held by the board.
            m_NextLevelBoardCtrl.Event_Close = null;
        }

        /// <summary>
        /// Applies a saved level and count without level-up animations. Levels 2 and 3 set the
        /// wheel size here; level 1 keeps the size the field already holds.
        /// </summary>
        public void Recovery(int _level , int _count)
        {
            m_iCount = _count;
            m_iLevel = _level;
            m_LevelBarCtrl.Recovery(m_iCount, m_iLevel);
            // The board index is the level minus one, so level 1 opens board 0.
            m_NextLevelBoardCtrl.OpenBoard(_level - 1);

            switch (m_iLevel)
            {
                case 2:
                    {
                        m_LevelLock_R.Play("Unlock");
                        m_iCurrentWheelSize = 5;
                        break;
                    }
                case 3:
                    {
                        m_LevelLock_L.Play("Unlock");
                        m_LevelLock_R.Play("Unlock");

                       m_BGCtrl.ActiveBGShiny(true);
                        m_iCurrentWheelSize = 6;
                        break;
                    }
                default:
                    break;
            }
            ChangeWheelBlockSize();
        }
        
        /// <summary>
        /// Only stores data. The level bar is updated later, when the collect particles land and
        /// read m_iCount and m_iLevel.
        /// </summary>
        public void SetFeatureData(G94_FeatureData _data)
        {
            m_iCount = _data.FeatureCount;
            m_iLevel = _data.FeatureLevel;
            m_RainbowBearBeat = _data.RainbowBear;
            m_AwardCtrl.SetWildPos(_data.WildPos);
        }

        /// <summary>
        /// _finish runs at once when the bar is not full. Otherwise it runs after the board for the
        /// new level closes, or at once if that board does not open.
        /// </summary>
        public void FeatureUpLevelProcess(Action _finish)
        {
            if (m_LevelBarCtrl.CheckLevelUp(m_iLevel))
            {
                // Steps the size 4→5→6 and wraps 6→4; for example, 6+1=7 exceeds 6, so the size
                // becomes 4. The new size reaches the wheel only when ChangeWheelBlockSize is
                // called.
                m_iCurrentWheelSize = ((m_iCurrentWheelSize + 1) > 6) ? 4 : (m_iCurrentWheelSize + 1);
                switch (m_iLevel)
                {
                    case 1:
                        {
                            m_WheelEffect.SetActive(true);
                            if (SlotAudioManager.Instance != null)
                            {
                                SlotAudioManager.Instance.PlayOnce("rainbow_wheel_effect");
                            }
                            // The lock-break sound and animation wait one second after the wheel
                            // effect starts. The false argument makes the delay follow scaled
                            // time.
                            DOVirtual.DelayedCall(1.0f , delegate()
                            {
                                if (SlotAudioManager.Instance != null)
                                {
                                    SlotAudioManager.Instance.PlayOnce("brake_wall");
                                }
                                m_LevelLock_R.Play("BreakLock");
                            }, false);
                            m_iLevel = 2;
                            break;
                        }
                    case 2:
                        {
                            m_BGCtrl.ActiveBGShiny(true);
                            m_WheelEffect.SetActive(true);
                            if (SlotAudioManager.Instance != null)
                            {
                                SlotAudioManager.Instance.PlayOnce("rainbow_wheel_effect");
                            }
                            DOVirtual.DelayedCall(1.0f, delegate ()
                             { 
                                 if (SlotAudioManager.Instance != null)
                                 {
                                     SlotAudioManager.Instance.PlayOnce("brake_wall");
                                 } 
                                 m_LevelLock_L.Play("BreakLock"); }, false);
                            m_iLevel = 3;
                            break;
                        }
                    // Level 3 wraps back to 1, shows both locks again and turns off the background
                    // shine.
                    case 3:
                        {
                            if (SlotAudioManager.Instance != null)
                            {
                                SlotAudioManager.Instance.PlayOnce("show_wall");
                            }
                            m_LevelLock_L.Play("ShowLock");
                            m_LevelLock_R.Play("ShowLock");
                            m_BGCtrl.ActiveBGShiny(false);

                            m_iLevel = 1;
                            break;
                        }
                    default:
                        {
                            if (_finish != null)
                            {
                                _finish();
                            }
                            return;
                        }
                }
                // CheckLevelUp has already zeroed the bar's own count; this keeps the local copy
                // in step.
                m_iCount = 0;
                DOVirtual.DelayedCall(m_fLevelUpShowTime, delegate()
                    {
                        // Installed before the board opens and removes itself when it runs, so a
                        // later board close does not repeat this level-up's callback.
                        m_NextLevelBoardCtrl.Event_Close = delegate()
                        {
                            m_NextLevelBoardCtrl.Event_Close = null;
                            if (_finish != null)
                            {
                                _finish();
                            }
                        };
                        // OpenBoard returns false when there is no board for the index or the
                        // player opted out of it. In that case the handler is removed and the
                        // callback runs at once.
                        if (!m_NextLevelBoardCtrl.OpenBoard(m_iLevel - 1))
                        {
                            m_NextLevelBoardCtrl.Event_Close = null;
                            if (_finish != null)
                            {
                                _finish();
                            }
                        }
                    }, false);
            }
            else if(_finish != null)
            {
                _finish();
            }
        }

        public void MoveBar(bool _bUp , bool _rightNow = false)
        {
            m_LevelBarCtrl.MoveBarHeight(_bUp , _rightNow);
        }

        /// <summary>
        /// Applies m_iCurrentWheelSize to the wheel block only when it differs from the last
        /// applied size. Size 6 passes 0 and the last index as the first two arguments, size 5
        /// passes 1 and the last index, and any other size passes 1 and one below the last index.
        /// The fourth argument is 0, 1 or 2 in those three cases.
        /// </summary>
        public void ChangeWheelBlockSize()
        {
            if (m_iCurrentWheelSize != m_iLastWheelSize)
            {
                m_iLastWheelSize = m_iCurrentWheelSize;
                switch (m_iCurrentWheelSize)
                {
                    case 6:
                        {
                            m_WheelBlockCtrl.SetWheelVsblSize(0 , m_iWheelAryLastIndex , -1 ,0);
                            break;
                        }
                    case 5:
                        {
                            m_WheelBlockCtrl.SetWheelVsblSize(1, m_iWheelAryLastIndex, -1, 1);
                            break;
                        }
                    default:
                        {
                            m_WheelBlockCtrl.SetWheelVsblSize(1, (short)(m_iWheelAryLastIndex - 1), -1, 2);
                            break;
                        }
                }
            }
        }

        public void StopWheelEffect()
        {
            if(m_WheelEffect.activeSelf)
            {
                m_WheelEffect.SetActive(false);
            }
        }
        #endregion

        #region Private Function

        /// <summary>
        /// Spawns one particle for each cell with a positive value in _pos, placed on that visible
        /// symbol. After m_fDelayFlyTime it moves all of them together along a quadratic Bezier
        /// through the relay point to the fly-in point.
        /// </summary>
        private void FlyCollectParticle(short[][] _pos)
        {
            // Removes particles left from an earlier flight, so the pool holds only this batch.
            m_ParticlePool.DespawnAll();
            m_ParticleStart = new List<Vector3>();
            m_FlyingParticle = new List<Transform>();
            for (int i = 0; i < _pos.Length; i++)
            {
                for (int j = 0; j < _pos[i].Length; j++)
                {
                    if (_pos[i][j] > 0)
                    {
                        m_ParticleStart.Add(m_WheelBlockCtrl.GetVsblSymbol(i, j).transform.position);
                        Transform tObj = m_ParticlePool.Spawn(m_CollectParticle, m_FlyParticleRoot);
                        // Disabled while being repositioned, then re-enabled at its start point.
                        tObj.gameObject.SetActive(false);
                        tObj.position = m_ParticleStart[m_ParticleStart.Count - 1];
                        tObj.gameObject.SetActive(true);
                        m_FlyingParticle.Add(tObj);
                    }
                }
            }
            DOVirtual.DelayedCall(m_fDelayFlyTime, delegate ()
            {
                if (SlotAudioManager.Instance != null)
                    SlotAudioManager.Instance.PlayOnce("collect_fly");
                DOVirtual.Float(0.0f, 1.0f, m_fParticleFlyTime, (float value) =>
                {
                    for (int i = 0; i < m_FlyingParticle.Count; i++)
                    {
                        m_FlyingParticle[i].position = SlotBaseFunc.SquareBezier(value,
                        m_ParticleStart[i],
                        m_ParticleFlyRelay.position,
                        m_ParticleFlyIn.position);
                    }
                }).OnComplete(delegate()
                {
                    // Once the particles land, the bar shows the count and level that
                    // SetFeatureData stored.
                    m_LevelBarCtrl.Collect(m_iCount, m_iLevel);
                    m_ParticleStart.Clear();
                    m_FlyingParticle.Clear();
                });
            }, false);
        }

        private bool CheckRainbowBear(int _index)
        {
            return m_RainbowBearBeat != null && m_RainbowBearBeat.ContainsKey(_index);
        }

        /// <summary>
        /// For each position i in the table entry with a positive value, spawns a particle at
        /// _start. After the delay it moves the particle in a straight line to the top symbol at i,
        /// which then changes to wild.
        /// </summary>
        private void BeatRainbowBear(int _index , Vector3 _start)
        {
            if (m_RainbowBearBeat != null && m_RainbowBearBeat.ContainsKey(_index))
            {
                // Shared by every completion closure created in this call, so only the first
                // landing plays the sound.
                bool _canSound = true;
                m_ParticlePool.DespawnAll();
                for (int i = 0; i < m_RainbowBearBeat[_index].Length; i++)
                {
                    if (m_RainbowBearBeat[_index][i] > 0)
                    {
                        Transform _obj = m_ParticlePool.Spawn(m_CollectParticle, m_FlyParticleRoot);
                        _obj.gameObject.SetActive(false);
                        _obj.position = _start;
                        _obj.gameObject.SetActive(true);
                        // Captured per iteration, so each closure converts its own symbol.
                        G94_Symbol _symbol = (G94_Symbol)m_WheelBlockCtrl.GetTopSymbol(i, 0, true);
                        Vector3 _delta = _symbol.transform.position - _start;
                        DOVirtual.DelayedCall(m_fDelayFlyTime, delegate ()
                        {
                            DOVirtual.Float(0.0f, 1.0f, m_fParticleFlyTime, (float value) => 
                            {
                                _obj.position = _start + value * _delta;
                            }).OnComplete(delegate() 
                            {
                                if (SlotAudioManager.Instance != null && _canSound)
                                {
                                    _canSound = false;
                                    SlotAudioManager.Instance.PlayOnce("beat_wild");
                                }
                                _symbol.ChangeToWild();
                            });
                        },false);
                    }
                }
            }
        }
        #endregion
    }
}
