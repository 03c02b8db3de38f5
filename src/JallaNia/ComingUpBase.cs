/*
 * Drives a pooled 'coming up' effect: init resets the IsMove animator flag, sets a language
 * sprite, shows the fish child named by AssetName and schedules a despawn five seconds later.
 * OnIntoAnimEnd runs once from OnIntoEnd, and OnLeaveAnimEnd runs once from whichever despawn call
 * comes first. Despawning acts on the parent transform, through the spawn pool when one is set and
 * by destroying the parent otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    //特效 預備動畫
    public class ComingUpBase : IPoolObeject
    {
        public GameObject[] FishObj;

        public Sprite[] Lang;
        public Image ComingImge;

        public Animator m_Animator;
        [HideInInspector]
        public bool m_IsMove = false;
        public Action OnIntoAnimEnd;
        public Action<GameObject> OnLeaveAnimEnd;

        public virtual void init(string AssetName = "")
        {
            m_IsMove = false;
            m_Animator.SetBool("IsMove", false);
            // Sprite order in Lang is CHT at 0, CHS at 1 and every other language at 2, so Lang
            // needs at least three entries.
            if (LanguageManager.Instance.GetLanguage() == "CHT")
            {
                ComingImge.sprite = Lang[0];
            }
            else if (LanguageManager.Instance.GetLanguage() == "CHS")
            {
                ComingImge.sprite = Lang[1];
            }
            else
            {
                ComingImge.sprite = Lang[2];
            }


            ComingImge.SetNativeSize();



            // Children are matched by exact name; every one whose name differs from AssetName is
            // hidden, so an unknown name hides them all.
            for (int i = 0; i < FishObj.Length; i++)
            {
                if (FishObj[i].name.Equals(AssetName))
                {
                    FishObj[i].SetActive(true);
                }
                else
                {
                    FishObj[i].SetActive(false);
                }
            }

            // DespawnTimer invokes OnLeaveAnimEnd right away, so a handler set before init fires
            // now, five seconds before the actual despawn.
            DespawnTimer(5, true);
        }


        public void OnIntoEnd()
        {
            if (OnIntoAnimEnd != null)
            {
                OnIntoAnimEnd();
                OnIntoAnimEnd = null;
            }

        }

        public void OnLeaveEnd()
        {
            this.Despawn(true);
        }

        public override void Despawn(bool ReturnPool = false)
        {
            if (OnLeaveAnimEnd != null)
            {
                OnLeaveAnimEnd(this.gameObject);
                OnLeaveAnimEnd = null;
            }

            if (m_SpawnPool != null)
            {
                // The parent, not this object, goes back to the pool; with ReturnPool it is
                // reparented under the pool's transform, otherwise the parent argument is null.
                m_SpawnPool.Despawn(this.transform.parent, ReturnPool ? m_SpawnPool.transform : null);
            }
            else
            {
                GameObject.Destroy(this.transform.parent.gameObject);
            }
        }

        public override void DespawnTimer(float Seconds, bool ReturnPool = false)
        {
            if (OnLeaveAnimEnd != null)
            {
                OnLeaveAnimEnd(this.gameObject);
                OnLeaveAnimEnd = null;
            }

            if (m_SpawnPool != null)
            {
                m_SpawnPool.Despawn(this.transform.parent, Seconds, ReturnPool ? m_SpawnPool.transform : null);
            }
            else
            {
                StartCoroutine(DespawnTimerCoroutine(Seconds, ReturnPool));
            }
        }


        public virtual void Destory()
        {
            FishObj = null;
            Lang = null;
            ComingImge = null;
            m_Animator = null;
            OnIntoAnimEnd = null;
            OnLeaveAnimEnd = null;
        }


        public void OnDestroy()
        {
            FishObj = null;
            Lang = null;
            ComingImge = null;
            m_Animator = null;
            OnIntoAnimEnd = null;
            OnLeaveAnimEnd = null;
        }
    }
}
