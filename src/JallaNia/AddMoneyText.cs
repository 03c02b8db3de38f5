/*
 * Shows a floating "+amount" text at a hit point and returns it to the SourceManager effect pool
 * when its animation ends. init picks the font, direction and start state, then starts Show. Show
 * moves the text 80 units up, or down when _IsTop is set, over 1 second while the text scales and
 * fades. IsFinish records that a despawn has already been requested, so OnDisable despawns only an
 * object that is disabled mid-animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace JallaNia {
    /// <summary>
    /// 金錢飛行顯示文字 主要DoTween效果
    /// </summary>
    public class AddMoneyText : MonoBehaviour {

        [SerializeField]
        private Font MyFont;
        [SerializeField]
        private Font OtherFont;
        [SerializeField]
        private Font FeatureFont;
        /// <summary>
        /// +1 moves the text up and -1 moves it down.
        /// </summary>
        private int JumpVector = 1;
        private Vector3 JumpCoinPos;
        private bool IsFinish;
        private bool IsScale = true;
        /// <summary>
        /// 初始化 動態、字體、動畫位置
        /// </summary>
        /// <param name="Money">分數</param>
        /// <param name="Pos">撞擊點</param>
        /// <param name="_IsTop">夾子是否在頂端</param>
        /// <param name="Other">是否為其他玩家顯示的飛行數字</param>
        /// <param name="IsFeature">是否為連線表演撞擊的飛行數字</param>
        /// <param name="isScale">是否撥放特寫彈跳效果</param>
        public void init (double Money, Vector3 Pos, bool _IsTop, bool Other, bool IsFeature = false, bool isScale = true) {
            // A zero amount despawns the object and returns without starting the tween below.
            if (Money == 0) {
                IsFinish = true;
                SourceManager.Instance.EffectDespawn (this.gameObject);
                return;
            }
            if (Other) {
                GetComponent<Text>().font = OtherFont;
            } else {
                GetComponent<Text>().font = (IsFeature)?FeatureFont:MyFont;
            }
            if (_IsTop) {
                JumpVector = -1;
            } else {
                JumpVector = 1;
            }
            JumpCoinPos = Pos;
            transform.SetAsLastSibling ();
            transform.position = Pos;
            // Scale and color are reset here because Show leaves them at 0.4 and half alpha.
            transform.localScale = Vector3.one * 0.1f;
            GetComponent<Text>().color = new Color(1f, 1f, 1f, 1f);
            // "##,###" groups thousands and rounds away decimals: 1234.6 gives "+1,235".
            GetComponent<Text>().text = "+" + Money.ToString("##,###");
            IsFinish = false;
            IsScale = isScale;
            StartCoroutine (Show());
        }

        private IEnumerator Show () {
            transform.DOMoveY (((80 * JumpVector) + JumpCoinPos.y), 1f).SetEase (Ease.Linear);
            if (IsScale) {
                // Pops to 0.5 and then settles to 0.4, each step taking 0.25s; without scaling it
                // jumps to 0.4 and waits the same 0.5s, so the fade always begins half a second in
                // and ends together with the 1-second move.
                yield return transform.DOScale (Vector3.one * 0.5f, 0.25f).SetEase (Ease.OutBack).WaitForCompletion ();
                yield return transform.DOScale (Vector3.one * 0.4f, 0.25f).SetEase (Ease.InBack).WaitForCompletion ();
            }else {
                transform.localScale = Vector3.one * 0.4f;
                yield return new WaitForSeconds(0.5f);
            }
            yield return GetComponent<Text>().DOFade (0.5f, 0.5f).SetEase (Ease.OutQuart).WaitForCompletion ();
            IsFinish = true;
            SourceManager.Instance.EffectDespawn (this.gameObject);
            yield break;
        }

        private void OnDisable () {
            if (!IsFinish) {
                SourceManager.Instance.EffectDespawn (this.gameObject);
            }
        }
    }
}
