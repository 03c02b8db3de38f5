/*
 * Drives a debug overlay made of several readouts. SetSingal sets a latency icon and millisecond
 * text, Update refreshes FPS and memory about once per second and shows the length of the game
 * system's credit list queue, and SetFireStorm shows shot and hit counts. It subscribes to the
 * queue-removal event in Start and unsubscribes in OnDestroy. Each time the queue empties, it
 * compares the stored server money with the main player's UI money and shows any difference in
 * red.
 */
using ValriZo;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

namespace JallaNia
{
    public class UI_SignalPanel : MonoBehaviour
    {
        public Image m_Image;
        public Text m_Text;
        public Text m_FPS;
        public Text m_Memory;
        public Text m_TextServerCoin;
        public Text m_TextDifference;
        public Text m_TextListNum;
        public Sprite[] m_SignalValue = new Sprite[3];
        float FpsAccum;
        float FpsFrequency = 1.0f;
        float Frames;
        double m_ServerMoney;
        double m_UIMoney;
        double m_PlayerCoin;

        public void Start()
        {
            GameClient.Instance.getGameSystem().OnCreditListQueneRemove += CheckCreditListRemove;
        }
        public void SetSingal(double sec)
        {
            // Latency buckets: up to 100 ms picks sprite 0, above 100 through 250 picks 1, and
            // above 250 picks 2, so m_SignalValue needs three sprites; 180 ms, for example, shows
            // sprite 1.
            int singaltype = 0;
            if (sec <= 100)
                singaltype = 0;
            else if (sec > 100 && sec <= 250)
                singaltype = 1;
            else if (sec > 250)
                singaltype = 2;

            m_Image.sprite = m_SignalValue[singaltype];
            m_Text.text = sec.ToString("0") + " ms";
        }
        void Update()
        {
            FpsAccum += Time.deltaTime;
            ++Frames;

            //每秒取一次FPS
            if (FpsAccum > FpsFrequency)
            {
                // The rate is averaged over the elapsed window, so 61 frames in 1.02 s gives 59.8
                // FPS.
                float FPS = (Frames / FpsAccum);
                m_FPS.text = FPS.ToString("f1")+" FPS";
                FpsAccum = 0.0f;
                Frames = 0.0f;
                //取Memory
                m_Memory.text = (Profiler.GetTotalAllocatedMemory() / 1024 / 1024).ToString("0") + " M";
            }

            //檢查列隊個數
            if (m_TextListNum != null)
                m_TextListNum.text = "ListCount : " + GameClient.Instance.getGameSystem().m_CreditListQueue.Count;

        }

        public void SetServerCoin(double ServerCoin,double AddMoney = 0)
        {
        }

        public void SetUICoin()
        {
        }

        public void SetFireStorm()
        {
            m_TextServerCoin.text =  "Shoot "+ ValriZo.Global.Instance.m_ShootCount.ToString() + "  hit " + Global.Instance.m_HitCount.ToString() ;
            m_TextDifference.text = "FireStorm Total Time: " + Global.Instance.m_TotalTime;
        }

        private void CheckCreditListRemove()
        {
            // The comparison runs only once the queue is fully drained, not after each
            // intermediate removal.
            if(GameClient.Instance.getGameSystem().m_CreditListQueue.Count == 0)
            {
                //停止後執行更新，兌底
                double UIMoney = PlayerUIManager.Instance.GetPlayerUICtrl(GameClient.Instance.getGameSystem().getMainPlayerSeat()).GetUiMoney();
                if (m_ServerMoney != UIMoney)
                {
                    m_TextServerCoin.color = Color.red;
                    // Shows server money minus UI money formatted with "n", so 1200 against 1150
                    // gives a difference of 50.
                    m_TextDifference.text = (m_ServerMoney - UIMoney).ToString("n");
                }
                else
                {
                    m_TextServerCoin.color = Color.white;
                    m_TextDifference.text = string.Empty;
                }
            }
        }

        private void OnDestroy()
        {
            // This must mirror the subscription in Start, or the event would keep calling this
            // destroyed panel.
            GameClient.Instance.getGameSystem().OnCreditListQueneRemove -= CheckCreditListRemove;
        }

    }
}
