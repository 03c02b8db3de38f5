using System;
using UnityEngine;

namespace ScratchLottory
{
    /// <summary>
    /// The big-prize window: shows the winning card uncovered with the prize effect; closing it calls
    /// back so the card run goes on.
    /// </summary>
    public class ScratchCardGetPrize : PopUpMessageBase
    {
        [SerializeField] private ScratchCardCtrl m_Card;

        private Action m_CloseCallback;

        public void Show(Texture _bg, Texture _cover, int _iType, int _iLayout, JSON _cardResult, bool _bMultiple, Action _closeCallback)
        {
            m_CloseCallback = _closeCallback;
            m_Card.SetImageAndRecovery(_bg, _cover);
            if (m_Card.LoadLotteryNumberModule(_iType, _iLayout, _cardResult))
            {
                m_Card.ShowResult(_cardResult, true);
            }
            m_Card.SetGetPrizeEffectActive(true, !_bMultiple);
        }

        public override void ClickXButton(JSON js = null)
        {
            Action callback = m_CloseCallback;
            m_CloseCallback = null;
            base.ClickXButton(js);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
