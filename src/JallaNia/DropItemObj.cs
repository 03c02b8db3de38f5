/*
 * Shows a dropped item with its icon and an "x" count, waits 2 s, then flies it to a collect point
 * and despawns it. Trigger sets the visuals and state and starts ToFly, which runs two tweens of
 * equal length. After the flight and a 1 s pause, the local player's skill UI is told of the gain,
 * and Finished plays a sound.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class DropItemObj : MonoBehaviour
    {
        [SerializeField]
        private Text m_ItemValueText;

        private Vector3 m_CollectPos;

        private int m_ItemtValue;

        private int m_ItemID;

        [SerializeField]
        private Image MainItem;

        [SerializeField]
        private Image MainItemLight;

        /// <summary>
        /// Current horizontal position. The x tween in ToFly only writes this field, and
        /// SetPosition applies it when the y tween moves the transform.
        /// </summary>
        private float x;

        private float y;

        [SerializeField]
        private Animator m_Animtor;

        public void Trigger(Sprite Icon, int _ID, Vector3 _drop_pos, Vector3 _collect_pos, int _value, bool _isSelf, float _flyTime)
        {
            MainItem.sprite = Icon;
            MainItemLight.sprite = Icon;
            base.transform.localPosition = new Vector3(_drop_pos.x, _drop_pos.y, 0f);
            m_CollectPos = _collect_pos;
            m_ItemtValue = _value;
            m_ItemID = _ID;
            m_ItemValueText.text = "x" + _value.ToString();
            StartCoroutine(ToFly(_isSelf, _flyTime));
        }

        private IEnumerator ToFly(bool isSelf, float _flyTime)
        {
            // Time at which the End animation trigger fires: 0.2 s before the flight ends, but
            // never earlier than 0.05 s. For example, a _flyTime of 1.0 gives 0.8, and 0.2 gives
            // 0.05.
            float endTime = _flyTime - 0.2f;
            if (endTime < 0.05f)
            {
                endTime = 0.05f;
            }
            WaitForSeconds _waitTime = new WaitForSeconds(2f);
            yield return _waitTime;
            DOTween.To(delegate(float _x)
            {
                x = _x;
            }, base.transform.localPosition.x, m_CollectPos.x, _flyTime).SetEase(Ease.Linear);
            DOVirtual.DelayedCall(endTime, delegate
            {
                m_Animtor.SetTrigger("End");
            });
            // Both tweens start in the same frame and last _flyTime, so x and y reach the collect
            // point together. The coroutine waits only on this one.
            yield return DOTween.To(delegate(float _y)
            {
                SetPosition(_y);
            }, base.transform.localPosition.y, m_CollectPos.y, _flyTime).SetEase(Ease.InCubic).WaitForCompletion();
            _waitTime = new WaitForSeconds(1f);
            yield return _waitTime;
            if (isSelf && DropItemManager.Instance.m_SkillUIManager != null)
            {
                DropItemManager.Instance.m_SkillUIManager.SetGettingJumpText(m_ItemID, m_ItemtValue);
            }
            Finished();
        }

        private void SetPosition(float _y)
        {
            base.transform.localPosition = new Vector3(x, _y, 0f);
        }

        private void Finished()
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayOneShot("coinin", 1f);
            }
            SourceManager.Instance.EffectDespawn(base.gameObject, false);
        }
    }
}
