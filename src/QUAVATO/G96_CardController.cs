/*
 * Drives the on-screen state of one card: an open/closed toggle, number cells, pre-win line
 * markers, win highlights and a bonus cover. SetActiveThis and OnClickSwitch flip the same set of
 * objects between open and closed, and each keeps m_bActive in step with whether the random-number
 * button can be pressed. Switching reports the card's m_ID and its new state through
 * Event_OnSwitchCard, while the random-number button only plays a sound and raises
 * Event_ClickRandNumBtn. ShowPrewin, ShowWin and RecoveryWin use ActivePrewinLine and
 * G96_Define.AwardLineType to turn a line id into arrows, line objects, effects and cell indexes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G96_CardController : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of each OnClickSwitch with the card's m_ID and its state after the
        /// flip, where true means open.
        /// </summary>
        public System.Action<int, bool> Event_OnSwitchCard;
        public System.Action Event_ClickRandNumBtn;

        [SerializeField]
        private int m_ID;
        [SerializeField]
        private Image m_OpenSprite;
        [SerializeField]
        private Image m_CloseSprite;
        [SerializeField]
        private GameObject m_NumberRoot;
        [SerializeField]
        private G96_CardNumberCtrl[] m_NumberCtrl;
        [SerializeField]
        private G96_PrewinCardNumCtrl[] m_PrewinNumberCtrl;
        [SerializeField]
        private GameObject[] m_PrewinLine;
        [SerializeField]
        private GameObject[] m_WinEffect;
        [SerializeField]
        private GameObject[] m_WinArrow;
        [SerializeField]
        private GameObject m_Cover;
        [SerializeField]
        private Text m_WinNumber;
        [SerializeField]
        private Button m_SwitchBtn;
        [SerializeField]
        private Button m_RandNumBtn;
        [SerializeField]
        private Animator m_NewBonusCoverAnime;
        [SerializeField]
        private GameObject m_OldBonusCoverObj;

        /// <summary>
        /// Starts true, so a card counts as open before any call. Each method that changes it also
        /// sets m_RandNumBtn.interactable to the same value.
        /// </summary>
        private bool m_bActive = true;
        public bool Active { get { return m_bActive; } }

        /// <summary>
        /// Resets the number cells and sets the win label to "0", then forces the open state.
        /// Unlike ResetThis, it leaves pre-win markers, arrows and the bonus cover as they are.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_NumberCtrl.Length; i++)
            {
                m_NumberCtrl[i].ResetThis();
            }
            m_WinNumber.text = "0";
            SetActiveThis(true);
        }

        /// <summary>
        /// Open shows the numbers, open sprite and win label and hides the cover and closed sprite;
        /// closed is the reverse. Unlike OnClickSwitch, this raises no event.
        /// </summary>
        public void SetActiveThis(bool _active)
        {
            m_Cover.SetActive(!_active);
            m_NumberRoot.SetActive(_active);
            m_CloseSprite.gameObject.SetActive(!_active);
            m_OpenSprite.gameObject.SetActive(_active);
            m_WinNumber.gameObject.SetActive(_active);

            m_bActive = _active;
            m_RandNumBtn.interactable = m_bActive;
        }

        public void OnClickRandNuber()
        {
            SlotAudioManager.Instance.PlayOnce("rand_number");
            if (Event_ClickRandNumBtn != null)
            {
                Event_ClickRandNumBtn();
            }
        }

        /// <summary>
        /// The sound is chosen from the state before the flip, so an open card plays "close_card".
        /// The event fires only after m_bActive is updated, so listeners receive the new state.
        /// </summary>
        public void OnClickSwitch()
        {
            if (m_bActive)
            {
                SlotAudioManager.Instance.PlayOnce("close_card");
            }
            else
            {
                SlotAudioManager.Instance.PlayOnce("open_card");
            }  
            m_Cover.SetActive(m_bActive);
            m_NumberRoot.SetActive(!m_bActive);
            m_CloseSprite.gameObject.SetActive(m_bActive);
            m_OpenSprite.gameObject.SetActive(!m_bActive);
            m_WinNumber.gameObject.SetActive(!m_bActive);

            m_bActive = !m_bActive;
            m_RandNumBtn.interactable = m_bActive;

            if (Event_OnSwitchCard != null)
                Event_OnSwitchCard(m_ID, m_bActive);
        }

        /// <summary>
        /// Fills cells in order from index 0. A shorter array leaves the remaining cells unchanged,
        /// and _ary must not be longer than m_NumberCtrl.
        /// </summary>
        public void SetAllNumber(int[] _ary)
        {
            for (int i = 0; i < _ary.Length; i++)
            {
                m_NumberCtrl[i].SetNumber(_ary[i]);
            }
        }

        public void BingoMark(int _index)
        {
            m_NumberCtrl[_index].Bingo();
        }

        /// <summary>
        /// An index outside m_NumberCtrl returns Vector3.zero instead of throwing.
        /// </summary>
        public Vector3 ReturnNumberPosition(int _index)
        {
            Vector3 v3 = Vector3.zero;
            if (_index >= 0 && _index < m_NumberCtrl.Length)
            {
                v3 = m_NumberCtrl[_index].transform.position;
            }
            return v3;
        }

        /// <summary>
        /// Shows line _prewinId and the odds on cell _numIndex, then hides the marker of each id in
        /// _cancelPrewin using the same _numIndex. That index matters for the two-line types, whose
        /// arrow is picked from it. A null or empty cancel list is skipped.
        /// </summary>
        public void ShowPrewin(int _prewinId, int _numIndex, int _number, double _odds, int[] _cancelPrewin)
        {
            ActivePrewinLine(true, _prewinId, _numIndex);
            m_PrewinNumberCtrl[_numIndex].Show(_number, _odds, _prewinId, _cancelPrewin);
            //cancel prewin
            if(_cancelPrewin != null && _cancelPrewin.Length > 0)
            {
                for(int i = 0; i< _cancelPrewin.Length; i++)
                {
                    ActivePrewinLine(false, _cancelPrewin[i], _numIndex);
                }
            }
        }

        /// <summary>
        /// Hides the marker for _winId, turns each cell of the line to its award state and closes
        /// its pre-win odds. Ids below 10 animate each cell; ids of 10 and up turn on
        /// m_WinEffect[_winId - 10], so id 12 lights effect 2.
        /// </summary>
        public void ShowWin(int _winId, double _winAmount, int _markNumIndex)
        {
            m_WinNumber.text = _winAmount.ToString("N0");
            int[] ids = G96_Define.AwardLineType[_winId];
            ActivePrewinLine(false, _winId, _markNumIndex);
            for (int i = 0; i < ids.Length; i++)
            {
                m_NumberCtrl[ids[i]].ChangeToAward();
                m_PrewinNumberCtrl[ids[i]].ClosePreWin();
            }
            if (_winId < 10)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    m_NumberCtrl[ids[i]].PlaySmallWinAward();
                }
            }
            else
            {
                int effectId = _winId - 10;
                m_WinEffect[effectId].SetActive(true);
            }
        }

        /// <summary>
        /// Restores a win without animation or effects and without clearing pre-win markers; only
        /// the label and the cells' award state change.
        /// </summary>
        public void RecoveryWin(int _winId, double _winAmount)
        {
            m_WinNumber.text = _winAmount.ToString("N0");
            int[] ids = G96_Define.AwardLineType[_winId];
            for (int i = 0; i < ids.Length; i++)
            {
                m_NumberCtrl[ids[i]].ChangeToAward();
            }
        }

        public void SetCardWinNumber(double _winAmount)
        {
            m_WinNumber.text = _winAmount.ToString("N0");
        }

        /// <summary>
        /// The result depends on the values of G96_Define.OddsLine. The one-line cases index
        /// m_WinArrow directly by id, the next seven index m_PrewinLine with id - 3, and the last
        /// four with id - 6. An id outside every case changes nothing.
        /// </summary>
        private void ActivePrewinLine(bool _active, int _lineID, int _numIndex)
        {
            int activeLineId = -1;
            var lineType = (G96_Define.OddsLine)_lineID;
            switch (lineType)
            {
                case G96_Define.OddsLine.TopOneLine:
                case G96_Define.OddsLine.MidOneLine:
                case G96_Define.OddsLine.BtmOneLine:
                    m_WinArrow[_lineID].SetActive(_active);
                    break;
                case G96_Define.OddsLine.TurnVLine:
                case G96_Define.OddsLine.VLine:
                case G96_Define.OddsLine.CrossLine:
                case G96_Define.OddsLine.TurnHatLine:
                case G96_Define.OddsLine.HatLine:
                case G96_Define.OddsLine.SquareLine:
                case G96_Define.OddsLine.DoubleXLine:
                    activeLineId = _lineID - 3;
                    m_PrewinLine[activeLineId].SetActive(_active);
                    break;
                case G96_Define.OddsLine.TopMidTwoLine:
                case G96_Define.OddsLine.MidBtmTwoLine:
                case G96_Define.OddsLine.TopBtmTwoLine:
                    // The two-line cases share one arrow per row of the touched cell: _numIndex 7
                    // gives 7 % 3 = 1, so arrow 1 is used.
                    activeLineId = _numIndex % 3;
                    m_WinArrow[activeLineId].SetActive(_active);
                    break;
                case G96_Define.OddsLine.HLine:
                case G96_Define.OddsLine.MountainLine:
                case G96_Define.OddsLine.RailLine:
                case G96_Define.OddsLine.RectLine:
                    activeLineId = _lineID - 3 - 3;
                    m_PrewinLine[activeLineId].SetActive(_active);
                    break;
            }
        }

        /// <summary>
        /// Unlike Init, it leaves the open/closed state alone and does not turn off m_WinEffect
        /// objects; CloseAllWinEffect does that.
        /// </summary>
        public void ResetThis()
        {
            m_WinNumber.text = "0";
            for (int i = 0; i < m_NumberCtrl.Length; i++)
            {
                m_NumberCtrl[i].ResetThis();
            }
            for (int i = 0; i < m_PrewinNumberCtrl.Length; i++)
            {
                m_PrewinNumberCtrl[i].ClosePreWin();
            }
            for (int i = 0; i < m_PrewinLine.Length; i++)
            {
                m_PrewinLine[i].SetActive(false);
            }
            for (int i = 0; i < m_WinArrow.Length; i++)
            {
                m_WinArrow[i].SetActive(false);
            }
            CloseBonusCover();
        }

        /// <summary>
        /// With _new, shows the animated cover, and with _rightNow also jumps it to "Idle".
        /// Otherwise it hides the animated cover and shows the static one. Showing the new cover
        /// does not hide the old one.
        /// </summary>
        public void ShowBonusCover(bool _new, bool _rightNow = false)
        {
            if (_new)
            {
                m_NewBonusCoverAnime.gameObject.SetActive(true);
                if (_rightNow)
                {
                    m_NewBonusCoverAnime.Play("Idle");
                }
            }else
            {
                m_NewBonusCoverAnime.gameObject.SetActive(false);
                m_OldBonusCoverObj.SetActive(true);
            }
                
        }

        /// <summary>
        /// Plays "Trigger" only while the animated cover's object is itself active.
        /// </summary>
        public void TriggerBonus()
        {
            if (m_NewBonusCoverAnime.gameObject.activeSelf)
            {
                m_NewBonusCoverAnime.Play("Trigger");
            }
                
        }

        public void CloseBonusCover()
        {
            m_NewBonusCoverAnime.gameObject.SetActive(false);
            m_OldBonusCoverObj.SetActive(false);
        }

        public void CloseAllWinEffect()
        {
            for (int i = 0; i < m_WinEffect.Length; i++)
            {
                m_WinEffect[i].SetActive(false);
            }
        }

        /// <summary>
        /// With _onlySwitch, the random-number button is left unchanged; otherwise it is enabled
        /// only when _active is true and the card is open. Both sprites are tinted gray while
        /// disabled.
        /// </summary>
        public void ActiveBtn(bool _active, bool _onlySwitch = false)
        {
            m_SwitchBtn.interactable = _active;
            if(!_onlySwitch)
                m_RandNumBtn.interactable = _active && m_bActive;

            if (_active)
            {
                m_OpenSprite.color = Color.white;
                m_CloseSprite.color = Color.white;
            }
            else
            {
                m_OpenSprite.color = Color.gray;
                m_CloseSprite.color = Color.gray;
            }
        }
    }
}
