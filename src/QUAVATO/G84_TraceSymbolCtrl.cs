/*
 * Keeps feature-wild trace effects over symbols with id 4 on wheels 1 to 5 while those wheels
 * spin, so each marker stays on its moving symbol. Every wheel has a list of trace controllers,
 * each tagged with a symbol index. Symbol changes retag or spawn them, and rotation moves them
 * down by the wheel speed. The bounce at stop tweens them onto their symbols, and the final stop
 * either hands them to G84_SymbolShowCtrl or despawns them. Every handler does nothing while the
 * game manager reports the free game opening.
 */
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using System.Collections;

namespace QUAVATO
{
    public class G84_TraceSymbolCtrl : MonoBehaviour
    {
        [SerializeField]
        private G84_WheelEx[] m_WheelAry;
        [SerializeField]
        private GameObject m_FeatureWildTracePrefabs;
        [SerializeField]
        private float m_DeadY = -400.0f;
        [SerializeField]
        private Transform m_SpawnRoot;
        [SerializeField]
        private SpawnPool m_Pool;

        private DynamicList<G84_AnimSymCtrl>[] m_TraceSymbolAry = null;
        private Vector3 m_OneScale = Vector3.one;

        private WaitForSeconds m_WaitForEffectStopped = new WaitForSeconds(0.5f);



        private void Awake()
        {
            // Six slots indexed by wheel; only slots 1 to 5 are wired and filled, and slot 0 stays
            // null.
            m_TraceSymbolAry = new DynamicList<G84_AnimSymCtrl>[6];

            for (int i = 1; i < 6; i++)
            {
                m_WheelAry[i].Event_SymbolChanged += OnWheelChangeSymbol;
                m_WheelAry[i].Event_WheelStopped += OnWheelStopped;
                m_WheelAry[i].Event_RotationMove += OnRotateMove;
                m_WheelAry[i].Event_WheelBreakAndBound += OnBreakAndBound;
                m_TraceSymbolAry[i] = new DynamicList<G84_AnimSymCtrl>();
            }
        }

        private void OnDestroy()
        {
            for (int i = 1; i < 6; i++)
            {
                m_WheelAry[i].Event_SymbolChanged -= OnWheelChangeSymbol;
                m_WheelAry[i].Event_WheelStopped -= OnWheelStopped;
                m_WheelAry[i].Event_RotationMove -= OnRotateMove;
                m_WheelAry[i].Event_WheelBreakAndBound -= OnBreakAndBound;
                m_TraceSymbolAry[i] = null;
            }

            m_TraceSymbolAry = null;
            DOTween.Kill("G84");
        }


        private void SpawnFeatureWildSymbol(int WheelIndex, int SymbolIndex, Vector3 pos)
        {
            var child = m_Pool.Spawn(m_FeatureWildTracePrefabs, m_SpawnRoot);
            child.localScale = m_OneScale;
            child.position = pos;
            child.gameObject.SetActive(true);

            var traceCtrl = child.GetComponent<G84_AnimSymCtrl>();
            // The symbol index tag is what later handlers use to find this effect again.
            traceCtrl.SetSymbolIndex(SymbolIndex);

            m_TraceSymbolAry[WheelIndex].Add(traceCtrl);
        }

        private IEnumerator DoWaitForStoppedAndRemove(G84_AnimSymCtrl Ctrl)
        {
            // The 0.5 s wait lets the effect play out before its object goes back to the pool.
            yield return m_WaitForEffectStopped;

            m_Pool.Despawn(Ctrl.transform);
        }

        private void BreakAndBound(int WheelIndex, int SymbolIndex, UGUI_SymbolEx Sym)
        {
            var target = m_TraceSymbolAry[WheelIndex].Find(o => o.GetSymbolIndex == SymbolIndex);

            if (target != null)
            {
                // The tween's value is ignored; the tween only serves as a per-frame callback for
                // the bounce duration, copying the symbol's position each frame so the effect
                // follows the bounce.
                DOVirtual.Float(0.0f, 1.0f, m_WheelAry[WheelIndex].NowRotateInfo.BreakAndBoundTime, (float value) =>
                {
                    target.transform.position = Sym.transform.position;
                }).SetEase(Ease.OutQuart).SetId("G84");
            }
        }


