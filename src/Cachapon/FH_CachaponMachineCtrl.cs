/*
 * Drives one gacha machine display: downloads its machine and currency pictures, fills the win
 * item slots, and plays animations and tweens on request. InitSet sets the picture URLs, the
 * currency label, the animation-event hook and the item slots, then starts polling UpdateStatus
 * every 0.1 s. UpdateStatus is a one-pass state machine. It starts both downloads, waits until
 * each finishes or passes a 7 s timeout, applies the textures it got, then calls the finish
 * callback and stops polling. ClickMachine plays the start animation and, after a configurable
 * delay, cross-fades to the end animation. OnDestroy destroys only the textures this object
 * downloaded and applied.
 */
using Cachapon;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;

using Items;
using Ark;

namespace Cachapon
{
    public class FH_CachaponMachineCtrl : MonoBehaviour
    {


        // + Variable + Structure ++++++++++++++++++++++++++++++++

        #region +Public Variable

        public Transform m_MachineTrans;

        /// <summary>
        /// InitSet points this component's m_SetBool at SwitchBool, so animation events can toggle
        /// the machine collider.
        /// </summary>
        public FH_CachaponAniEvent m_AniEvent;

        /// <summary>
        /// 下載記錄檔
        /// </summary>
        public DownLoadData m_MachinePic = new DownLoadData();
        public DownLoadData m_CurrencyPic = new DownLoadData();

        /// <summary>
        /// Returns whatever the currency UITexture currently shows. That is the downloaded texture
        /// once it has been applied, and the serialized one otherwise.
        /// </summary>
        public Texture GetCurrencyTexture { get { return m_CurrencyTexture.mainTexture; } }

        /// <summary>
        /// True once the currency texture was downloaded and applied, which also means OnDestroy
        /// will destroy it.
        /// </summary>
        public bool GetCurrencyStatus { get { return m_CurrencyPic.m_bDeletePic; } }
        #endregion

        #region +Public Structure

        /// <summary>
        /// Tracks one picture fetch. m_bDownLoadFinish is set by the coroutine itself, or by
        /// UpdateStatus when the fetch times out.
        /// </summary>
        public class DownLoadData
        {
            public string m_sPicUrl = string.Empty;

            public Texture m_PicTexture = null;

            /// <summary>
            /// Set when no local copy exists, so bytes fetched from the remote URL are written to
            /// the device after a successful download.
            /// </summary>
            public bool m_bSavePic = false;

            public bool m_bDownLoadFinish = false;

            /// <summary>
            /// Set by UpdateStatus when the texture is applied to a UITexture. OnDestroy destroys
            /// the texture only when this is true.
            /// </summary>
            public bool m_bDeletePic = false;

            /// <summary>
            /// Reset right before the request is sent. UpdateStatus compares it against
            /// m_fLoadDefaultTime.
            /// </summary>
            public Timer m_DownLoadTimer = new Timer();
            /// <summary>
            /// Loads from the local cache when DragonCtrl knows a local file name for the URL.
            /// Otherwise it fetches the URL directly and marks the result to be saved.
            /// </summary>
            public IEnumerator DownLoadPic()
            {
                string sLocalFile = DragonCtrl.GetLocalFilename(m_sPicUrl);
                string _sFilePath = string.Empty;

                //沒有找到直接下載
                if (string.IsNullOrEmpty(sLocalFile))
                {
                    _sFilePath = m_sPicUrl;
                    m_bSavePic = true;
                }
                else
                {
                    _sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, sLocalFile);
                }

                m_DownLoadTimer.Reset();
                UnityWebRequest _req = UnityWebRequestTexture.GetTexture(_sFilePath);

                yield return _req.SendWebRequest();

                // Success needs no error and a body longer than 10 bytes. Anything shorter counts
                // as a failure.
                if (_req.error == null && _req.isNetworkError == false && _req.downloadHandler.data.Length > 10)
                {
                    m_PicTexture = ((DownloadHandlerTexture)_req.downloadHandler).texture;

                    if (string.IsNullOrEmpty(_sFilePath) == false && m_bSavePic == true)
                    {
                        // The saved file name is the text after the last '/', for example
                        // ".../pics/a.png" becomes "a.png".
                        string sPicName = _sFilePath.Substring(_sFilePath.LastIndexOf('/') + 1);
                        BaseFunc.SaveFileToDevice(_req.downloadHandler.data, Downloader.GetLocalPath(Downloader.FileType.ADPic), sPicName);
                    }
                }
                else
                {
                    // With no texture, DOWNLOAD_COMPLETE leaves the UITexture's existing texture
                    // in place.
                    m_PicTexture = null;
                    m_bDeletePic = false;
                }
                // Reached on both the success and the failure path, so UpdateStatus never waits on
                // a request that has completed.
                m_bDownLoadFinish = true;
            }
        }
        #endregion
        #region +Enum

