/*
 * Replaces chosen symbols' sprites with pooled prefab instances and puts the sprites back when the
 * symbol changes. When BigRectSymbolParserEx raises ShowBigRectSymbol, ShowSymbol looks the symbol
 * ID up in the settings. It hides the sprite, spawns the prefab as a child of the symbol and
 * records the pair in a dictionary. Each wheel's Event_SymbolChanged calls RecoverPrefab, which
 * re-enables the sprite and returns that instance to the pool. Reset returns every recorded
 * instance at once.
 */
using System.Collections.Generic;
using QUAVATO.SlotGameEx;

namespace QUAVATO
{
    public class G70_FeverGameTurnSymbolIntoPrefabManager : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField]
        WheelBlockControllerEx m_WheelBlockControllerEx;
        [UnityEngine.SerializeField]
        BigRectSymbolParserEx m_BigRectSymbolParserEx;
        [UnityEngine.SerializeField]
        PathologicalGames.SpawnPool m_SpawnPool;
        [UnityEngine.SerializeField]
        G70_TurnSymbolIntoPrefabSetting m_TurnSymbolIntoPrefabSetting;

        /// <summary>
        /// Holds the one instance spawned for each symbol; both RecoverPrefab and Reset despawn
        /// only what is recorded here.
        /// </summary>
        Dictionary<SymbolEx, UnityEngine.Transform> m_TurnSymbolIntoPrefabRecordDic = new Dictionary<SymbolEx, UnityEngine.Transform>();

        void Awake()
        {
            Init();
            m_BigRectSymbolParserEx.ShowBigRectSymbol += ShowSymbol;
        }

        void OnDestroy()
        {
            m_BigRectSymbolParserEx.ShowBigRectSymbol -= ShowSymbol;
            if (m_WheelBlockControllerEx != null)
            {
                for (int WheelIndex = 0; WheelIndex < m_WheelBlockControllerEx.WheelAry.Length; WheelIndex++)
                {
                    m_WheelBlockControllerEx.WheelAry[WheelIndex].Event_SymbolChanged -= RecoverPrefab;
                }
            }
            m_WheelBlockControllerEx = null;
            m_BigRectSymbolParserEx = null;
            m_SpawnPool = null;
            m_TurnSymbolIntoPrefabSetting = null;
            m_TurnSymbolIntoPrefabRecordDic.Clear();
        }

        /// <summary>
        /// Values are copied to an array, and each instance is moved under the pool's transform and
        /// despawned before the dictionary is cleared. Unlike RecoverPrefab, this does not change
        /// the symbols' sprite state.
        /// </summary>
        public void Reset()
        {
            UnityEngine.Transform[] TurnSymbolIntoPrefabAry = new UnityEngine.Transform[m_TurnSymbolIntoPrefabRecordDic.Count];
            m_TurnSymbolIntoPrefabRecordDic.Values.CopyTo(TurnSymbolIntoPrefabAry, 0);
            for (int ArrIndex = 0; ArrIndex < TurnSymbolIntoPrefabAry.Length; ArrIndex++)
            {
                TurnSymbolIntoPrefabAry[ArrIndex].SetParent(m_SpawnPool.transform);
                m_SpawnPool.Despawn(TurnSymbolIntoPrefabAry[ArrIndex]);
            }
            TurnSymbolIntoPrefabAry = null;
            m_TurnSymbolIntoPrefabRecordDic.Clear();
        }

        void Init()
        {
            if (m_WheelBlockControllerEx != null)
            {
                for (int WheelIndex = 0; WheelIndex < m_WheelBlockControllerEx.WheelAry.Length; WheelIndex++)
                {
                    m_WheelBlockControllerEx.WheelAry[WheelIndex].Event_SymbolChanged += RecoverPrefab;
                }
            }
        }

        /// <summary>
        /// Symbols with no recorded instance are ignored; this runs on every symbol change of every
        /// wheel.
        /// </summary>
        void RecoverPrefab(int _iWheelIndex, int _iSymbolIndex, SymbolEx _SymbolEx)
        {
            if (m_TurnSymbolIntoPrefabRecordDic.ContainsKey(_SymbolEx))
            {
                _SymbolEx.SetSpriteEnable(true);
                // Reparenting before Despawn takes the instance out of the symbol's hierarchy, so
                // it no longer moves with the symbol while pooled.
                m_TurnSymbolIntoPrefabRecordDic[_SymbolEx].SetParent(m_SpawnPool.transform);
                m_SpawnPool.Despawn(m_TurnSymbolIntoPrefabRecordDic[_SymbolEx]);
                m_TurnSymbolIntoPrefabRecordDic.Remove(_SymbolEx);
            }
        }

        void ShowSymbol(SymbolEx _SymbolEx)
        {
            G70_TurnSymbolIntoPrefabSetting.TurnSymbolIntoPrefabData TurnSymbolIntoPrefabData = m_TurnSymbolIntoPrefabSetting.m_TurnSymbolIntoPrefabData.Find(
                (_SearchTurnSymbolIntoPrefabData) =>
                {
                    return _SearchTurnSymbolIntoPrefabData.m_iSymbolId == _SymbolEx.SymbolInfo.SymbolID;
                });

            if (TurnSymbolIntoPrefabData != null)
            {
                // Dictionary.Add throws if the symbol already has a recorded instance, so a symbol
                // must pass through RecoverPrefab or Reset before it is shown again.
                _SymbolEx.SetSpriteEnable(false);
                UnityEngine.Transform tf = m_SpawnPool.Spawn(TurnSymbolIntoPrefabData.m_Prefab, _SymbolEx.transform);
                // Zero local position and unit scale place the instance over the symbol whatever
                // transform the pooled object had before.
                tf.localPosition = UnityEngine.Vector3.zero;
                tf.localScale = UnityEngine.Vector3.one;
                m_TurnSymbolIntoPrefabRecordDic.Add(_SymbolEx, tf);
            }
        }
    }
}
