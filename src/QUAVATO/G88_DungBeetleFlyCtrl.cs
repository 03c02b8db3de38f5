/*
 * Flies a Horus or Anubis beetle from a god's visible reel position to the shared beetle position
 * along a curve from SlotBaseFunc.SquareBezier, with a particle effect at the start point and
 * audio cues. Start and relay points come from arrays indexed by visible position. The caller's
 * callback runs once the tween completes.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
    public class G88_DungBeetleFlyCtrl : MonoBehaviour
    {
        [SerializeField] private GameObject m_HorusBeetle;
        [SerializeField] private GameObject m_AnubisBeetle;
        [SerializeField] private ParticleSystem m_HorusFlyParticle;
        [SerializeField] private ParticleSystem m_AnubisFlyParticle;
        [SerializeField] private Transform[] m_AnubisStartPos;
        [SerializeField] private Transform[] m_HorusStartPos;
        [SerializeField] private Transform[] m_AnubisRelayPos;
        [SerializeField] private Transform[] m_HorusRelayPos;
        [SerializeField] private Transform m_BeetlePos;
        [SerializeField] private float m_fFlyTime = 0.5f;

        /// <summary>
        /// Play beetle fly tween.
        /// </summary>
        /// <param name="_symbolIndex"></param>
        /// <param name="_type"></param>
        /// <param name="_onFlyEnd"></param>
        /// <param name="_bCollectSound"></param>
        public void BeetleFly(int _symbolIndex, G88_Define.GodType _type, Action _onFlyEnd, bool _bCollectSound = true)
        {
            // Only positions 3 to 7 fly; a position of 8 or more, or below 3, returns at once and
            // _onFlyEnd is never called.
            if (_symbolIndex >= G88_Define.VisibleGodPosEnd || _symbolIndex < G88_Define.VisibleGodPosStart)
            {
                return;
            }

            // Position 3 maps to index 0 and position 7 to index 4, so each start and relay array
            // needs at least five entries.
            int index = _symbolIndex - G88_Define.VisibleGodPosStart;
            Transform[] path = new Transform[3];
            GameObject beetle = null;
            ParticleSystem flyParticle = null;
            switch (_type)
            {
                case G88_Define.GodType.Anubis:
                    beetle = m_AnubisBeetle;
                    flyParticle = m_AnubisFlyParticle;
                    path[0] = m_AnubisStartPos[index];
                    path[1] = m_AnubisRelayPos[index];
                    break;
                case G88_Define.GodType.Horus:
                    beetle = m_HorusBeetle;
                    flyParticle = m_HorusFlyParticle;
                    path[0] = m_HorusStartPos[index];
                    path[1] = m_HorusRelayPos[index];
                    break;
            }

            path[2] = m_BeetlePos;
            Transform _deetlePos = beetle.transform;
            _deetlePos.localPosition = path[0].localPosition;
            beetle.SetActive(true);

            flyParticle.transform.localPosition = path[0].localPosition;
            flyParticle.Play();

            SlotAudioManager.Instance.PlayOnce("beetle_fly", null, true);
            // Tweens a value from 0 to 1 over m_fFlyTime and samples the curve at that value, with
            // path[1] lying between the start and end points.
            DOVirtual.Float(0f, 1f, m_fFlyTime, (value) =>
                     {
                         _deetlePos.localPosition = SlotBaseFunc.SquareBezier(value, path[0].localPosition, path[1].localPosition,path[2].localPosition);
                     })
                     .OnComplete(() =>
                     {
                         // On completion the beetle is hidden, the collect sound plays only when
                         // requested, and _onFlyEnd runs last.
                         beetle.SetActive(false);
                         
                         if (_bCollectSound)
                         {
                             SlotAudioManager.Instance.PlayOnce("beetle_collect", null, true);
                         }

                         _onFlyEnd?.Invoke();
                     });
        }
        
        void Start()
        {
        }

        void Update()
        {
        }
    }
}
