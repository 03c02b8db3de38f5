/*
 * Records which reel cells hold each enemy symbol id from 10 to 14, then runs the enemies' flights
 * toward the monkey. Init builds the lookup, and SetMoveData fills it from each result.
 * CheckHadFightSymbol takes the next cell for an id and sets m_TargetMoveSymbol, which MoveEnemy
 * and ShowMonkeyFight then act on. ShowAllLoopWait and SetClear start or hide the effects on every
 * recorded cell. Flying copies and their trailing shadows come from a SpawnPool and go back to it
 * through despawn callbacks, or all at once on destroy.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
    public class G60_SpecialSymFightCtrl : MonoBehaviour
    {
        [SerializeField] GameObject m_MainRoot;

        [SerializeField] G60_SymbolCtrl m_SymbolCtrl;

        [SerializeField] SpawnPool m_SymbolSpawnPool;
        [SerializeField] GameObject m_SymbolSpawnRoot;
        [SerializeField] GameObject m_FightSymbolPrefabs;

        /// <summary>
        /// Maps each id string to (column, row) cells stored as Vector2 and cast back to int when
        /// used.
        /// </summary>
        Dictionary<string, DynamicList<Vector2>> m_MoveSymbolDict = default;
        /// <summary>
        /// Current flying enemy; MoveEnemy and ShowMonkeyFight do nothing while it is null.
        /// </summary>
        G60_SpecialSymbol m_TargetMoveSymbol = default;

        /// <summary>
        /// Seconds per world unit of flight distance.
        /// </summary>
        public float m_EnemyFlyTimePerFrame = 0.4f;

        void OnDestroy()
        {
            m_TargetMoveSymbol = null;
            m_SymbolSpawnPool.DespawnAll();
        }

        public void Init()
        {
            // Must run before the other methods, which index the ids "10"–"14" directly.
            m_MoveSymbolDict = new Dictionary<string, DynamicList<Vector2>>();

            m_MoveSymbolDict.Add("10", new DynamicList<Vector2>());
            m_MoveSymbolDict.Add("11", new DynamicList<Vector2>());
            m_MoveSymbolDict.Add("12", new DynamicList<Vector2>());
            m_MoveSymbolDict.Add("13", new DynamicList<Vector2>());
            m_MoveSymbolDict.Add("14", new DynamicList<Vector2>());
        }

        public void SetMoveData(JSON JsonData)
        {
            // Clears the previous result so its cells do not carry over.
            ClearData();

            // Expects keys "0"–"4", each with at least three values; i is the column and j the
            // row. For example, "2" = [0,12,11] adds (2,1) under "12" and (2,2) under "11". Zeros
            // and ids without a key are skipped.
            if (JsonData.fields.Count > 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    short[] targetJsonAry = JsonData.ToArray<short>(i + "");

                    for (int j = 0; j < 3; j++)
                    {
                        if (targetJsonAry[j] > 0)
                        {
                            var symIndex = targetJsonAry[j].ToString();
                            if (m_MoveSymbolDict.ContainsKey(symIndex))
                            {
                                m_MoveSymbolDict[symIndex].Add(new Vector2(i, j));
                            }
                        }
                    }
                }
            }
        }

        public void SetClear()
        {
            // Loops over ids 10 to 14, the same keys that Init creates.
            for (int symIndex = 10; symIndex < 15; symIndex++)
            {
                var symId = symIndex.ToString();
                var targetSymList = m_MoveSymbolDict[symId];

                for (int i = 0, len = targetSymList.Count; i < len; ++i)
                {
                    var targetSymbol = targetSymList[i];
                    m_SymbolCtrl.HideAnimaPrefab((int)targetSymbol.x, (int)targetSymbol.y);
                }
            }
        }

        public void ShowAllLoopWait()
        {
            for (int i = 10; i < 15; i++)
            {
                var symId = i.ToString();

                var targetSymList = m_MoveSymbolDict[symId];

                for (int j = 0, len = targetSymList.Count; j < len; ++j)
                {
                    var targetSymbol = targetSymList[j];

                    // When the cell has no effect object, one is created, passing the row plus
                    // one.
                    var effectTransform = m_SymbolCtrl.GetTargetSymbolEffectTform((int)targetSymbol.x, (int)targetSymbol.y);
                    
                    if (effectTransform == null)
                    {
                        #region All set = manual & auto
                        Debug.Log("<color='red'>(KILL) ShowAllLoopWait() ! " + targetSymbol + " is NULL CHILD!</color>", Debug.PrintLevel.all);

                        effectTransform = m_SymbolCtrl.CreateAniObject((int)targetSymbol.x, (int)targetSymbol.y + 1);
                        #endregion
                    }
                    else
                    {
                        Debug.Log("<color='red'>(KILL) ShowAllLoopWait() ! " + targetSymbol + " (" + i + ") is EXIST!</color>", Debug.PrintLevel.all);
                    }

                    // The effect object must carry G60_SpecialSymbol.
                    var enemySym = effectTransform.GetComponent<G60_SpecialSymbol>();
                    
                    effectTransform.gameObject.SetActive(true);

                    enemySym.ShowLoopEffect();
                }
            }
        }

        private bool _bTemp = false; 

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                _bTemp = true;
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                for (int i = 0; i < 300; i++)
                {
                    Debug.Log(i, Debug.PrintLevel.all);
                }
            }
        }

        public bool CheckHadFightSymbol(int EnemySymID)
        {
            var symId = EnemySymID.ToString();

            // Cells are taken in column-then-row order, the order in which SetMoveData added them.
            var targetList = m_MoveSymbolDict[symId];

            if (targetList.Count > 0)
            {
                var targetPos = targetList[0];

                var effectTransform = m_SymbolCtrl.GetTargetSymbolEffectTform((int)targetPos.x, (int)targetPos.y);
                
                if(effectTransform != null)
                {
                    // For ids above 10, the cell's animation is hidden and a pooled copy flies in
                    // its place, at the same world position and showing this id. Id 10 flies the
                    // cell's own object.
                    if(EnemySymID > 10)
                    {
                        m_SymbolCtrl.HideAnimaPrefab((int)targetPos.x, (int)targetPos.y);
                        var fightSym = m_SymbolSpawnPool.Spawn(m_FightSymbolPrefabs, m_SymbolSpawnRoot.transform);
                        fightSym.transform.localScale = new Vector3(1, 1, 1);
                        fightSym.transform.position = effectTransform.transform.position;
                        m_TargetMoveSymbol = fightSym.GetComponent<G60_SpecialSymbol>();
                        m_TargetMoveSymbol.SetSprite(EnemySymID);
                        m_TargetMoveSymbol.SetMainStatus();
                        m_TargetMoveSymbol.ShowLoopEffect();
                    }
                    else
                    {
                        m_TargetMoveSymbol = effectTransform.GetComponent<G60_SpecialSymbol>();                        
                    }
                    
                    // Each success consumes one cell. When the cell has no effect object, the
                    // entry stays and the result is false.
                    targetList.RemoveAt(0);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the flight duration, or 0 when there is no target. Time.fixedDeltaTime is used
        /// as the start delay.
        /// </summary>
        public float MoveEnemy(Vector3 WorldPos, float IconWidth, Action MoveFinished)
        {
            if (m_TargetMoveSymbol != null)
            {
                var targetMovePerTime = m_TargetMoveSymbol.ShowMoveEffect(
                    m_EnemyFlyTimePerFrame,
                    Time.fixedDeltaTime,
                    WorldPos,                                                // MonkeyKing's position
                    IconWidth,                                               // Enemy's icon width
                    m_MainRoot.transform.localScale.x,
                    OnCreateShadowEvent,
                    (G60_SpecialSymbol EnemySym) =>
                    {
                        MoveFinished();
                    },
                    (Transform Tsform) => 
                    {
                        m_SymbolSpawnPool.Despawn(Tsform);
                    }
                );               

                return targetMovePerTime;
            }

            return 0;            
        }

        public void ShowMonkeyFight()
        {
            if(m_TargetMoveSymbol != null)
            {
                m_TargetMoveSymbol.ShowFightEffect();
            }
        }

        void ClearData()
        {
            m_MoveSymbolDict["10"].Clear();
            m_MoveSymbolDict["11"].Clear();
            m_MoveSymbolDict["12"].Clear();
            m_MoveSymbolDict["13"].Clear();
            m_MoveSymbolDict["14"].Clear();
        }

        void OnCreateShadowEvent(G60_SpecialSymbol EnemySym)
        {
            // Each shadow is another pooled copy with the enemy's current position, scale and
            // sprite, and it returns itself to the pool once its disappear animation ends.
            var shadowObj = m_SymbolSpawnPool.Spawn(m_FightSymbolPrefabs, m_SymbolSpawnRoot.transform);
            shadowObj.transform.localScale = EnemySym.transform.localScale;
            shadowObj.transform.position = EnemySym.transform.position;
            var shadowSym = shadowObj.GetComponent<G60_SpecialSymbol>();
            shadowSym.SetSprite(EnemySym.SymbolID);
            shadowSym.SetShadowStatus((Transform tr) => 
            {
                m_SymbolSpawnPool.Despawn(tr);
            });            
        }
    }
}
