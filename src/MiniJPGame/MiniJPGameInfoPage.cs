/*
 * Shows the jackpot rules page. EnterScene fills the bonus amounts into the label templates,
 * places the mahjong art for the current language and scales the page in after one second. The
 * start button raises the static OnClickStart, which the controller uses to begin the preview, and
 * then scales the page out and deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniJPGame{
    public class MiniJPGameInfoPage : MonoBehaviour
    {
        public UILabel m_Block1Label;
        public UILabel m_Block2Label;
        public UILabel m_Block3Label;
        public UILabel m_Block4Label;

        public Transform m_MahjongTrans;
        public Vector3[] m_MahjongPos;

        public Vector3[] m_Block2Pos;
        public Vector3[] m_Block3Pos;
        public Vector3[] m_Block4Pos;

        private TweenScale m_ts;
        private string m_Block4Format;
        public delegate void ClickStart();
        public static event ClickStart OnClickStart;
        public void Start(){
            m_ts = GetComponent<TweenScale>();
        }
        public void EnterScene(double _ingotBonus, double _fuBonus){
            // The Block1 label text is used as a format string and then overwritten, so a second call
            // finds no placeholders left.
            string _Block1Str = m_Block1Label.text;
            m_Block1Label.text = string.Format(_Block1Str, "       ");

            // The Block4 template is cached on the first call, so a later entry formats the
            // original placeholders again; N0 shows 12345.6 as 12,346 under a culture that groups
            // with commas.
            if (m_Block4Format == null) m_Block4Format = m_Block4Label.text;
            string _Block4Str = m_Block4Format;
            m_Block4Label.text = string.Format(_Block4Str, _ingotBonus.ToString("N0"), _fuBonus.ToString("N0"));
            SetLayerPosition(); 
            StartCoroutine(ShowAnima());
        }

        public void SetLayerPosition() {
            // m_MahjongPos needs five entries, one for each listed language; any other language
            // uses entry 0.
            switch (LanguageCtrl.Instance._LanguageType)
            {
                case LanguageCtrl.LanguageType.ENGLISH:
                    m_MahjongTrans.localPosition = m_MahjongPos[0];

                    break;
                case LanguageCtrl.LanguageType.CHINESE_T:
                    m_MahjongTrans.localPosition = m_MahjongPos[1];

                    break;
                case LanguageCtrl.LanguageType.CHINESE_S:
                    m_MahjongTrans.localPosition = m_MahjongPos[2];

                    break;
                case LanguageCtrl.LanguageType.JP:
                    m_MahjongTrans.localPosition = m_MahjongPos[3];

                    break;
                case LanguageCtrl.LanguageType.TH:
                    m_MahjongTrans.localPosition = m_MahjongPos[4];

                    break;
                default:
                    m_MahjongTrans.localPosition = m_MahjongPos[0];
                    
                    break;
            }
        }
        private IEnumerator ShowAnima(){
            yield return new WaitForSeconds(1.00f);
            // Rewound before playing so a repeated entry scales in from the start again.
            m_ts.ResetToBeginning();
            m_ts.PlayForward();

        }
        private IEnumerator CloseObj()
        {
            yield return new WaitForSeconds(1.00f);
            gameObject.SetActive(false);
        }
        public void OnClickStartBtn(){
            OnClickStart();
            // The exit uses a quicker 0.25 s reverse tween, and the object is deactivated 1 s
            // after the click, once the tween has ended.
            m_ts.duration = 0.25f;
            m_ts.PlayReverse();
            StartCoroutine(CloseObj());
        }
    }
}
