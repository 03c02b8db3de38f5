/*
 * Runs one dropped Fire Storm pickup that carries extra seconds, a multiplier or both, flies it to
 * a goal point and credits the seat's Fire Storm skill. Trigger sets the labels, flags and start
 * position, then starts ToFly. After 1.2 seconds ToFly tweens x and y toward the goal at the same
 * time. When the y tween ends, Finished adds the flagged values to the skill's UI, and Recovery
 * resets the object before it goes back to SourceManager.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    public class FireStormItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_SecObj;

        [SerializeField]
        private GameObject m_RateObj;

        [SerializeField]
        private Font m_SecFont = null;

        [SerializeField]
        private Font m_MultiFont = null;

        [SerializeField]
        private Text m_SecNumber = null;

        [SerializeField]
        private Text m_RateNumber = null;

        [SerializeField]
        private Image m_TypeSprite = null;

        /// <summary>
        /// Set by Trigger only for nonzero values and cleared in Recovery; they decide whether
        /// ToFly moves anything and what Finished adds.
        /// </summary>
        private bool b_ExistSec = false;
        private bool b_ExistMult = false;

        /// <summary>
        /// x is written by the x tween and read by SetPosition, so each y update places the object
        /// at the latest x too.
        /// </summary>
        private float x = 0;
        private float y = 0;
        private float m_AddSec;
        private int m_AddMultiplier;
        private int m_SeatID;
        private Vector3 m_GoalPos = Vector3.zero;

        [SerializeField]
        private Sprite[] Lang;

        public void Trigger(Vector3 _drop_pos, float _get_Time, int _get_Multi, bool _isSelf, Vector3 _GoalPos,int seatid)
        {
            m_GoalPos = _GoalPos;
            m_SeatID = seatid;

            // Both parts start hidden so a reused object does not keep the previous drop's label.
            m_SecObj.SetActive(false);
            m_RateObj.SetActive(false);
            // A zero value leaves that part hidden and unflagged; for example, time 5 and
            // multiplier 0 shows only "+5".
            if (_get_Time != 0)
            {
                m_SecObj.SetActive(true);
                m_SecNumber.font = m_SecFont;
                m_AddSec = _get_Time;
                m_SecNumber.text = "+" + _get_Time;
                b_ExistSec = true;
            }
            if (_get_Multi != 0)
            {
                m_RateObj.SetActive(true);
                m_RateNumber.font = m_MultiFont;
                m_AddMultiplier = _get_Multi;
                m_RateNumber.text = "X" + _get_Multi;
                b_ExistMult = true;
            }

            // The drop point is applied in local space, while ToFly starts from the resulting
            // world position and treats the goal as world coordinates.
            transform.localPosition = new Vector3(_drop_pos.x, _drop_pos.y, 0);
            StartCoroutine(ToFly(_isSelf));
            // Only the local player hears the drop sound, and the seconds sound wins when both
            // values are set.
            if (_isSelf && AudioManager.Instance != null)
            {
                if (_get_Time != 0)
                {
                    AudioManager.Instance.PlaySound("Firestorm_itemdrop_1", false, 1);
                }
                else if(_get_Multi != 0)
                {
                    AudioManager.Instance.PlaySound("Firestorm_itemdrop", false, 1);
                }
            }
        }

        IEnumerator ToFly(bool isSelf)
        {
            yield return new WaitForSeconds(1.2f);
            // With neither flag set the coroutine ends without calling Finished, so nothing
            // despawns the object here.
            if (b_ExistSec || b_ExistMult)
            {
                DOTween.To((float _x) =>
                {
                    x = _x;
                }, transform.position.x, m_GoalPos.x, .5f).SetEase(Ease.Linear);

                // Only the y tween is awaited; both last 0.5 seconds, so x has reached its goal by
                // then, and InBack makes y dip back before it moves.
                yield return DOTween.To((float _y) =>
                {
                    SetPosition(_y);

                }, transform.position.y, m_GoalPos.y, .5f).SetEase(Ease.InBack).WaitForCompletion();
                Finished(isSelf);

            }
        }

        private void SetPosition(float _y)
        {
            transform.position = new Vector3(x, _y, 0);
        }

        /// <summary>
        /// Lang holds multiplier sprites at 0 to 2 and seconds sprites at 3 to 5, for CHT, CHS and
        /// any other language in that order; the seconds sprite wins when both flags are set.
        /// </summary>
        private void MultiLang()
        {
            if (LanguageManager.Instance.GetLanguage() == "CHT")
            {
                if (b_ExistSec)
                {
                    m_TypeSprite.sprite = Lang[3];
                }
                else
                {
                    m_TypeSprite.sprite = Lang[0];
                }
            }
            else if (LanguageManager.Instance.GetLanguage() == "CHS")
            {
                if (b_ExistSec)
                {
                    m_TypeSprite.sprite = Lang[4];
                }
                else
                {
                    m_TypeSprite.sprite = Lang[1];
                }
            }
            else
            {
                if (b_ExistSec)
                {
                    m_TypeSprite.sprite = Lang[5];
                }
                else
                {
                    m_TypeSprite.sprite = Lang[2];
                }
            }

            m_TypeSprite.SetNativeSize();
        }

        void Finished(bool isSelf)
        {
            SkillFireStorm getSkill = ValriZo.GameClient.Instance.getSkillSystem().FindSkill(ESkillType.FireStorm, m_SeatID) as SkillFireStorm;
            // If no skill is found for the seat, nothing is added, but the object is still
            // recovered and despawned.
            if (getSkill)
            {
                if (b_ExistSec)
                {
                    getSkill.GetFireStormUI().AddSec(m_AddSec);
                }
                if (b_ExistMult)
                {
                    getSkill.GetFireStormUI().AddMultiplier(m_AddMultiplier);
                }

                if(isSelf && AudioManager.Instance != null)
                {
                    AudioManager.Instance.PlaySound("Firestorm_itemget", false, 1);
                }
            }
            // Flags are cleared before the despawn, so the pooled object starts clean on its next
            // Trigger.
            Recovery();
            SourceManager.Instance.EffectDespawn(this.gameObject, false);
        }

        void Recovery()
        {
            transform.localScale = Vector3.one;
            b_ExistSec = false;
            b_ExistMult = false;
        }
    }
}
