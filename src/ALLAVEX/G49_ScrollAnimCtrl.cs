/*
 * Drives one selectable scroll item's visuals: it clears fill sprites, collapses the time object
 * and rewinds the tube animations, shows or hides the item, and fades alpha. Activating through
 * SetScrollActive always resets first. SetScrollBtn enables the collider and attaches a button
 * sender tagged with m_iID. SelectEvent then forwards that ID through OnScrollSelected.
 * FadeOutOrIn reuses or adds a TweenAlpha on both the root and the tube sprite object and restarts
 * them together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace ALLAVEX
{
    public class G49_ScrollAnimCtrl : MonoBehaviour
    {
        [SerializeField] private List<G49_SpriteFill> m_FillList;
        [SerializeField] private GameObject m_TimeObj;
        [SerializeField] private UISpriteAnimation m_TubeAnim;
        [SerializeField] private UISpriteAnimation m_TubeLightAnim;
        [SerializeField] private GameObject m_TubeSpriteObj;
        /// <summary>
        /// Invoked with the clicked sender's ID; nothing is raised when no handler is attached.
        /// </summary>
        public Action<int> OnScrollSelected;
        
        /// <summary>
        /// Copied onto the button sender only when SetScrollBtn first attaches it, so later changes
        /// do not alter the reported ID.
        /// </summary>
        public int m_iID;
        public void ResetScroll()
        {
            for (int i = 0; i < m_FillList.Count; i++)
            {
                m_FillList[i].fillAmount = 0f;
                m_FillList[i].SynchrSpriteFill();
            }
            // Zero x and y scale collapses the time object to nothing.
            m_TimeObj.transform.localScale = new Vector3(0f, 0f, 1f);
            m_TubeAnim.ResetToBeginning();
            m_TubeLightAnim.ResetToBeginning();
            m_TubeSpriteObj.SetActive(false);
        }
        public void SetScrollActive(bool _active)
        {
            // Resetting before showing keeps a reused scroll from appearing with leftover fill or
            // animation frames.
            if (_active) { ResetScroll(); }
            gameObject.SetActive(_active);
        }
        public void SetScrollBtn()
        {
            GetComponent<BoxCollider>().enabled = true;
            // This check keeps repeated calls from stacking extra senders on the same object.
            if (gameObject.GetComponent<UIButtonEventSender>() == null)
            {
                UIButtonEventSender.AddTo(gameObject, SelectEvent).ID = m_iID;
            }
        }
        public void SelectEvent(System.Object sender, EventArgs e)
        {
            // The cast assumes OnTriggerArgs; any other EventArgs throws InvalidCastException.
            UIButtonEventSender.OnTriggerArgs _e = (UIButtonEventSender.OnTriggerArgs)e;
            OnScrollSelected?.Invoke(_e.ID);
        }
        public void FadeOutOrIn(bool _active, float _duration)
        {
            var _fadeIndexList = new List<TweenAlpha>();
            _fadeIndexList.Add(gameObject.GetComponent<TweenAlpha>());
            _fadeIndexList.Add(m_TubeSpriteObj.GetComponent<TweenAlpha>());
            // Missing tweens are inserted in place so index 0 stays the root and index 1 the tube
            // sprite object.
            if (_fadeIndexList[0] == null)
            {
                _fadeIndexList.RemoveAt(0);
                _fadeIndexList.Insert(0, gameObject.AddComponent<TweenAlpha>());
            }
            if (_fadeIndexList[1] == null)
            {
                _fadeIndexList.RemoveAt(1);
                _fadeIndexList.Insert(1, m_TubeSpriteObj.AddComponent<TweenAlpha>());
            }
            for (int i = 0; i < _fadeIndexList.Count; i++)
            {
                _fadeIndexList[i].isSetChildren = true;
                // Disabling and resetting first restarts a tween that may be mid-play, so each
                // fade begins from its from value.
                _fadeIndexList[i].enabled = false;
                _fadeIndexList[i].ResetToBeginning(false);
                // True tweens alpha from 1 to 0, false from 0 to 1, both over _duration.
                if (_active)
                {
                    _fadeIndexList[i].from = 1f;
                    _fadeIndexList[i].to = 0f;
                }
                else
                {
                    _fadeIndexList[i].from = 0f;
                    _fadeIndexList[i].to = 1f;
                }
                _fadeIndexList[i].duration = _duration;
                _fadeIndexList[i].enabled = true;
            }
        }
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
