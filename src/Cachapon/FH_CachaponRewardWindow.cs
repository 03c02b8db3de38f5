/*
 * Shows a popup that builds reward items from a JSON payload, reveals them one after another and
 * hands out the totals when it closes. SetInit starts CreateRewardItem. That coroutine creates one
 * item per reward entry, sums Coin, Gem and Ticket amounts, and groups all other names in
 * m_DropItemData. Fish-boat rewards are then shown at once; otherwise ShowResult is left to the
 * caller. ShowResult flies the items into place, ItemTweenFinish and ItemOpenFinish count each
 * item's progress so items open in turn, and CanCollectReward enables collecting. ClickSkipAll
 * jumps straight to the end, and OnDestroy stops pending coroutines, credits the totals and fires
 * the collect callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cachapon
{
    public class FH_CachaponRewardWindow : PopUpMessageBase
    {
        [SerializeField]
        private UIGrid m_RewardRootGrid;
        [SerializeField]
        private Animator m_RewardWindowAni;
        [SerializeField]
        private UIWidget m_ToyWidget;
        [SerializeField]
        private GameObject m_RewardItemPrefab;
        [SerializeField]
        private float m_OpenRewardDelayTime = 0.6f;
        [SerializeField]
        private GameObject m_SkipOnGObj;
        [SerializeField]
        private UIButton m_CollectBtn;
        [SerializeField]
        private MultLangBehaviour m_ButtonMult;
        [SerializeField]
        private UILabel m_CountDownLabel;
        [SerializeField]
        private int m_iAutoCloseTime = 3;

        private Coroutine m_AutoCloseCoroutine;

        private Action m_CollectEvent;
        private Action m_SkipEvent;
        private Action<SoundIndex> m_SoundPlay;

        /// <summary>
        /// Items are kept in creation order. The tween and open counters below index into this
        /// list, so an item is marked by how many callbacks have arrived, not by which item sent
        /// them.
        /// </summary>
        private List<FH_CachaponRewardItemCtrl> m_RewardItemList = new List<FH_CachaponRewardItemCtrl>();
        private int m_iItemTweenFinishNum = 0;
        private int m_iItemOpenFinishNum = 0;

        /// <summary>
        /// These are layout defaults. SetInit replaces the cell width and height with the grid's
        /// own, while m_iColume stays the wrap width that SetTweenData uses.
        /// </summary>
        private Vector3 m_fSmallScale = new Vector3(0.8f, 0.8f, 0.8f);
        private float m_fCellWidth = 180f;
        private float m_fCellHeight = 170f;
        private int m_iColume = 5;

        /// <summary>
        /// m_bCanDisplay gates PlayRewardAnimation: ShowResult and each ItemOpenFinish set it, and
        /// each open clears it, so items open one at a time. m_bCanSkip is true only from the end
        /// of CreateRewardItem until CanCollectReward runs.
        /// </summary>
        private bool m_bCanDisplay = false;
        private bool m_bIsShowWindow = false;
        private bool m_bCanSkip = false;

        private Coroutine m_FlyCoroutine = null;
        private Coroutine m_DisplayCoroutine = null;

        /// <summary>
        /// Totals filled by CreateRewardItem: currencies go into the three doubles, and every other
        /// item is summed under its named value.
        /// </summary>
        private Dictionary<string, int> m_DropItemData = new Dictionary<string, int>();
        private double m_dGetCoin = 0;
        private double m_dGetGem = 0;
        private double m_dGetTicket = 0;

        private bool m_bFishBoatReward;

        private Coroutine m_CreateRewardCo = null;

        private void OnDestroy()
        {
            if (m_FlyCoroutine != null)
            {
                StopCoroutine(m_FlyCoroutine);
            }

            if (m_DisplayCoroutine != null)
            {
                StopCoroutine(m_DisplayCoroutine);
            }

            if (m_AutoCloseCoroutine != null)
            {
                StopCoroutine(m_AutoCloseCoroutine);
                m_AutoCloseCoroutine = null;
            }

            if (m_CreateRewardCo != null)
            {
                StopCoroutine(m_CreateRewardCo);
            }

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER_LOBBY)
            {
                if (m_dGetCoin > 0)
                {
                    UserData.Instance.m_dCoinNum += m_dGetCoin;
                    if (MonoSingleton<TopBarMainRoot>.Instance != null)
                    {
                        MonoSingleton<TopBarMainRoot>.Instance.UpdateCoinBankWithPlusValue(m_dGetCoin, true);
                    }
                }
            }
            else if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                if (JallaNia.GameLogic_Lobby.Instance != null)
                {
                    JallaNia.PlayerUIManager.Instance.ReFlashData();
                }
            }

            // The collect callback fires here, after the coroutines stop and the totals are
            // applied, not in ClickCollectBtn.
            if (m_CollectEvent != null)
            {
                m_CollectEvent();
            }
        }

        private IEnumerator CreateRewardItem(JSON _ItemJs)
        {
            yield return new WaitForSeconds(0.2f);
            m_DropItemData.Clear();
            // Totals are reset after the 0.2 second wait so each run starts from zero.
            m_dGetCoin = m_dGetGem = m_dGetTicket = 0;
            
            // 咕噜船回饋產生獎品。
            if (m_bFishBoatReward)
            {
                m_ButtonMult.SetLabelString("btn_text", MultLang.GetText(MultLangSet.Comm, 188));
                SetFishBoatReward(_ItemJs.ToArray<JSON>("reward_data_list"));
            }
            else
            {
                SetCachaponReward(_ItemJs.ToArray<JSON>("reward_list"));
            }

            // A single item needs no tween, so it is marked finished directly. With two or more
            // items, SetTweenData assigns grid targets. With zero items, both steps are skipped.
            if (m_RewardItemList.Count == 1)
            {
                m_RewardItemList[0].m_bTweenFinished = true;
            }
            else if (m_RewardItemList.Count > 1)
            {
                SetTweenData();
            }

            if (DragonCtrl.State == DragonCtrl.DragonState.FISH_HUNTER)
            {
                if (JallaNia.GameLogic_Lobby.Instance != null)
                {
                    JallaNia.PlayerUIManager.Instance.SetReFlashData(m_dGetCoin, m_dGetGem, m_DropItemData);
                }
            }

            // Fish-boat rewards play at once, while cachapon rewards wait for an outside
            // ShowResult call. Skipping is allowed only from this point on.
            if (m_bFishBoatReward)
            {
                ShowResult();
            }

            m_bCanSkip = true;
        }

        /// <summary>
        /// Each outer entry nests an item_list, and every inner entry becomes one item, so two
        /// entries of three items give six. InitSet receives the inner list's length, not the
        /// overall total.
        /// </summary>
        private void SetFishBoatReward(JSON[] _OuterJsAry)
        {
            this.ShowBlackScreenBlock(true);

            for (int i = 0; i < _OuterJsAry.Length; i++)
            {
                JSON[] _ItemJsAry = _OuterJsAry[i].ToArray<JSON>("item_list");
                for (int j = 0; j < _ItemJsAry.Length; j++)
                {
                    GameObject _RewardItemObj = GameObject.Instantiate(m_RewardItemPrefab);
                    _RewardItemObj.transform.parent = m_RewardRootGrid.transform;
                    _RewardItemObj.transform.localPosition = Vector3.zero;
                    _RewardItemObj.transform.localScale = Vector3.one;

                    if (_ItemJsAry[j].ToString("named") == "Coin")
                    {
                        m_dGetCoin += _ItemJsAry[j].ToDouble("amount");
                    }
                    else if (_ItemJsAry[j].ToString("named") == "Gem")
                    {
                        m_dGetGem += _ItemJsAry[j].ToDouble("amount");
                    }
                    else if (_ItemJsAry[j].ToString("named") == "Ticket")
                    {
                        m_dGetTicket += _ItemJsAry[j].ToDouble("amount");
                    }
                    else
                    {
                        // Repeated names add their amounts together, so two entries of 5 under the
                        // same name store 10.
                        if (m_DropItemData.ContainsKey(_ItemJsAry[j].ToString("named")))
                        {
                            m_DropItemData[_ItemJsAry[j].ToString("named")] += _ItemJsAry[j].ToInt("amount");
                        }
                        else
                        {
                            m_DropItemData.Add(_ItemJsAry[j].ToString("named"), _ItemJsAry[j].ToInt("amount"));
                        }
                    }

                    FH_CachaponRewardItemCtrl _RewardItemCtrl = _RewardItemObj.GetComponent<FH_CachaponRewardItemCtrl>();
                    _RewardItemObj.SetActive(true);
                    _RewardItemCtrl.InitSet(_ItemJsAry[j], _ItemJsAry.Length, m_SoundPlay);
                    m_RewardItemList.Add(_RewardItemCtrl);
                }
            }
        }

        /// <summary>
        /// Works like SetFishBoatReward but on a flat reward_list, with the black screen block set
        /// to false.
        /// </summary>
        private void SetCachaponReward(JSON[] _RewardJsAry)
        {
            this.ShowBlackScreenBlock(false);
            for (int i = 0; i < _RewardJsAry.Length; i++)
            {
                GameObject _RewardItemObj = GameObject.Instantiate(m_RewardItemPrefab);
                _RewardItemObj.transform.parent = m_RewardRootGrid.transform;
                _RewardItemObj.transform.localPosition = Vector3.zero;
                _RewardItemObj.transform.localScale = Vector3.one;

                if (_RewardJsAry[i].ToString("named") == "Coin")
                {
                    m_dGetCoin += _RewardJsAry[i].ToDouble("amount");
                }
                else if (_RewardJsAry[i].ToString("named") == "Gem")
                {
                    m_dGetGem += _RewardJsAry[i].ToDouble("amount");
                }
                else if (_RewardJsAry[i].ToString("named") == "Ticket")
                {
                    m_dGetTicket += _RewardJsAry[i].ToDouble("amount");
                }
                else
                {
                    if (m_DropItemData.ContainsKey(_RewardJsAry[i].ToString("named")))
                    {
                        m_DropItemData[_RewardJsAry[i].ToString("named")] += _RewardJsAry[i].ToInt("amount");
                    }
                    else
                    {
                        m_DropItemData.Add(_RewardJsAry[i].ToString("named"), _RewardJsAry[i].ToInt("amount"));
                    }
                }

                FH_CachaponRewardItemCtrl _RewardItemCtrl = _RewardItemObj.GetComponent<FH_CachaponRewardItemCtrl>();
                _RewardItemObj.SetActive(true);
                _RewardItemCtrl.InitSet(_RewardJsAry[i], _RewardJsAry.Length, m_SoundPlay);
                m_RewardItemList.Add(_RewardItemCtrl);
            }
        }

        private void ShowRewardWindow()
        {
            // The guard stops the start animation from restarting when ShowResult and ClickSkipAll
            // both run.
            if (!m_bIsShowWindow)
            {
                m_bIsShowWindow = true;

                m_RewardWindowAni.Play("CachaponGet_start", -1, 0);
                m_ToyWidget.alpha = 1f;
            }
        }

        /// <summary>
        /// Here _iColume holds the row count and _iRow the column count. Example with 7 items,
        /// maxPerLine 5 and 180 by 170 cells: 2 rows, 5 columns, and a start point of (-360, 85),
        /// so item 5 lands at (-360, -85). Items shrink to 0.8 only when there are more than
        /// maxPerLine.
        /// </summary>
        private void SetTweenData()
        {
            int _iColumeIndex = 0;
            int _iRowIndex = 0;

            int _iColume = Mathf.CeilToInt((float)m_RewardItemList.Count / (float)m_RewardRootGrid.maxPerLine);
            int _iRow = m_RewardItemList.Count;
            if (_iRow > m_RewardRootGrid.maxPerLine)
            {
                _iRow = m_RewardRootGrid.maxPerLine;
            }

            Vector3 _StartPos = new Vector3((-1 * m_fCellWidth) * (_iRow - 1) / 2, (m_fCellHeight) * (_iColume - 1) / 2, 0);

            for (int _iItemIndex = 0; _iItemIndex < m_RewardItemList.Count; _iItemIndex++)
            {
                m_RewardItemList[_iItemIndex].SetToPosition(_StartPos + new Vector3(_iColumeIndex * m_fCellWidth, -1 * _iRowIndex * m_fCellHeight, 0));
                if (m_RewardItemList.Count > m_RewardRootGrid.maxPerLine)
                {
                    m_RewardItemList[_iItemIndex].SetToScale(m_fSmallScale);
                }

                _iColumeIndex++;
                // Wrapping uses m_iColume, not the grid's maxPerLine.
                if (_iColumeIndex >= m_iColume)
                {
                    _iColumeIndex = 0;
                    _iRowIndex++;
                }
            }
        }

        /// <summary>
        /// Runs once all items have opened, or on skip. Clearing m_bCanSkip blocks a second skip,
        /// and any running countdown restarts from m_iAutoCloseTime.
        /// </summary>
        private void CanCollectReward()
        {
            m_CollectBtn.isEnabled = true;
            if (m_bFishBoatReward)
            {
                m_CountDownLabel.text = string.Format(MultLang.GetText(MultLangSet.Comm, 414), m_iAutoCloseTime);
                m_CountDownLabel.gameObject.SetActive(true);
                if (m_AutoCloseCoroutine != null)
                {
                    StopCoroutine(m_AutoCloseCoroutine);
                    m_AutoCloseCoroutine = null;
                }

                m_AutoCloseCoroutine = StartCoroutine(AutoCloseWindow(m_iAutoCloseTime));
            }
            m_SkipOnGObj.SetActive(false);
            m_bCanSkip = false;
        }

        /// <summary>
        /// With a count of 3, the loop waits four times, about four seconds, and updates the label
        /// after each wait. It then collects as if the button had been pressed.
        /// </summary>
        private IEnumerator AutoCloseWindow(int _CountTime)
        {
            while (_CountTime > -1)
            {
                _CountTime--;
                yield return new WaitForSeconds(1f);
                m_CountDownLabel.text = string.Format(MultLang.GetText(MultLangSet.Comm, 414), _CountTime);
            }
            ClickCollectBtn();
        }

        /// <summary>
        /// Starts one item's tween per frame, so the items leave in list order rather than all at
        /// once.
        /// </summary>
        private IEnumerator FlyReward()
        {
            for (int _iItem = 0; _iItem < m_RewardItemList.Count; _iItem++)
            {
                m_RewardItemList[_iItem].PlayTween();

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Opens items in list order, each only after m_bCanDisplay is set again. If the previous
        /// item had the SPECIAL_MULTIPLE effect, it first waits m_OpenRewardDelayTime. ClickSkipAll
        /// stops this coroutine.
        /// </summary>
        private IEnumerator PlayRewardAnimation()
        {
            int _iDisplayFinished = 0;
            while (_iDisplayFinished < m_RewardItemList.Count)
            {
                if (m_bCanDisplay)
                {
                    m_bCanDisplay = false;
                    if (_iDisplayFinished > 0 && m_RewardItemList[_iDisplayFinished - 1].m_EffectType ==
                        FH_CachaponRewardItemCtrl.EffectType.SPECIAL_MULTIPLE)
                    {
                        yield return new WaitForSeconds(m_OpenRewardDelayTime);
                    }
                    m_RewardItemList[_iDisplayFinished].Open();
                    _iDisplayFinished++;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Must run first: it disables collecting, copies the grid's cell sizes that SetTweenData
        /// uses, and stores the callbacks used throughout, then starts building items.
        /// </summary>
        public void SetInit(JSON _DataJs, Action _CollectEvent, Action _SkipEvent, Action<SoundIndex> _SoundPlay, bool _bFishBoat = false)
        {
            m_CollectBtn.isEnabled = false;

            m_fCellWidth = m_RewardRootGrid.cellWidth;
            m_fCellHeight = m_RewardRootGrid.cellHeight;

            m_CollectEvent = _CollectEvent;
            m_SkipEvent = _SkipEvent;
            m_SoundPlay = _SoundPlay;

            m_bFishBoatReward = _bFishBoat;

            m_CreateRewardCo = StartCoroutine(CreateRewardItem(_DataJs));
        }

        /// <summary>
        /// Does nothing before the items exist and after collecting is enabled. Otherwise it stops
        /// both sequencing coroutines, finishes every item through Skip and enables collecting
        /// straight away.
        /// </summary>
        public void ClickSkipAll()
        {
            if (!m_bCanSkip)
            {
                return;
            }

            if (m_SkipEvent != null)
            {
                m_SkipEvent();
            }

            if (m_SoundPlay != null)
            {
                m_SoundPlay(SoundIndex.BTN_CLICK);
            }

            if (m_SoundPlay != null)
            {
                m_SoundPlay(SoundIndex.CACHAPON_WIN);
            }

            if (m_FlyCoroutine != null)
            {
                StopCoroutine(m_FlyCoroutine);
            }

            if (m_DisplayCoroutine != null)
            {
                StopCoroutine(m_DisplayCoroutine);
            }

            ShowRewardWindow();
            CanCollectReward();
            for (int _iItem = 0; _iItem < m_RewardItemList.Count; _iItem++)
            {
                m_RewardItemList[_iItem].Skip();
            }
        }

        /// <summary>
        /// m_bCanDisplay is set to true so the first item opens as soon as PlayRewardAnimation
        /// starts. A single item opens at once; with zero items the else path runs and FlyReward
        /// ends immediately.
        /// </summary>
        public void ShowResult()
        {
            ShowRewardWindow();
            m_iItemTweenFinishNum = 0;
            if (m_RewardItemList.Count == 1)
            {
                m_RewardItemList[0].Open();
            }
            else
            {
                if (m_SoundPlay != null)
                {
                    m_SoundPlay(SoundIndex.MOVE_MULT_ITEM);
                }
                m_bCanDisplay = true;
                m_FlyCoroutine = StartCoroutine(FlyReward());
            }
        }

        /// <summary>
        /// Counts callbacks. Only the call that brings the count up to the item total starts
        /// PlayRewardAnimation, and any calls beyond the total are ignored.
        /// </summary>
        public void ItemTweenFinish()
        {
            if (m_iItemTweenFinishNum < m_RewardItemList.Count)
            {
                m_RewardItemList[m_iItemTweenFinishNum].m_bTweenFinished = true;
                m_iItemTweenFinishNum++;
                if (m_iItemTweenFinishNum == m_RewardItemList.Count)
                {
                    m_DisplayCoroutine = StartCoroutine(PlayRewardAnimation());
                }
            }
        }

        /// <summary>
        /// m_bCanDisplay is set even past the total, which releases PlayRewardAnimation's next
        /// open. The call that reaches the total enables collecting.
        /// </summary>
        public void ItemOpenFinish()
        {
            if (m_iItemOpenFinishNum < m_RewardItemList.Count)
            {
                m_RewardItemList[m_iItemOpenFinishNum].m_bOpenFinished = true;
                m_iItemOpenFinishNum++;
                if (m_iItemOpenFinishNum == m_RewardItemList.Count)
                {
                    CanCollectReward();
                }
            }
            m_bCanDisplay = true;
        }

        /// <summary>
        /// Closing goes through the base ClickXButton.
        /// </summary>
        public void ClickCollectBtn()
        {
            if (m_SoundPlay != null)
            {
                m_SoundPlay(SoundIndex.BTN_CLICK);
            }
            m_CollectBtn.isEnabled = false;
            ClickXButton(null);
        }
    }
}
