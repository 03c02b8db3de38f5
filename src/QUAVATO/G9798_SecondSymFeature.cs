/*
 * Runs a bonus step that swaps chosen reel symbols for new ones. For each JSON record, giving
 * wheel x, slot y and new symbol id sym, it spawns a pooled small object at that symbol, carrying
 * the score text shown there, then clears the score and hides the symbol. The first spawned object
 * alone gets the callbacks that set the two flags, so the coroutine's two waits follow that
 * object's animation. Once the first flag is set, each symbol reappears as its new id and fades
 * in. Once the second is set, IsPlaying is cleared and the optional callback runs. The spawned
 * objects stay until the wheel controller next raises Event_PrepareSpin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PathologicalGames;

namespace QUAVATO
{
    /// <summary>
    ///G9798_SecondSymFeature
    ///
    ///2020 03 / 06
    /// </summary>
    public class G9798_SecondSymFeature : FeatureRemoteEx
    {
        [SerializeField]
        private GameObject m_FeatureSmallSymPrefabs;
        [SerializeField]
        SpawnPool m_Pool;

        /// <summary>
        /// Set by OnNeedShowSecondSym, which only the first spawned object calls. ShowFeature
        /// resets it so each run waits again.
        /// </summary>
        private bool m_IsNeedShowImage;

        private bool m_IsAnimComplete;

        /// <summary>
        /// Built on first use and reused by later runs. It polls CheckAnimComplete, which
        /// OnAnimComplete makes true.
        /// </summary>
        WaitUntil m_WaitUntilAnimComplete;

        WaitUntil m_WaitUntilNeedShowSecondSym;

        /// <summary>
        /// One shared instance gives the 0.25 second pause before any object is spawned.
        /// </summary>
        WaitForSeconds m_WaitForDelayShow = new WaitForSeconds(0.25f);

        private void OnDestroy()
        {
            StopAllCoroutines();
            // Removes the handler so the wheel controller's event no longer calls into this
            // destroyed component.
            G9798_FeatureCenter.Instance.WheelCtrl.Event_PrepareSpin -= OnNextSpin;
            m_WaitUntilNeedShowSecondSym = null;
            m_WaitUntilAnimComplete = null;
        }

        /// <summary>
        /// ***提供的外部接口***
        /// 接收 GameControler 傳回的 紅利 Feature 型態. 開始執行表演動畫。
        /// </summary>
        public override bool PlayFeature(SlotGameEx.FeatureData DataArg, List<short[]> ResultAry)
        {
            IsPlaying = true;
            m_Data = DataArg;
            ShowFeature(DataArg.Value as List<object>);
            return true; //表演中需要等待,return false,否則return true
        }

        public void ShowFeature(List<object> ObjList, Action CallBackFunc = null)
        {
            IsPlaying = true;
            m_IsNeedShowImage = false;
            m_IsAnimComplete = false;
            StartCoroutine(DoShowSecondSym(ObjList, CallBackFunc));
            // Removing before adding leaves one subscription, even if ShowFeature is called
            // several times before a spin.
            G9798_FeatureCenter.Instance.WheelCtrl.Event_PrepareSpin -= OnNextSpin;
            G9798_FeatureCenter.Instance.WheelCtrl.Event_PrepareSpin += OnNextSpin;
        }

        IEnumerator DoShowSecondSym(List<object> ObjList, Action CallBackFunc)
        {
            yield return m_WaitForDelayShow;

            int i = 0;
            //短線 feature 消失. 
            int count = ObjList.Count;

            int WheelIndex = 0;
            int SymIndex = 0;
            short SymID = 0;
            
            JSON _json;
            for (i = 0; i < count; i++)
            {
                _json = ObjList[i] as JSON;
                WheelIndex = _json.ToInt("x");
                SymIndex = _json.ToInt("y");
                SymID = _json.ToInt16("sym");
                
                var _wheel = G9798_FeatureCenter.Instance.WheelCtrl.WheelAry[WheelIndex] as G9798_WheelEx;
                var _sym = G9798_FeatureCenter.Instance.WheelCtrl.GetSymbolByIndex(WheelIndex, SymIndex);

                // Only i == 0 passes the callbacks. With an empty list no object gets them, so the
                // coroutine stays at the first wait below.
                CreateFeatureSmallObj(_sym.transform.position, _wheel.GetScoreStr(SymIndex), i == 0);

                //After SpawnSymbol,must ClearScore
                _wheel.ChangeScore(SymIndex, string.Empty);
                // Runs after the score text is cleared, so the wheel's show info is set for the
                // slot with no score.
                G9798_FeatureCenter.Instance.CallSetSymbolShowInfo(WheelIndex, SymIndex);
                _sym.Hide();
            }
            PlayAudioWithSmall();

            if (m_WaitUntilNeedShowSecondSym == null)
            {
                m_WaitUntilNeedShowSecondSym = new WaitUntil(CheckNeedShowSecondSym);
            }
            // Holds the new symbols back until the first spawned object calls OnNeedShowSecondSym.
            yield return m_WaitUntilNeedShowSecondSym;

            //new sym 顯示出來. 
            for (i = 0; i < count; i++)
            {
                _json = ObjList[i] as JSON;
                WheelIndex = _json.ToInt("x");
                SymIndex = _json.ToInt("y");
                SymID = _json.ToInt16("sym");

                var _sym = G9798_FeatureCenter.Instance.WheelCtrl.GetSymbolByIndex(WheelIndex, SymIndex);
                _sym.Show();
                // Alpha drops to 0 at once before the symbol changes, then rises to 1 over 0.5
                // seconds, so the new symbol fades in rather than popping.
                _sym.GetImage().CrossFadeAlpha(0, 0, false);
                _sym.ChangeSymbol(G9798_FeatureCenter.Instance.WheelCtrl.GetSymbolInfo(SymID));
                _sym.GetImage().CrossFadeAlpha(1, 0.5f, false);
            }

            if (m_WaitUntilAnimComplete == null)
            {
                m_WaitUntilAnimComplete = new WaitUntil(CheckAnimComplete);
            }
            // IsPlaying stays true until the first object calls OnAnimComplete.
            yield return m_WaitUntilAnimComplete;
            IsPlaying = false;
            if (CallBackFunc != null)
            {
                CallBackFunc();
            }
        }

        void CreateFeatureSmallObj(Vector3 Pos, string ScoreStr, bool IsCallBack)
        {
            var _tran = m_Pool.Spawn(m_FeatureSmallSymPrefabs.transform, m_Pool.transform);
            _tran.transform.localScale = G9798_FeatureCenter.Instance.VectorOne;
            _tran.transform.position = Pos;

            var _symCtrl = _tran.GetComponent<G9798_FeatureSymCtrl>();
            if (IsCallBack)
            {
                _symCtrl.SetScore(ScoreStr, OnNeedShowSecondSym, OnAnimComplete);
            }
            else
            {
                _symCtrl.SetScore(ScoreStr);
            }
        }

        bool CheckNeedShowSecondSym()
        {
            return m_IsNeedShowImage;
        }

        bool CheckAnimComplete()
        {
            return m_IsAnimComplete;
        }

        void OnNeedShowSecondSym()
        {
            m_IsNeedShowImage = true;
        }

        void OnAnimComplete()
        {
            m_IsAnimComplete = true;
        }

        /// <summary>
        /// A one-shot handler that unsubscribes itself, then returns every object in m_Pool to the
        /// pool at the next spin.
        /// </summary>
        void OnNextSpin()
        {
            G9798_FeatureCenter.Instance.WheelCtrl.Event_PrepareSpin -= OnNextSpin;
            m_Pool.DespawnAll();
        }

        void PlayAudioWithSmall()
        {
            SlotAudioManager.Instance.PlayOnce("97_symbol_small", null, true);
        }
    }
}
