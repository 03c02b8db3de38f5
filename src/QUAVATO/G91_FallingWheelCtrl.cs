/*
 * Animates one reel column: its visible symbols are slashed away, then five symbols drop onto the
 * slots below them with a single bounce. Hack plays a blade effect, tints symbols 5 to 8 red and
 * shrinks then grows them while they fade, and raises Event_HackEnding when the fade ends.
 * SetFallingSymbol and SetCurrentResult load sprites first. FallSymbol then runs one coroutine per
 * falling symbol and raises Event_FallEnding when symbol 0 lands. ResetSymbol puts back the
 * colors, the scales and the positions recorded in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G91_FallingWheelCtrl : MonoBehaviour
    {
        public System.Action Event_FallEnding;
        public System.Action Event_HackEnding;
        /// <summary>
        /// Indexes 0 to 4 are the falling symbols and 5 to 8 the visible ones, so this needs at
        /// least nine entries. m_SpriteChangeAry is indexed the same way.
        /// </summary>
        [SerializeField] private Image[] m_SymbolAry;
        [SerializeField] private UGUISpriteChange[] m_SpriteChangeAry;
        [SerializeField] private G91_BladeEffectCtrl m_BladeShow;

        [SerializeField] private float m_fGravity = 2000f; //重力加速度
        [SerializeField] private float m_fStartSpeed = 500f; //起始速度
        [SerializeField] private float m_fBladeTime = 0.3f; //刀刃出現時間
        [SerializeField] private float m_fBladeScale = 0.8f; //刀刃的縮放
        [SerializeField] private float m_fSymbolFadeTime = 0.5f; //圖塊淡出時間
        [SerializeField] private float m_fSymbolFadeScale = 1.2f; //圖塊淡出的縮放
        [SerializeField] private float m_fSymbolInterval = 0.05f; //symbol之間落下間隔時間
        [SerializeField] private float m_fCOR = 0.45f; //恢復係數

        private Vector3[] m_OriginalSymbolPos; //圖塊的初始位置
        private Vector3[] m_FallToPos; //圖塊要落下到的位置
        private const short VisibleTopIndex = 5;
        private const short VisibleBottomIndex = 8;
        private const short VisibleSymbolAmount = 4;

        /// <summary>
        /// 設定接下來要落下的圖塊陣列
        /// </summary>
        public void SetFallingSymbol(short[] _symbolIndexAry)
        {
            // Only the first five entries are read, so _symbolIndexAry needs at least five.
            for (int i = 0; i < VisibleTopIndex; i++)
            {
                m_SpriteChangeAry[i].ChangeSprite(_symbolIndexAry[i]);
            }
        }
        public void SetCurrentResult(UGUI_WheelEx _wheel)
        {
            for (int i = 0; i < _wheel.SymbolAmount; i++)
            {
                // Result symbol i goes to slot i+4, so result 0 lands in slot 4 and result 3 in
                // slot 7.
                m_SpriteChangeAry[i + VisibleTopIndex - 1].ChangeSprite(_wheel.GetSymbolEx(i).m_SymbolInfo.SpriteIndex);
            }
        }
        /// <summary>
        /// 顯示散盤
        /// </summary>
        public void Hack()
        {
            m_BladeShow.RandomPlay(); //播放刀刃特效

            SymbolAlphaDisappaer();
        }
        /// <summary>
        /// 圖塊掉下來
        /// </summary>
        public void FallSymbol()
        {          
            for(int i=0; i<VisibleTopIndex; i++)
            {
                // Lower indexes wait longer: with a 0.05 interval, symbol 4 starts at once and
                // symbol 0 starts after 0.2 seconds.
                StartCoroutine(SymbolFallDownProcess(i, (VisibleTopIndex - i-1) * m_fSymbolInterval));
            }

        }
        /// <summary>
        /// Must run before FallSymbol or ResetSymbol, since both read the position arrays filled
        /// here.
        /// </summary>
        private void Start()
        {            
            //紀錄初始位置
            m_OriginalSymbolPos = new Vector3[VisibleTopIndex];
            for(int i=0; i < m_OriginalSymbolPos.Length; i++)
            {
                m_OriginalSymbolPos[i] = m_SymbolAry[i].transform.localPosition;
            }

            m_FallToPos = new Vector3[VisibleTopIndex];
            for(int i=0; i<m_FallToPos.Length; i++)
            {
                // Each falling symbol targets the slot four places further on: symbol 0 lands
                // where symbol 4 sits, and symbol 4 lands where symbol 8 sits.
                m_FallToPos[i] = m_SymbolAry[i + VisibleTopIndex-1].transform.localPosition;
            }
        }
        /// <summary>
        /// 設定圖塊回到初始狀態
        /// </summary>
        public void ResetSymbol()
        {
            // Undoes the tint and scale left by SymbolAlphaDisappaer on the visible symbols.
            for (int i = VisibleTopIndex; i <= VisibleBottomIndex; i++)
            {
                m_SymbolAry[i].color = new Color(1f, 1f, 1f, 1f);
                m_SymbolAry[i].transform.localScale = new Vector3(1f, 1f, 1f);
            }
            for(int i=0; i<m_OriginalSymbolPos.Length; i++)
            {
                m_SymbolAry[i].transform.localPosition = m_OriginalSymbolPos[i];
            }
        }
        /// <summary>
        /// 圖標消失的動畫
        /// </summary>
        private void SymbolAlphaDisappaer()
        {
            // With a blade scale of 0.8 this is -0.2, so scale runs from 1 down to 0.8 during the
            // blade phase.
            float _scaleDelta = m_fBladeScale - 1f;
            DOVirtual.Float(0f, 1f, m_fBladeTime, (float value) =>
             {
                 for (int i = VisibleTopIndex; i <= VisibleBottomIndex; i++)
                 {
                     // Green and blue fall to 0 while alpha goes from 1 to 0.5, leaving a
                     // half-transparent red symbol.
                     m_SymbolAry[i].color = new Color(1f, 1f- value, 1f- value, (1f- value) * 0.5f+0.5f);
                     m_SymbolAry[i].transform.localScale = new Vector3(1f + _scaleDelta * value, 1f + _scaleDelta * value, 1f);
                 }

             }).OnComplete(() =>
             {
                 // The second phase starts where the first ended, so with the defaults scale grows
                 // from 0.8 to 1.2 while alpha drops from 0.5 to 0.
                 float _delta = m_fSymbolFadeScale - m_fBladeScale;
                 DOVirtual.Float(1f, 0f, m_fSymbolFadeTime, (float value) =>
                 {
                     //圖塊漸漸消失
                     for (int i = VisibleTopIndex; i <= VisibleBottomIndex; i++)
                     {
                         m_SymbolAry[i].color = new Color(1f, 0f, 0f, value * 0.5f);
                         m_SymbolAry[i].transform.localScale = new Vector3(m_fBladeScale + _delta * (1f - value), m_fBladeScale + _delta * (1f - value), 1f);
                     }

                 }).OnComplete(() =>
                 {
                     if (Event_HackEnding != null)
                         Event_HackEnding();
                 });
             });
        }
        /// <summary>
        /// 處理單一圖塊的落下
        /// </summary>
        private IEnumerator SymbolFallDownProcess(int _index , float _delay)
        {
            yield return new WaitForSeconds(_delay);
            float _vi = m_fStartSpeed;
            // Steps once per fixed update until the symbol reaches its target height.
            while (m_SymbolAry[_index].transform.localPosition.y > m_FallToPos[_index].y)
            {
                Vector3 _pos = m_SymbolAry[_index].transform.localPosition;
                _pos.y += _vi + (_vi + m_fGravity * Time.fixedDeltaTime) * 0.5f * Time.fixedDeltaTime;
                _vi += m_fGravity * Time.fixedDeltaTime;

                // Clamping to the target keeps the symbol from passing its slot and makes the loop
                // exit exactly on it.
                if (_pos.y < m_FallToPos[_index].y)
                    _pos.y = m_FallToPos[_index].y;

                m_SymbolAry[_index].transform.localPosition = _pos;

                yield return new WaitForFixedUpdate();
            }

            //速度歸0後，給予向上的速度 - 模擬碰撞的回彈
            _vi = -(_vi * m_fCOR);

            SlotAudioManager.Instance.PlayOnce("symbol_fallen", null, true);

            // A do-while runs at least one step, which is needed because the symbol starts exactly
            // on the target. A plain while would end at once and skip the bounce.
            do
            {
                Vector3 _pos = m_SymbolAry[_index].transform.localPosition;
                _pos.y += _vi + (_vi + m_fGravity * Time.fixedDeltaTime) * 0.5f * Time.fixedDeltaTime;
                _vi += m_fGravity * Time.fixedDeltaTime;

                if (_pos.y < m_FallToPos[_index].y)
                    _pos.y = m_FallToPos[_index].y;

                m_SymbolAry[_index].transform.localPosition = _pos;

                yield return new WaitForFixedUpdate();
            }
            while (m_SymbolAry[_index].transform.localPosition.y > m_FallToPos[_index].y);

            // Only the coroutine for symbol 0 raises the event, so it fires once per FallSymbol
            // call, when that symbol finishes its bounce.
            if(Event_FallEnding !=null && _index==0)
            {
                Event_FallEnding();
            }
        }
    }

}