        /// <summary>
        /// m_State is never assigned before the first poll, so it starts at the first member,
        /// READY_TO_DOWNLOAD, and the first UpdateStatus call begins the downloads.
        /// </summary>
        private enum MachineState
        {
            READY_TO_DOWNLOAD,
            DOWNLOADING,
            DOWNLOAD_COMPLETE,
            IDLE,
        }

        /// <summary>
        /// Holds the light and bubble for one slot. These are indexed in parallel with
        /// m_WinItemsAry.
        /// </summary>
        [Serializable]
        public struct WinList
        {
            public GameObject m_Light;
            public GameObject m_Bubble;
        }
        #endregion

        #region +Private Variable
        [SerializeField] private Animator m_MachineAni;

        [SerializeField] private GameObject[] m_MachineEffect;

        [SerializeField] private GameObject m_FakeToy;
        [SerializeField] private float m_fWaitLoopAni;

        //Tween相關
        [SerializeField] private TweenScale m_TweenScale;
        [SerializeField] private TweenAlpha m_TweenAlpha;

        [SerializeField] private UIWidgetGrid m_CurrencyGrid;
        [SerializeField] private UILabel m_UserCurrencyLabel;
        [SerializeField] private UITexture m_PicTexture;
        [SerializeField] private UITexture m_CurrencyTexture;

        [SerializeField] private ItemObjCtrl[] m_WinItemsAry;

        [SerializeField] private UILabel m_TestLabel;

        [SerializeField] private WinList[] m_WinListGobj;

        [SerializeField] private GameObject m_EventGobj;

        [SerializeField] private BoxCollider m_MachineCollider;

        private MachineState m_State;
        /// <summary>
        /// Starts at IDLE so it differs from m_State's default. It is only recorded and is not read
        /// by the switch.
        /// </summary>
        private MachineState m_StateLast = MachineState.IDLE;

        private string m_sLastAniState = "idle";

        private System.Action m_FinisgEvent;

        private Coroutine m_AniCoroutine;

        private Coroutine m_MachinePicCoroutine;
        private Coroutine m_CurrencyPicCoroutine;

        /// <summary>
        /// Timeout in seconds for each picture, checked on every 0.1 s poll.
        /// </summary>
        private float m_fLoadDefaultTime = 7f;
        #endregion

        /// <summary>
        /// Call once per machine. The downloads do not begin until the first UpdateStatus poll,
        /// which this method schedules at its end.
        /// </summary>
        public void InitSet(string _sPicUrl, string _sCurrencyPicUrl ,double _dCurrency, string _sCurrencyType, List<ItemInfo> _ItemList, bool _bEvent, System.Action _FinishEvent)
        {
            m_MachinePic.m_sPicUrl = _sPicUrl;
            m_CurrencyPic.m_sPicUrl = _sCurrencyPicUrl;

            //Cachapon number

            SetCurrencyGrid(_dCurrency);

            m_AniEvent.m_SetBool = SwitchBool;

            m_EventGobj.SetActive(_bEvent);

            //Cachpon Item Drop

            for (int i = 0; i < m_WinItemsAry.Length; i++)
            {
                if (i < _ItemList.Count)
                {
                    // Enum.Parse needs the name to match a SpecialItemType member exactly, so only
                    // these three names take this path.
                    if (_ItemList[i].m_sItemName == "Coin" || _ItemList[i].m_sItemName == "Gem" || _ItemList[i].m_sItemName == "Ticket") //由於Item表沒有Currency的對應ID，所以先寫死
                    {
                        ItemObjCtrl.SpecialItemType eSpecialItemType = (ItemObjCtrl.SpecialItemType)System.Enum.Parse(typeof(ItemObjCtrl.SpecialItemType), _ItemList[i].m_sItemName);
                        m_WinItemsAry[i].SetSpecialItem(eSpecialItemType, _ItemList[i].m_DynamicData.Amount);
                    }
                    else
                    {
                        m_WinItemsAry[i].SetItem(_ItemList[i].m_StaticData, _ItemList[i].m_DynamicData, ItemObjCtrl.ClickEvent.DoNothing);
                    }
                }
                else
                {
                    // Slots beyond the item count are hidden. Their light and bubble are hidden
                    // only when m_WinListGobj is long enough to reach that index.
                    m_WinItemsAry[i].gameObject.SetActive(false);
                    if (i < m_WinListGobj.Length)
                    {
                        m_WinListGobj[i].m_Light.SetActive(false);
                        m_WinListGobj[i].m_Bubble.SetActive(false);
                    }
                }
            }


            m_FinisgEvent = _FinishEvent;

            // InvokeRepeating with a delay of 0 calls UpdateStatus right away and then every 0.1
            // s, until the IDLE state cancels it.
            InvokeRepeating("UpdateStatus", 0f, 0.1f);
        }


