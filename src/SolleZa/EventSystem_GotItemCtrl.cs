/*
 * Attaches in-game widgets for the activity store and monopoly events while those events are
 * active, and animates reward gains on them from server responses. Init finds the hook transform
 * on the down bar and starts SetupEventSystemUI, which instantiates each active event's prefab
 * under this object and links its widget's Callback to the icon's fly callback. If either widget
 * exists, it subscribes to the social notice broadcast, and each broadcast removes any widget
 * whose event has ended. ReceiveResponse plays the activity_coin and monopoly_dice counts on
 * whichever widget is still present, and MonoRef exposes the live instance statically.
 */
using System.Collections;
using UnityEngine;

namespace SolleZa
{
    public class EventSystem_GotItemCtrl : MonoBehaviour
    {
        /// <summary>
        /// First transform of the down bar's PositionHook; stays null if the bar or hook is
        /// missing.
        /// </summary>
        private Transform m_ItemHook;

        /// <summary>
        /// Widgets for each event; null means the event was not active at setup or has since been
        /// removed.
        /// </summary>
        private EventSystem_ActivityCoin m_ActivityCoin;
        private EventSystem_ActivityCoin m_MonopolyItem;

        private EventSystem_ActivityStoreInGameIcon m_ActivityInGameIcon;
        private EventSystem_ActivityStoreInGameIcon m_MonopolyInGameIcon;

        public void Init(Transform downbarTransform)
        {
            if (downbarTransform != null)
            {
                var posCol = downbarTransform.GetComponent<PositionHook>();
                if (posCol != null)
                    m_ItemHook = posCol.GetTransformByIndex(0);
            }
            StartCoroutine(SetupEventSystemUI(gameObject.transform));
        }

        IEnumerator SetupEventSystemUI(Transform uiRoot)
        {
            //是否開啟活動商店活動
            if (SocialNoticeBroadcastCtrl.Instance.CheckEventArrival("event_activity_store"))
            {
                GameObject prefab = BundleCtrl.Instance.GetResObject("ActivityStoreInGameUI") as GameObject;
                if (prefab != null)
                {
                    GameObject uiGameObj = GameObject.Instantiate(prefab, uiRoot);
                    if (uiGameObj != null)
                    {
                        m_ActivityInGameIcon = uiGameObj.GetComponent<EventSystem_ActivityStoreInGameIcon>();
                        m_ActivityCoin = m_ActivityInGameIcon.GotItemTransform.GetComponent<EventSystem_ActivityCoin>();
                        m_ActivityCoin.Callback = m_ActivityInGameIcon.CoinFlyCallback;
                    }
                    // A frame passes after each prefab is created, before the next event is
                    // checked.
                    yield return null;
                }
            }

            //是否開啟大富翁活動
            if (SocialNoticeBroadcastCtrl.Instance.CheckEventArrival("event_monopoly"))
            {
                GameObject prefab = BundleCtrl.Instance.GetResObject("MonopolyInGameUI") as GameObject;
                if (prefab != null)
                {
                    GameObject uiGameObj = GameObject.Instantiate(prefab, uiRoot);
                    if (uiGameObj != null)
                    {
                        m_MonopolyInGameIcon = uiGameObj.GetComponent<EventSystem_ActivityStoreInGameIcon>();
                        m_MonopolyItem = m_MonopolyInGameIcon.GotItemTransform.GetComponent<EventSystem_ActivityCoin>();
                        m_MonopolyItem.Callback = m_MonopolyInGameIcon.CoinFlyCallback;
                    }
                    yield return null;
                }
            }

            // The subscription is made only if at least one widget was created; removing it in
            // OnDestroy is a no-op when it was never added.
            if (m_MonopolyItem != null || m_ActivityCoin != null)
            {
                if (SocialNoticeBroadcastCtrl.Instance != null)
                {
                    SocialNoticeBroadcastCtrl.Instance.OnGetSocialNoticeBroadcast += this.OnGetSocialNoticeBroadcast;
                }
            }
        }

        /// <summary>
        /// Removes the UI of each event that is no longer active and nulls its references so
        /// ReceiveResponse skips it.
        /// </summary>
        public void OnGetSocialNoticeBroadcast()
        {
            if (m_MonopolyItem != null
                && !SocialNoticeBroadcastCtrl.Instance.CheckEventArrival("event_monopoly"))
            {
                if (m_MonopolyInGameIcon != null)
                    DestroyImmediate(m_MonopolyInGameIcon.gameObject);
                m_MonopolyInGameIcon = null;
                m_MonopolyItem = null;
            }

            if (m_ActivityCoin != null
                && !SocialNoticeBroadcastCtrl.Instance.CheckEventArrival("event_activity_store"))
            {
                if (m_ActivityInGameIcon != null)
                    DestroyImmediate(m_ActivityInGameIcon.gameObject);
                m_ActivityInGameIcon = null;
                m_ActivityCoin = null;
            }
        }

        void Awake()
        {
            // Static access to the current instance; if more than one exists, the last to wake
            // wins, and OnDestroy clears it.
            MonoRef = this;
        }

        void OnDestroy()
        {
            if (SocialNoticeBroadcastCtrl.Instance != null)
            {
                SocialNoticeBroadcastCtrl.Instance.OnGetSocialNoticeBroadcast -= this.OnGetSocialNoticeBroadcast;
            }
            MonoRef = null;
        }

        public void ReceiveResponse(JSON jsonValue)
        {
            if (jsonValue != null)
            {
                // Missing or non-positive counts, or an absent widget, play nothing.
                int coin = jsonValue.ToInt("activity_coin");
                if (coin > 0 && m_ActivityCoin != null)
                {
                    m_ActivityCoin.Play(coin);
                }

                int monopolyDice = jsonValue.ToInt("monopoly_dice");
                if (monopolyDice > 0 && m_MonopolyItem != null)
                {
                    m_MonopolyItem.Play(monopolyDice);
                }
            }
        }

        public static EventSystem_GotItemCtrl MonoRef = null;
    }
}
