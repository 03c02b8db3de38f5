/*
 * Animates a gift flying from one seat to another, then hands it to the table controller to show
 * on the target seat. Init caches each seat's position and gift slot in this object's local space,
 * indexed by seat id. Play takes a pooled flying gift, moves it over m_fSendTweenTime seconds and,
 * after the same delay, calls SetGift. Without cached positions, or with _bIsFlying false, the
 * gift is set at once with no flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity {
    public class SendGiftController : MonoBehaviour {
        [SerializeField]
        private GiftFlying m_GiftFlyingPrefab;
        public float m_fSendTweenTime = 2.0f;

        private Vector3[] m_SeatsPos;
        private Vector3[] m_GiftsPos;

        List<GameObject> m_GiftPool = new List<GameObject>();

        #region TEST
        public void Play_Test(JSON _data) {
            int _iGiftID = _data.ToInt("gift_id");
            int _iFromSeatID = _data.ToInt("from_seat_id");
            int _iToSeatID = _data.ToInt("to_seat_id");
            Play(_iGiftID, _iFromSeatID, _iToSeatID, 10);
        }
        #endregion

        /// <summary>
        /// Seat ids index the arrays built by Init, so they must be below the seat count given
        /// there.
        /// </summary>
        public void Play(int _giftID, int _fromSeatID, int _toSeatID, double _fExpiredTime, bool _bIsFlying = true) {
            if (_bIsFlying && m_SeatsPos != null && m_GiftsPos != null) {
                GameObject _giftForm = GetGiftInPool();
                GiftFlying _gift = _giftForm.GetComponent<GiftFlying>();
                Vector3 _fromPos = m_SeatsPos[_fromSeatID];
                Vector3 _toPos = m_GiftsPos[_toSeatID];
                _gift.Move(_giftID, _fromPos, _toPos, m_fSendTweenTime);

                // The wait equals the flight time, so the gift appears in the slot as the flying
                // copy arrives.
                StartCoroutine(ChangeGift(_toSeatID, _giftID, _fExpiredTime));
            }
            //APPEARS WITHOUT FLY EFFECT
            else {
                InGameRoomSystem.Instance.GetTableController().SetGift(_toSeatID, _giftID, _fExpiredTime);
            }
        }

        public void Init(Seat[] _seats) {
            m_SeatsPos = new Vector3[_seats.Length];
            m_GiftsPos = new Vector3[_seats.Length];

            for (int i = 0; i < _seats.Length; i++) {
                // Positions are stored in local space because the flying gifts are children of
                // this transform.
                m_SeatsPos[i] = transform.InverseTransformPoint(_seats[i].transform.position);
                m_GiftsPos[i] = transform.InverseTransformPoint(_seats[i].GetGiftWorldPosition());
            }
        }

        // Note : Emulate Object Pool
        private GameObject GetGiftInPool() {
            // An inactive instance counts as free. When none is free, a new one is created,
            // parented here, initialised and kept in the pool.
            for (int i = 0; i < m_GiftPool.Count; i++) {
                if (!m_GiftPool[i].activeSelf) {
                    return m_GiftPool[i];
                }
            }

            GameObject _giftForm = GameObject.Instantiate(m_GiftFlyingPrefab.gameObject);
            _giftForm.transform.parent = this.transform;
            _giftForm.transform.localPosition = Vector3.zero;
            _giftForm.transform.localScale = Vector3.one;
            m_GiftPool.Add(_giftForm);

            GiftFlying _gift = _giftForm.GetComponent<GiftFlying>();
            _gift.Init(this.transform);
            return _giftForm;
        }

        IEnumerator ChangeGift(int _toSeatID, int _iGiftID, double _dExpiredTime) {
            yield return new WaitForSeconds(m_fSendTweenTime);
            InGameRoomSystem.Instance.GetTableController().SetGift(_toSeatID, _iGiftID, _dExpiredTime);
        }


    } // end class SendGiftController
} //end namespace