        public void SetCurrencyGrid(double _dCurrency)
        {
            // "N0" formats with group separators and no decimals under the current culture. For
            // example, 1234567.8 becomes "1,234,568" in a culture that uses commas.
            m_UserCurrencyLabel.text = _dCurrency.ToString("N0");
            m_CurrencyGrid.InitSize();
        }
        #region +Animation

        /// <summary>
        /// SetActive is only called on effects whose activeInHierarchy differs from the wanted
        /// state.
        /// </summary>
        public void SetMachineParticle(bool _bActive)
        {
            for (int i = 0; i < m_MachineEffect.Length; i++)
            {
                if (m_MachineEffect[i].activeInHierarchy != _bActive)
                {
                    m_MachineEffect[i].SetActive(_bActive);
                }
            }
        }

        public void SetAniBool(string _sName, bool _bActive)
        {
            m_MachineAni.SetBool(_sName, _bActive);
        }

        /// <summary>
        /// Does nothing if this is already the last state played, so repeated calls do not restart
        /// the clip. It also stops a pending WaitLoopAni, so a delayed "Cachapon_End" cannot
        /// override the new state. With a fade it cross-fades over 0.2; otherwise it plays from
        /// normalized time 0.
        /// </summary>
        public void SetAniState(string _sName, bool _bFade = false)
        {
            if (m_sLastAniState != _sName)
            {
                if (m_AniCoroutine != null)
                {
                    StopCoroutine(m_AniCoroutine);
                    m_AniCoroutine = null;
                }
                if (_bFade) m_MachineAni.CrossFade(_sName, 0.2f);
                else m_MachineAni.Play(_sName, -1, 0);
                m_sLastAniState = _sName;
            }
        }

        /// <summary>
        /// Normalized time 1 jumps straight to the last frame of the state. Unlike SetAniState, it
        /// leaves any pending WaitLoopAni running.
        /// </summary>
        public void SetAniEnd(string _sName)
        {
            m_MachineAni.Play(_sName, -1, 1);
            m_sLastAniState = _sName;
        }

        public void SetLayerWeight(int _iIndex, float _fWeight)
        {
            m_MachineAni.SetLayerWeight(_iIndex, _fWeight);
        }
        #endregion

        #region +Tween

        /// <summary>
        /// ResetToBeginning runs before the tween is enabled, so it always starts from _Fromv3 even
        /// if it ran before.
        /// </summary>
        public void SetScaleTo(Vector3 _Fromv3, Vector3 _Tov3, UITweener.Method _Method, float _fDuration)
        {
            m_TweenScale.from = _Fromv3;
            m_TweenScale.to = _Tov3;
            m_TweenScale.duration = _fDuration;
            m_TweenScale.method = _Method;
            m_TweenScale.ResetToBeginning();
            m_TweenScale.enabled = true;
        }

        /// <summary>
        /// Same reset-then-enable order as SetScaleTo, applied to the alpha tween.
        /// </summary>
        public void SetAlpha(int _iFrom, int _iTo, UITweener.Method _Method, float _fDuration)
        {
            m_TweenAlpha.from = _iFrom;
            m_TweenAlpha.to = _iTo;
            m_TweenAlpha.duration = _fDuration;
            m_TweenAlpha.method = _Method;
            m_TweenAlpha.ResetToBeginning();
            m_TweenAlpha.enabled = true;
        }
        #endregion
        /// <summary>
        /// Stops any earlier wait, so only one delayed switch to "Cachapon_End" is ever pending.
        /// </summary>
        public void CachaponLoopStart()
        {
            if (m_AniCoroutine != null)
            {
                StopCoroutine(m_AniCoroutine);
                m_AniCoroutine = null;
            }
            m_AniCoroutine = StartCoroutine(WaitLoopAni());
        }

        public void SwitchFakeToy(bool _bActive)
        {
            if (m_FakeToy.activeInHierarchy != _bActive)
            {
                m_FakeToy.SetActive(_bActive);
            }
        }

        #region +Event

        /// <summary>
        /// SetAniState runs first and clears any old wait. CachaponLoopStart then schedules the
        /// cross-fade to "Cachapon_End" after m_fWaitLoopAni seconds.
        /// </summary>
        public void ClickMachine()
        {
            SetAniState("Cachapon_Start");
            CachaponLoopStart();
        }

