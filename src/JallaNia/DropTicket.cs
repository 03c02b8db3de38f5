/*
 * Shows a dropped ticket count, then after 1.5 s flies it to a collect point over 0.5 s and
 * despawns it. If the ticket belongs to the local player, its value is passed to the ticket board.
 * The x tween only stores a field, which SetPosition pairs with the y tween's value when moving
 * the transform.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class DropTicket : MonoBehaviour
    {
        [SerializeField]
        private Text m_TicketValueText;

        [SerializeField]
        private GameObject m_MoveParticle;

        [SerializeField]
        private GameObject m_ShowParticle;

        private Vector3 m_CollectPos;

        private int m_TicketValue;

        private float x;

        private float y;

        public void Trigger(Vector3 _drop_pos, Vector3 _collect_pos, int _value, bool _isSelf)
        {
            base.transform.localPosition = new Vector3(_drop_pos.x, _drop_pos.y, 0f);
            m_CollectPos = _collect_pos;
            m_TicketValue = _value;
            m_TicketValueText.text = "x" + _value;
            StartCoroutine(ToFly(_isSelf));
        }

        private IEnumerator ToFly(bool isSelf)
        {
            yield return new WaitForSeconds(1.5f);
            // The particles swap when the flight begins: the move effect turns on and the show
            // effect turns off.
            m_MoveParticle.SetActive(true);
            m_ShowParticle.SetActive(false);
            DOTween.To(delegate(float _x)
            {
                x = _x;
            }, base.transform.localPosition.x, m_CollectPos.x, 0.5f).SetEase(Ease.Linear);
            yield return DOTween.To(delegate(float _y)
            {
                SetPosition(_y);
            }, base.transform.localPosition.y, m_CollectPos.y, 0.5f).SetEase(Ease.InBack).WaitForCompletion();
            Finished(isSelf);
        }

        private void SetPosition(float _y)
        {
            base.transform.localPosition = new Vector3(x, _y, 0f);
        }

        private void Finished(bool isSelf)
        {
            if (isSelf)
            {
                PlayerUIManager.Instance.m_PKTicketBoard.SetTicketText(m_TicketValue);
            }
            SourceManager.Instance.EffectDespawn(base.gameObject, false);
        }
    }
}