        private void OnWheelChangeSymbol(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            if (G84_GameManager.Instance.IsFreeGameOpening)
                return;

            int startIndex = 0;

            // An id-4 symbol entering at the top slot gets a fresh effect tagged 0, and the count
            // check below skips past it.
            if (SymbolAry[0].m_SymbolInfo.SymbolID == 4)
            {
                SpawnFeatureWildSymbol(WheelIndex, 0, SymbolAry[0].transform.position);
                startIndex = 1;
            }

            // Effects are walked down one slot only when some existed before this change, not
            // counting one just spawned at slot 0.
            if (m_TraceSymbolAry[WheelIndex].Count > startIndex) // 有兌換到的圖示
            {
                int lastIndex = -1;

                for (int i = 1; i < 6; i++)
                {
                    if (SymbolAry[i].m_SymbolInfo.SymbolID == 4)
                    {
                        // The effect tagged i - 1 is the one that sat one slot higher before the
                        // shift; for example, an effect tagged 2 is retagged 3 and moved onto
                        // symbol 3.
                        lastIndex = m_TraceSymbolAry[WheelIndex].FindIndex(o => o.GetSymbolIndex == i - 1);

                        if (lastIndex > -1)
                        {
                            m_TraceSymbolAry[WheelIndex][lastIndex].SetSymbolIndex(i);
                            m_TraceSymbolAry[WheelIndex][lastIndex].transform.position = SymbolAry[i].transform.position;
                        }
                        else if (i < 5) // Scatter 不需再追蹤 
                        {
                            SpawnFeatureWildSymbol(WheelIndex, i, SymbolAry[0].transform.position);
                        }
                    }
                }
            }
        }


        private void OnRotateMove(int WheelIndex, float Speed)
        {
            if (G84_GameManager.Instance.IsFreeGameOpening)
                return;

            DynamicList<G84_AnimSymCtrl> symAry = m_TraceSymbolAry[WheelIndex];

            for (int i = 0, size = symAry.Count; i < size; i++)
            {
                symAry[i].transform.localPosition += new Vector3(0.0f, -Speed);

                // Effects scrolled below m_DeadY leave the list at once and are despawned after a
                // delay.
                if (symAry[i].transform.localPosition.y < m_DeadY)
                {
                    StartCoroutine(DoWaitForStoppedAndRemove(symAry[i]));
                    // Decrementing i and size after RemoveAt keeps the loop on the element that
                    // slid into the freed slot.
                    symAry.RemoveAt(i);
                    i--;
                    size--;
                }
            }
        }


        private void OnBreakAndBound(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            if (G84_GameManager.Instance.IsFreeGameOpening)
                return;

            // Every id-4 cell, slots 0 to 5, has its matching effect tweened onto it.
            for (int i = 0; i < 6; i++)
            {
                if (SymbolAry[i].m_SymbolInfo.SymbolID == 4)
                {
                    BreakAndBound(WheelIndex, i, SymbolAry[i]);
                }
            }
        }

        private void OnWheelStopped(int WheelIndex, UGUI_SymbolEx[] SymbolAry)
        {
            if (G84_GameManager.Instance.IsFreeGameOpening)
                return;

            DynamicList<G84_AnimSymCtrl> symAry = m_TraceSymbolAry[WheelIndex];

            while (symAry.Count > 0)
            {
                var symCtrl = symAry.Pop();

                // Effects resting on slots 1 to 4 stay on as that cell's stop animation; those
                // tagged 0 or 5 are despawned after the delay.
                if (symCtrl.GetSymbolIndex > 0 && symCtrl.GetSymbolIndex < 5)
                {
                    symCtrl.transform.position = SymbolAry[symCtrl.GetSymbolIndex].transform.position;
                    symCtrl.PlayStop();
                    G84_GameManager.Instance.SymbolShowCtrl.SetStopAnim(symCtrl, WheelIndex, symCtrl.GetSymbolIndex);
                }
                else
                {
                    StartCoroutine(DoWaitForStoppedAndRemove(symCtrl));
                }
            }
        }
    }
}