        /// <summary>
        /// Only AVOID_CANCEL is handled. A true value disables the machine collider so it cannot be
        /// clicked, and false enables it again.
        /// </summary>
        public void SwitchBool(SetBoolType _Type, bool _bValue)
        {
            if (_Type == SetBoolType.AVOID_CANCEL)
            {
                //到底要避免關閉使用bool還是直接用值
                SwitchCollider(!_bValue);
            }
        }

        public void SwitchCollider(bool _bActive)
        {
            m_MachineCollider.enabled = _bActive;
        }

        #endregion

        #region +Test

        public void SetTestLabel(string _iID, int _iIndex)
        {
        }
        #endregion

        #region +Update

        /// <summary>
        /// Polled every 0.1 s from InitSet. Each state moves forward at most one step per poll, and
        /// IDLE runs once before polling stops.
        /// </summary>
        private void UpdateStatus()
        {
            if (m_State != m_StateLast)
            {
                m_StateLast = m_State;
            }

            switch (m_State)
            {
                case MachineState.READY_TO_DOWNLOAD:
                    m_MachinePicCoroutine = StartCoroutine(m_MachinePic.DownLoadPic());
                    m_CurrencyPicCoroutine = StartCoroutine(m_CurrencyPic.DownLoadPic());
                    m_State = MachineState.DOWNLOADING;
                    break;

                case MachineState.DOWNLOADING:
                    // A picture that has not finished within the timeout has its coroutine stopped
                    // and is marked finished with no texture, so a slow request cannot block the
                    // other state transitions.
                    if (!m_MachinePic.m_bDownLoadFinish && m_MachinePic.m_DownLoadTimer.IsAbove(m_fLoadDefaultTime))
                    {
                        if (m_MachinePicCoroutine != null) StopCoroutine(m_MachinePicCoroutine);
                        m_MachinePic.m_PicTexture = null;
                        m_MachinePic.m_bDownLoadFinish = true;
                    }

                    if (!m_CurrencyPic.m_bDownLoadFinish && m_CurrencyPic.m_DownLoadTimer.IsAbove(m_fLoadDefaultTime))
                    {
                        if (m_CurrencyPicCoroutine != null) StopCoroutine(m_CurrencyPicCoroutine);
                        m_CurrencyPic.m_PicTexture = null;
                        m_CurrencyPic.m_bDownLoadFinish = true;
                    }

                    // Both pictures must be settled, whether loaded or timed out, before the
                    // textures are applied.
                    if (m_MachinePic.m_bDownLoadFinish && m_CurrencyPic.m_bDownLoadFinish)
                    {
                        m_State = MachineState.DOWNLOAD_COMPLETE;
                    }

                    break;

                case MachineState.DOWNLOAD_COMPLETE:
                    // Only textures that loaded are applied. m_bDeletePic marks them as owned by
                    // this object, to be destroyed in OnDestroy.
                    if (m_MachinePic.m_PicTexture != null)
                    {
                        m_PicTexture.mainTexture = m_MachinePic.m_PicTexture;
                        m_MachinePic.m_bDeletePic = true;
                    }

                    if (m_CurrencyPic.m_PicTexture != null)
                    {
                        m_CurrencyTexture.mainTexture = m_CurrencyPic.m_PicTexture;
                        m_CurrencyPic.m_bDeletePic = true;
                    }

                    m_State = MachineState.IDLE;
                    break;

                case MachineState.IDLE:
                    // Only the DownLoadData references are cleared here; the UITextures still hold
                    // the textures.
                    m_MachinePic.m_PicTexture = null;
                    m_CurrencyPic.m_PicTexture = null;
                    if (m_FinisgEvent != null)
                    {
                        m_FinisgEvent();
                    }

                    // Stopping the poll here means the finish callback runs exactly once per
                    // InitSet.
                    CancelInvoke("UpdateStatus");
                    break;
            }
        }
        #endregion

        #region +Coroutine
        private IEnumerator WaitLoopAni()
        {
            yield return new WaitForSeconds(m_fWaitLoopAni);
            SetAniState("Cachapon_End", true);
        }
        #endregion



        #region +Util
        /// <summary>
        /// Stops every coroutine, including downloads still in progress. Textures are destroyed
        /// only if their flag is set, so a texture assigned in the scene and never flagged is left
        /// alone.
        /// </summary>
        private void OnDestroy()
        {

            if (m_AniCoroutine != null)
            {
                StopCoroutine(m_AniCoroutine);
                m_AniCoroutine = null;
            }

            StopAllCoroutines();

            if (m_PicTexture.mainTexture != null && m_MachinePic.m_bDeletePic == true)
            {
                Destroy(m_PicTexture.mainTexture);
            }

            if (m_CurrencyTexture.mainTexture != null && m_CurrencyPic.m_bDeletePic == true)
            {
                Destroy(m_CurrencyTexture.mainTexture);
            }
        }
        #endregion
    }
}
