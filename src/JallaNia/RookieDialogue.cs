/*
 * Shows a dialogue overlay of a picture, a talk frame, text and a button, hiding and showing each
 * part by setting its scale to zero or one and animating it with DOTween. Start subscribes to a
 * rookie-room finish event and a purchase-end event. The finish event runs once: it blocks the
 * screen with the mask, turns auto-shoot off, waits on a show-finish event and asks the lobby to
 * send a level-up command. When show-finish arrives, every part is hidden, and after one second
 * the picture, frame, level text (VIP or normal variant) and button scale in one after another. A
 * purchase end plays a similar sequence with sale text, and OnSaleConfirmBtn hides it all again.
 */
using DG.Tweening;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class RookieDialogue : MonoBehaviour
    {
        // 圖片
        [Header("image")]
        [SerializeField]
        GameObject m_LisaPic;
        [SerializeField]
        GameObject m_TalkFrame;

        [Header("Finish")]
        // 完成
        [SerializeField]
        GameObject m_FinishDialogueBtn;
        [SerializeField]
        GameObject m_FinishDialogueText;
        [SerializeField]
        GameObject m_FinishVipDialogueText;

        [Header("Sale")]
        // 促銷
        [SerializeField]
        GameObject m_SaleDialogueBtn;
        [SerializeField]
        GameObject m_SaleDialogueText;

        [Header("Other")]
        // 其它
        [SerializeField]
        GameObject m_UIMask;
        [SerializeField]
        GameObject m_ButtonText;
        /// <summary>
        /// Tween length for the picture in the finish sequence.
        /// </summary>
        [SerializeField]
        float m_FinishShowTime = 0.3f;
        /// <summary>
        /// Tween length for the frame in both sequences and for the picture in the sale sequence.
        /// </summary>
        [SerializeField]
        float m_SaleShowTime = 0.3f;
        [SerializeField]
        float m_DialogueShowTime = 0.3f;
        [SerializeField]
        float m_FinishDialogueShowTime = 1f;

        /// <summary>
        /// Both handlers stay attached until the matching event fires or, for the purchase event,
        /// until OnDestroy.
        /// </summary>
        void Start()
        {
            // 升等络属性对话框
            ValriZo.GameClient.Instance.getGameSystem().OnRookieRoomFinsihAction += OnRookieRoomFinishRefreshLv;
            // 购买结束
            PlayerUIManager.Instance.OnPurchaseEndAction += OnRookieRoomBuySale;
        }

        public void OnSaleConfirmBtn()
        {
            // Scale zero hides each part; OnRookieRoomFinish also calls this to reset every part
            // before animating.
            m_LisaPic.transform.localScale = Vector3.zero;
            m_TalkFrame.transform.localScale = Vector3.zero;
            m_SaleDialogueBtn.transform.localScale = Vector3.zero;
            m_SaleDialogueText.transform.localScale = Vector3.zero;
            m_ButtonText.transform.localScale = Vector3.zero;

            // Hiding the mask last removes the input block once the dialogue is gone.
            m_UIMask.transform.localScale = Vector3.zero;
        }

        // 升级属性回调
        void OnRookieRoomFinishRefreshLv()
        {
            // Auto-shoot is switched off while the dialogue covers the screen.
            WeaponManager.Instance.m_bAutoShootOn = false;
            m_UIMask.transform.localScale = Vector3.one;

            // Detaching here makes this handler one-shot.
            ValriZo.GameClient.Instance.getGameSystem().OnRookieRoomFinsihAction -= OnRookieRoomFinishRefreshLv;

            // The show-finish handler is attached before SendLevelUpCmd is called below.
            ValriZo.GameClient.Instance.getGameSystem().RookieRoomShowFinsihAction += OnRookieRoomFinish;

            if (GameLogic_Lobby.Instance != null)
            {
                GameLogic_Lobby.Instance.SendLevelUpCmd();
            }
        }

        void OnRookieRoomFinish()
        {
            ValriZo.GameClient.Instance.getGameSystem().RookieRoomShowFinsihAction -= OnRookieRoomFinish;
            
            // Clears any sale dialogue that is still showing; this also hides the mask, which is
            // turned on again just below.
            OnSaleConfirmBtn();

            WeaponManager.Instance.m_bAutoShootOn = false;
            m_UIMask.transform.localScale = Vector3.one;
            // After a one-second pause, each nested OnComplete starts the next step only when the
            // previous tween ends: picture, then frame, then text and button.
            DOVirtual.DelayedCall(1f, () =>
            {  
                /// 圖片
                m_LisaPic.transform.DOScale(Vector3.one, m_FinishShowTime).OnComplete(() =>
                {
                    /// 框框
                    m_TalkFrame.transform.DOScale(Vector3.one, m_SaleShowTime).OnComplete(() =>
                    {

                        // vip_lv above zero picks the VIP wording; both branches fill in
                        // PlayerLvUp.Instance.m_PlayerLv, so a PlayerLvUp instance must exist.
                        if (ValriZo.GameClient.Instance.getGameSystem().getMainPlayer().vip_lv > 0)
                        {
                            ChangeFinishText(m_FinishVipDialogueText, PlayerLvUp.Instance.m_PlayerLv);
                            m_FinishVipDialogueText.transform.localScale = Vector3.one;
                        }
                        else
                        {
                            ChangeFinishText(m_FinishDialogueText, PlayerLvUp.Instance.m_PlayerLv);
                            m_FinishDialogueText.transform.localScale = Vector3.one;
                        }
                        m_FinishDialogueBtn.transform.localScale = Vector3.one;
                        m_ButtonText.transform.localScale = Vector3.one;
                    });
                });
            });
        }

        void OnRookieRoomBuySale()
        {
            WeaponManager.Instance.m_bAutoShootOn = false;
            m_UIMask.transform.localScale = Vector3.one;
            m_LisaPic.transform.DOScale(Vector3.one, m_SaleShowTime).OnComplete(() =>
            {
                m_TalkFrame.transform.DOScale(Vector3.one, m_SaleShowTime).OnComplete(() =>
                {
                    m_SaleDialogueBtn.transform.localScale = Vector3.one;
                    // The sale text is filled with the item level limit from ArgsCtrl rather than
                    // the player level.
                    ChangeFinishText(m_SaleDialogueText, ArgsCtrl.Instance.m_iFishBagItemLvLimit);
                    m_SaleDialogueText.transform.localScale = Vector3.one;
                    m_ButtonText.transform.localScale = Vector3.one;
                });
            });
        }

        /// <summary>
        /// Uses the Text's current content as a format string with LV as argument {0}, e.g. "Lv
        /// {0}" with LV 5 becomes "Lv 5"; since the result replaces the text, the placeholder is
        /// gone and later calls leave it as is unless something restores it.
        /// </summary>
        void ChangeFinishText(GameObject DialogueText, int LV)
        {
            // A new builder per call keeps earlier output from being appended again.
            StringBuilder DialogueString = new StringBuilder();

            // The Text is taken from the object returned by the FishMultiLang component on the
            // dialogue or its children.
            GameObject Iprientobject = DialogueText.GetComponentInChildren<FishMultiLang>().GetCurrentGameObject();
            Text t = Iprientobject.GetComponent<Text>();

            t.text = DialogueString.AppendFormat(t.text, LV).ToString();
        }

        public void OnDestroy()
        {
            // Checked because PlayerUIManager may already be gone when this object is destroyed.
            if (PlayerUIManager.Instance != null)
            {
                PlayerUIManager.Instance.OnPurchaseEndAction -= OnRookieRoomBuySale;
            }
        }
    }
}
