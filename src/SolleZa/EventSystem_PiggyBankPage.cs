/*
 * Shows a piggy bank page. The launch JSON is parsed into PiggyBankData, whose saved amount,
 * maximum amount and cooldown text fill labels, and whose picture URL is downloaded into a
 * texture. While data is loaded, Update rewrites the cooldown label about once per second. Clean
 * destroys the downloaded texture and drops the data.
 */
using UnityEngine;
using System.Collections;

namespace SolleZa
{
    public class EventSystem_PiggyBankPage : EventSystemPageBase
    {
        private PiggyBankData m_PiggyBankData = null;
        [SerializeField]
        private UILabel m_BankMoneyLabel = null;
        [SerializeField]
        private UILabel m_MaxBankMoneyLabel = null;
        [SerializeField]
        private UILabel m_ColdDownTimeLabel = null;
        [SerializeField]
        private UITexture m_PicTexture = null;

        private float m_DelayTime = 1f;

        public override void Start()
        {
            base.Start();
        }

        public override void Clean()
        {
            base.Clean();
            // Destroys the texture that GetTexture created from the download.
            if (m_PicTexture != null && m_PicTexture.mainTexture != null)
            {
                UnityEngine.GameObject.Destroy(m_PicTexture.mainTexture);
            }
            m_PiggyBankData = null;
        }

        #region Launch & SetUI

        public override void Root(JSON _JsData, EventSystemMessageWindow _EventSystemMessageWindow)
        {
            base.Root(_JsData, _EventSystemMessageWindow);

            Launch(_JsData);
        }

        public override void ResetUI(JSON _JsData)
        {
            // ResetUI does not call Clean; GetTexture destroys the old texture when the new one
            // arrives.
            base.ResetUI(_JsData);
            
            Launch(_JsData);
        }

        void Update()
        {
            if (m_PiggyBankData != null)
            {
                //Refresh the cold down time label once per second.
                m_DelayTime -= Time.deltaTime;
                if (m_DelayTime <= 0)
                {
                    // Adding one second rather than resetting keeps the overshoot: at -0.02 the
                    // timer becomes 0.98, so updates stay on a one-second cadence.
                    m_DelayTime++;
                    m_ColdDownTimeLabel.text = m_PiggyBankData.iColdDownTime;
                }
            }
        }

        void Launch(JSON _JsData)
        {
            // ParserData fails only for a null JSON, which shows an error popup and skips
            // m_OnSetUIFinish.
            bool isSuccess = ParserData(_JsData);

            if (!isSuccess)
            {
                PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, "PiggyBank Data Error ", null, null, false);
                return;
            }

            if (m_OnSetUIFinish != null)
            {
                m_OnSetUIFinish();
            }
        }

        bool ParserData(JSON _JsData)
        {
            if (_JsData != null)
            {
                m_DelayTime = 1f;
                m_PiggyBankData = new PiggyBankData(_JsData);
                m_BankMoneyLabel.text = m_PiggyBankData.dBackMoney.ToString("N0");
                m_MaxBankMoneyLabel.text = m_PiggyBankData.dMaxMoney.ToString("N0");
                m_ColdDownTimeLabel.text = m_PiggyBankData.iColdDownTime;
                // The timer starts at one second minus this frame's delta, so the first refresh in
                // Update comes about one second after launch.
                m_DelayTime -= Time.deltaTime;
                SetTexture();

                Debug.LogError("Back Money " + m_PiggyBankData.dBackMoney);
                return true;
            }
            return false;
        }

        private void SetTexture()
        {
            StartCoroutine(GetTexture(m_PiggyBankData.sPicUrl));
        }

        private IEnumerator GetTexture(string _sUrl)
        {
            WWW _www = new WWW(_sUrl);
            yield return _www;
            // On a download error, the previous texture is kept and only a log line is written.
            if (_www.error != null)
            {
                Debug.Log("[event] piggybank store " + _www.error, Debug.PrintLevel.all);
            }
            else
            {

                if (m_PicTexture.mainTexture != null)
                {
                    UnityEngine.GameObject.Destroy(m_PicTexture.mainTexture);
                }
                m_PicTexture.mainTexture = _www.texture;
                m_PicTexture.enabled = true;
            }
        }
        #endregion
    }


}
