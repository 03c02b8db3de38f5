/*
 * Plays a coin that appears after a delay, stays, then shrinks while flying to a collect point. It
 * plays an optional sound and is despawned through the PK path or the effect path, depending on
 * the lobby's game level. Trigger resets the transform and its first child and starts ToFly, which
 * sequences the waits and tweens.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace JallaNia
{
    public class ShowDropCoin : MonoBehaviour
    {
        private Vector3 m_CollectPos;

        private float m_DelayTime;

        private float m_StayTime;

        private float m_FlyTime;

        private float m_WaitTime;

        private bool m_isPlaySound = true;

        public void Trigger(Vector3 _drop_pos, Quaternion drop_rot, Vector3 _collect_pos, float _delay_time, float _staytime, float _FlyTime, float _WaitTime, bool _IsPlaySound = true)
        {
            m_CollectPos = _collect_pos;
            m_DelayTime = _delay_time;
            m_FlyTime = _FlyTime;
            m_WaitTime = _WaitTime;
            m_StayTime = _staytime;
            m_isPlaySound = _IsPlaySound;
            base.transform.position = new Vector3(_drop_pos.x, _drop_pos.y, 0f);
            base.transform.localScale = Vector3.one;
            base.transform.rotation = drop_rot;
            // The first child is hidden and recentred here, and is shown only after the delay in
            // ToFly.
            base.transform.GetChild(0).gameObject.SetActive(false);
            base.transform.GetChild(0).localPosition = Vector3.zero;
            StartCoroutine(ToFly());
        }

        private IEnumerator ToFly()
        {
            yield return new WaitForSeconds(m_DelayTime);
            base.transform.GetChild(0).gameObject.SetActive(true);
            yield return new WaitForSeconds(m_StayTime);
            GetComponentInChildren<Animator>().SetTrigger("JumpStop");
            // This tween, the scale to 0.65 and the move all run together over m_FlyTime. The
            // coroutine waits only on the move.
            base.transform.GetChild(0).transform.DOLocalMoveY(0f, m_FlyTime).WaitForCompletion();
            base.transform.DOScale(0.65f, m_FlyTime);
            // DOMove works in world space, matching the world position set in Trigger.
            yield return base.transform.DOMove(m_CollectPos, m_FlyTime).SetEase(Ease.Linear).WaitForCompletion();
            if (AudioManager.Instance != null && m_isPlaySound)
            {
                AudioManager.Instance.PlayOneShot("coinin", 1f);
            }
            yield return new WaitForSeconds(m_WaitTime);
            Finished();
        }

        private void Finished()
        {
            // EffectDespawn is used when the lobby is absent or not in the pk level.
            if (GameLogic_Lobby.Instance != null && GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
            {
                SourceManager.Instance.PKDespawn(base.gameObject, false);
            }
            else
            {
                SourceManager.Instance.EffectDespawn(base.gameObject, false);
            }
        }
    }
}
