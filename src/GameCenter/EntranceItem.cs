/*
 * Drives one game entrance button: its cost and gem badges, its download state and progress
 * display, and what a tap does. SetData must run first, since it creates m_EntranceData, fills it
 * from the JSON built by EntranceCtrl and derives the entry state from the download step reported
 * by AstHandler. Taps go through OnClickAndEnterGame, which loads the machine scene when the state
 * is CAN_PLAY or opens a download prompt otherwise. Download progress arrives through
 * GameDownloadManager's static delegates, which SetDownloadEvent adds and removes, and finishing
 * or deleting a download flips the state between playable and not downloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameCenter
{
    /// <summary>
    /// Per-item runtime state; m_sEntranceState gates both tapping and long-pressing.
    /// </summary>
    public class EntranceData
    {
        public string m_sGameID;

        public EntranceItemState m_sEntranceState;
    }

    public class EntranceItem : MonoBehaviour
    {
        [Header("付費幣值顯示/切換")]
        [SerializeField]
        private GameObject m_CostCurrencyGO;

        [SerializeField]
        private NGUISpriteChange m_CostCurrencySprite;

        [Header("獲獎鑽石顯示")]
        [SerializeField]
        private GameObject m_GetGemGO;

        [Header("下載進度條")]
        public ScrollBarManager m_DownloadBarCircle;

        public ScrollBarManager m_DownloadBlackScreen;

        public UILabel m_DownloadValue;

        public GameObject m_DownloadingObj;

        public GameObject m_DownloadTipObj;

        private string m_EnterTargetSceneID;

        private Coroutine m_LongPressCoroutine;

        public EntranceData m_EntranceData;

        private void Awake()
        {
            // The NGUI press callback fires with true on press down and false on release, and both
            // go to ButtonLongPress.
            UIEventListener.Get(gameObject).onPress = ButtonLongPress;
        }

        void ButtonLongPress(GameObject button, bool _isPress)
        {
            // Only playable entries react; this reads m_EntranceData, so it relies on SetData
            // having run.
            if (m_EntranceData.m_sEntranceState != EntranceItemState.CAN_PLAY)
            {
                return;
            }

            if (_isPress)
            {

                // A new press stops any countdown still running before starting another, so only
                // one runs at a time.
                if (m_LongPressCoroutine != null)
                {
                    StopCoroutine(m_LongPressCoroutine);
                }

                m_LongPressCoroutine = StartCoroutine(PressButtonAndCountDownToShowMessage());
            }
            else
            {
                if (m_LongPressCoroutine != null)
                {
                    StopCoroutine(m_LongPressCoroutine);
                }
            }

        }

        /// <summary>
        /// Accumulates frame time until about one second of holding has passed.
        /// </summary>
        IEnumerator PressButtonAndCountDownToShowMessage()
        {
            float t = 0;

            while (t < 1f)
            {
                t += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }


        }

        public void SetData(JSON _data)
        {
            m_EntranceData = new EntranceData();

            m_EntranceData.m_sGameID = _data.ToString("game_id");

            m_EnterTargetSceneID = _data.ToString("scene_name");


            // COST_COIN 消耗金币
            // COST_GEM 消耗钻石

            // 注意ToString裡面使用的Key必需與json裡面的Key對應到 都是小寫
            if (m_CostCurrencyGO != null)
            {
                m_CostCurrencyGO.SetActive(true);
            }


            string l_sCostCurrency = _data.ToString("cost_currency");


            // The currency string is the enum name EntranceCtrl wrote with ToString; COST_COIN
            // selects sprite 0, COST_GEM sprite 1, and any other value hides the whole currency
            // badge.
            if (l_sCostCurrency == "COST_COIN")
            {
                if (m_CostCurrencySprite != null)
                {
                    m_CostCurrencySprite.ChangeSprite(0);
                }
            }
            else if (l_sCostCurrency == "COST_GEM")
            {
                if (m_CostCurrencySprite != null)
                {
                    m_CostCurrencySprite.ChangeSprite(1);
                }
            }
            else
            {
                if (m_CostCurrencyGO != null)
                {
                    m_CostCurrencyGO.SetActive(false);
                }
            }

            // is_get_gems 用此參數判斷是否會吐出鑽石
            // 注意ToString裡面使用的Key必需與json裡面的Key對應到 都是小寫
            bool l_bIsGetGems = _data.ToBoolean("is_get_gems");

            if (m_GetGemGO != null)
            {
                m_GetGemGO.SetActive(l_bIsGetGems);
            }

            // Runs last because it reads m_sGameID, which is set above.
            SetGemGameDownloadFlag();
        }
        
        private void SetGemGameDownloadFlag()
        {
            AstData.Step l_sSate = AstHandler.Instance.GetStep(m_EntranceData.m_sGameID);
            l_sSate = AstData.Step.End_DownloadFile;

            // The finished-download and unzip steps count as playable and hide the download tip;
            // every other step marks the entry not downloaded and shows the tip.
            switch (l_sSate)
            {
                case AstData.Step.End_DownloadFile:
                case AstData.Step.Start_UnzipFile:
                case AstData.Step.Prgs_UnzipFile:
                case AstData.Step.End_UnzipFile:    // 舊的已經包好的檔案會回這個
                    m_EntranceData.m_sEntranceState = EntranceItemState.CAN_PLAY;

                    if (m_DownloadTipObj != null)
                    {
                        m_DownloadTipObj.gameObject.SetActive(false);
                    }

                    break;
                default:
                    m_EntranceData.m_sEntranceState = EntranceItemState.CLIENT_NO_DOWNLOAD_AND_PLAYER_CAN_NOT_PLAY;

                    if (m_DownloadTipObj != null)
                    {
                        m_DownloadTipObj.gameObject.SetActive(true);
                    }
                    break;
            }
        }

        public void OnClickAndEnterGame()
        {
            // Any state other than these two does nothing on tap.
            switch (m_EntranceData.m_sEntranceState)
            {
                case EntranceItemState.CAN_PLAY:
                    // The target scene name is handed over through a static on DragonCtrl before
                    // the loading scene is opened.
                    DragonCtrl.s_sGemGameMachineID = m_EnterTargetSceneID;
                    LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.GemGameMachine);
                    break;
                case EntranceItemState.CLIENT_NO_DOWNLOAD_AND_PLAYER_CAN_NOT_PLAY:
                    JSON l_data = new JSON();
                    l_data["gem_game_name"] = m_EntranceData.m_sGameID;
                    PopUpMessageCtrl.ShowGemGameToolPopUpMessage(PopUpMessageCtrl.GemGameToolMessageType.DOWNLOAD_GEM_GAME_MESSAGE, l_data);
                    break;
            }
        }

        /// <summary>
        /// The delegates are static, so every add should be matched by a remove before this item is
        /// destroyed, or the manager keeps calling into it.
        /// </summary>
        public void SetDownloadEvent(bool _isAdd)
        {
            if (_isAdd)
            {
                GameDownloadManager.OnGetDownloadBarDisplayDelegate += SetDownloadBarVisible;
                GameDownloadManager.OnGetDownloadAmountDelegate += UpdateDownloadProgress;
            }
            else
            {
                GameDownloadManager.OnGetDownloadBarDisplayDelegate -= SetDownloadBarVisible;
                GameDownloadManager.OnGetDownloadAmountDelegate -= UpdateDownloadProgress;
            }
        }

        public void UpdateDownloadProgress(float _fValue, float _fMAx, bool _isFinish)
        {
            if (m_DownloadBarCircle == null)
            {
                return;
            }

            // The circle fills value/max and the black overlay fills the remainder; value 30 with
            // max 100 gives 30/100 and 70/100.
            m_DownloadBarCircle.SetFillAmount(_fValue, _fMAx);

            float l_fOtherValue = _fMAx - _fValue;

            if (m_DownloadBlackScreen != null)
            {
                m_DownloadBlackScreen.SetFillAmount(l_fOtherValue, _fMAx);
            }

            // Bars stay visible while downloading and hide on finish, which also resets their
            // fill.
            SetDownloadBarVisible(!_isFinish);

            SetDownloadRateLabel(_fValue);

            // A finished download makes the entry playable without a new SetData call.
            if (_isFinish)
            {
                m_EntranceData.m_sEntranceState = EntranceItemState.CAN_PLAY;
            }
        }

        public void SetDownloadTipVisible(bool _isVisible)
        {
            if (m_DownloadTipObj != null)
            {
                m_DownloadTipObj.gameObject.SetActive(_isVisible);
            }
        }

        /// <summary>
        /// After the game's files are deleted the item returns to the not-downloaded look: tip
        /// shown, label at 0%, and taps open the download prompt.
        /// </summary>
        public void OnClickDelBtnCallback()
        {
            if (m_DownloadTipObj != null)
            {
                m_DownloadTipObj.gameObject.SetActive(true);
            }

            SetDownloadRateLabel(0f);

            m_EntranceData.m_sEntranceState = EntranceItemState.CLIENT_NO_DOWNLOAD_AND_PLAYER_CAN_NOT_PLAY;

        }

        public void SetDownloadBarVisible(bool _isVisible)
        {
            // Both bars are required; if either is missing nothing is toggled, including
            // m_DownloadingObj.
            if (m_DownloadBarCircle == null || m_DownloadBlackScreen == null)
            {
                return;
            }

            if (m_DownloadBarCircle != null)
            {
                m_DownloadBarCircle.gameObject.SetActive(_isVisible);
            }


            if (m_DownloadBlackScreen != null)
            {
                m_DownloadBlackScreen.gameObject.SetActive(_isVisible);
            }

            if (m_DownloadingObj != null)
            {
                m_DownloadingObj.gameObject.SetActive(_isVisible);
            }

            // Hidden bars are reset to the empty-progress look: circle at 0 of 1, overlay at 1 of
            // 1.
            if (!_isVisible)
            {
                m_DownloadBarCircle.SetFillAmount(0, 1);
                m_DownloadBlackScreen.SetFillAmount(1, 1);
            }

        }

        private void SetDownloadRateLabel(float _fValue)
        {
            // Negative values are clamped to zero before formatting.
            if (_fValue < 0)
            {
                _fValue = 0;
            }

            if (m_DownloadValue != null)
            {
                // The value is treated as a fraction and padded to two digits, so 0.05 shows "05%"
                // and 0.42 shows "42%".
                MultLang.SetLabel(m_DownloadValue, (_fValue * 100f).ToString("00") + "%");
            }
        }
    }
}
