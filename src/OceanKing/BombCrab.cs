/*
 * Runs the bomb crab feature. Create records the crab kill with FishMaintainer and builds a hidden
 * blast area and a sign under the UI camera, and Trigger, which needs Create to have run first,
 * shows both. Each frame Update keeps the blast area on the crab's game object. Explosion removes
 * the area, hides the crab's children, spawns the explosion and, on the triggering player's
 * client, sends the ids of fish in range. Play schedules score counting, which Update runs once
 * through a flag. FeatureEnd restores the hidden children, destroys the created objects and raises
 * the static OnRelease event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnitySteer2D.Behaviors;

namespace OceanKing
{
    /// <summary>
    /// Crab feature: a blast area follows the crab, and the explosion hits fish within the blast
    /// radius.
    /// </summary>
    public class BombCrab : FeatureFish
    {
        /// <summary>
        /// Prefabs assigned in the inspector. The blast area and the sign are instantiated in
        /// Create and the explosion in Explosion, each only while its field is null.
        /// </summary>
        public GameObject BlastAreaPrefabObj;
        public GameObject ExplosionPrefabObj;
        public GameObject BombCrabSignPrefabObj;

        private GameObject m_blast_area_obj = null;
        private GameObject m_explosion_obj = null;
        private GameObject m_bombcrabsign_obj = null;

        /// <summary>
        /// Radius in world units, compared with Vector3.Distance in ExplosionHitFishes. The test is
        /// strict, so a fish exactly at this distance is not hit.
        /// </summary>
        public float blast_area;

        Vector3 trigger_pos;
        Vector3 target_pos;

        bool is_trigger_counting_score;
        float counting_tick;
        Vector3 show_counting_target_pos;

        /// <summary>
        /// Filled by Explosion and read by FeatureEnd, which activates these objects again.
        /// </summary>
        private List<GameObject> _inactive_obj = new List<GameObject>();

        public int trigger_fish_id = -1;
        private List<GameObject> m_hit_fishes = new List<GameObject>();

        /// <summary>
        /// These values are overwritten in Create, so inspector values only hold until Create runs.
        /// For example, SIGN_COLLECT_SPEED starts at 1 and becomes 5.
        /// </summary>
        public float SIGN_COLLECT_POS_BIAS;
        public float SIGN_TRIGGER_COLLECT_TIME;
        public float SIGN_COLLECT_TIME;
        public float SIGN_COLLECT_SPEED=1f;//followtarget的速度
        public float SIGN_TRIGGER_POS_BIAS;

        /// <summary>
        /// Listeners get the seat and the feature id when FeatureEnd finishes. The event is static,
        /// so it is shared by every BombCrab.
        /// </summary>
        public delegate void ReleaseAction(int seat, String iFeatureID);
        public static event ReleaseAction OnRelease;

        void Start()
        {

        }

        public override void Create(int _iSeat, DieFishData _dFishInfo, String _sFeatureID)
        {
            base.Create(_iSeat, _dFishInfo, _sFeatureID);
            SIGN_COLLECT_POS_BIAS = 180f;
            SIGN_TRIGGER_COLLECT_TIME = 0.1f;
            SIGN_COLLECT_TIME = 1.2f;
            SIGN_COLLECT_SPEED = 5;
            // The sign offset points up for seats 0 and lower and down for other seats.
            SIGN_TRIGGER_POS_BIAS = (iTriggerSeatID < 1) ? (120) : (-120);

            //讀取死掉的魚
            FishMaintainer.Instance.FishKilledByServerID(iTriggerSeatID, 0, dFishInfo, OceanKing_FeatureKind.NON, null);
            
            // Created only once and reused if Create runs again on this instance.
            if(m_blast_area_obj == null)
            {
                // Spawned at the crab's position and kept hidden until Trigger shows it.
                m_blast_area_obj = Instantiate(BlastAreaPrefabObj as GameObject, this.transform.position, Quaternion.identity) as GameObject;
                m_blast_area_obj.SetActive(false);
            }

            if (m_bombcrabsign_obj == null)
            {
                m_bombcrabsign_obj = Instantiate(BombCrabSignPrefabObj as GameObject, Vector3.zero, Quaternion.identity) as GameObject;
                // Parented to the UI camera so the sign draws in UI space.
                m_bombcrabsign_obj.transform.parent = UICameraObj.transform;
                m_bombcrabsign_obj.SetActive(false);
            }
        }

        void Update()
        {
            // The blast area tracks the crab every frame. If the crab goes inactive, the feature
            // ends early.
            if (m_blast_area_obj != null)
            {
                BlastAreaMove();
            }
            if (is_trigger_counting_score == true)
            {
                CountingScore();
            }
        }

        #region override
        public override void Trigger()
        {
            base.Trigger();
            m_blast_area_obj.SetActive(true);
            TriggerSign();
        }
        public override void TriggerSign()
        {
            base.TriggerSign();

            m_bombcrabsign_obj.SetActive(true);
            int tmpSeatID = iTriggerSeatID;
            // FeatureDeclare gets the seat and the UI camera so it can set itself up for that
            // player.
            m_bombcrabsign_obj.GetComponent<FeatureDeclare>().Trigger(tmpSeatID, UICameraObj.GetComponent<Camera>());

            // Setting the local position after the world position leaves the sign at the UI
            // camera's origin, with its scale reset to one.
            m_bombcrabsign_obj.transform.position = Vector3.zero;
            m_bombcrabsign_obj.transform.localPosition = Vector3.zero;
            m_bombcrabsign_obj.transform.localScale = Vector3.one;

            // Another player's feature plays the title sound at 0.5 volume, and the local player's
            // own feature plays it at 1.
            float volumn = PlayerInfoManager.Instance.IsOtherPlayersSeat(iTriggerSeatID) ? 0.5f : 1f;
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._17_bomba_title, volumn, false);
        }

        /// <summary>
        /// Seats 2 and up get a 180° turn about z and seats 0 and 1 get none. For example, seat 3
        /// gets 180°.
        /// </summary>
        Quaternion GetRotation(int iSeatID)
        {
            //看座位進行持換角色和噴數字的角度
            if (iSeatID > 1)
            {
                return Quaternion.Euler(new Vector3(0, 0, 180));
            }
            else
            {
                return Quaternion.Euler(new Vector3(0, 0, 0));
            }
        }

        /// <summary>
        /// Moves the player's position along y by SIGN_COLLECT_POS_BIAS (180 after Create). A seat
        /// 0 player at y = -400 gives -220, and a seat 2 player at y = 400 gives 220.
        /// </summary>
        Vector3 GetSignPosition(int iSeatID)
        {
            Vector3 tmp = Vector3.zero;

            tmp = PlayerInfoManager.Instance.GetPlayerPosition(iSeatID).position;
            if (iSeatID > 1)
            {
                tmp -= new Vector3(0, SIGN_COLLECT_POS_BIAS, 0);
            }
            else
            {
                tmp += new Vector3(0, SIGN_COLLECT_POS_BIAS, 0);
            }
            return tmp;
        }

        public override void Play(DieFishData[] diefishlist, int _iBet)
        {
            base.Play(diefishlist, _iBet);
            // Score counting starts 2 s after Play.
            Invoke("TriggerCountingScore", 2f);
 
        }

        #endregion

        public void BlastAreaMove()
        {
            if (m_blast_area_obj != null)
            {
                GameObject target_fish_gameobject = GetFishGameObject();
                if (target_fish_gameobject.activeSelf == false)
                {
                    // FeatureEnd destroys and nulls m_blast_area_obj, so later frames stop calling
                    // this method.
                    FeatureEnd();
                    return;
                }
                else
                {
                    m_blast_area_obj.transform.position = GetFishGameObject().transform.position;
                }
            }
        }

        public void Explosion(String FeatureID)
        {        
            // The field is not nulled here. Once Unity finishes the deferred Destroy, its
            // overloaded == makes the field compare equal to null, so Update and FeatureEnd skip
            // it.
            Destroy(m_blast_area_obj);
            // Hides every child but keeps the root active so it can still move off screen. The
            // hidden objects are recorded so FeatureEnd can show them again.
            Transform[] GotChild = GetFishGameObject().transform.GetComponentsInChildren<Transform>();
            for (int i = 0; i < GotChild.Length; i++)
            {
                // GetComponentsInChildren also returns the root's own transform, and this check
                // keeps the root active.
                if (GotChild[i] != GetFishGameObject().transform)
                {
                    GotChild[i].gameObject.SetActive(false);
                    _inactive_obj.Add(GotChild[i].gameObject);
                }
            }
            
            GetFishGameObject().GetComponent<Fish2D>().MoveToScreenOut();
            
            if (m_explosion_obj == null)
            {
                // Placed at the crab's current position and created once per instance.
                m_explosion_obj = Instantiate(ExplosionPrefabObj as GameObject, GetFishGameObject().transform.position, Quaternion.identity) as GameObject;
            }
            OceanKingSceneModule.Instance.TriggerCameraShake(1.5f, 10f);
            // Only the triggering player's client sends the hit request, so the server gets it
            // once.
            if (iTriggerSeatID == PlayerInfoManager.Instance.m_iSeatID)
            {
                // The request is sent even when no fish is in range, with an empty list.
                List<int> iHitList = ExplosionHitFishes();
                OceanKingFeatureHandler.Instance.FeatureHitFishRequest(FeatureID, iHitList, 1);
            }

        }
        
        /// <summary>
        /// Returns server ids of moving, plain fish whose world position lies within blast_area of
        /// the crab. Leaving fish and other crab features are skipped.
        /// </summary>
        public List<int> ExplosionHitFishes()
        {
            // List is a reference type, so this assigns the maintainer's own list to the field. It
            // is read here and not modified.
            m_hit_fishes = FishMaintainer.Instance.FishObjs;
            List<int> iListID = new List<int>();
            for (int i = 0; i < m_hit_fishes.Count; i++)
            {
                GameObject temp = m_hit_fishes[i];
                Fish2D FishController = temp.GetComponent<Fish2D>();

                // A fish reaches the distance test only if it is active, moving, not leaving and a
                // plain fish, and it is not one of the three crab kinds.
                if (temp.activeSelf == false)
                    continue;
                if (FishController.state != Fish2D.enumFishState.enumFishMoving)
                    continue;
                if (FishController.type == Fish2D.enumFishType.enumLineOff_Leave)
                    continue;
                if (FishController.kind == Fish2D.enumFishKind.enumFishBombCrab)
                    continue;
                if (FishController.kind == Fish2D.enumFishKind.enumFishLaserCrab)
                    continue;
                if (FishController.kind == Fish2D.enumFishKind.enumFishDrillCrab)
                    continue;
                if (FishController.SubType != Fish2D.enumFishSubType.enumFish)
                    continue;

                // Distance is measured from the crab's object. With blast_area 300, a fish 250
                // units away is added and one 300 units away is not.
                float target_counter = Vector3.Distance(temp.transform.position, GetFishGameObject().transform.position);
                if (target_counter < blast_area)
                {
                    iListID.Add(FishController.sid);
                }
            }
            return iListID;
        }

        #region Feature
        //播放數算分數
        public override void TriggerCountingScore()
        {
            // Update reads this flag on a later frame and calls CountingScore.
            is_trigger_counting_score = true;
        }
        /// <summary>
        /// Runs once per trigger, because the flag is cleared at the end.
        /// </summary>
        private void CountingScore()
        {
            // The sign gets iTotalWin to count up, and the win audio follows 0.5 s later.
            m_bombcrabsign_obj.GetComponent<FeatureDeclare>().TriggerCountingScore(iTotalWin);
            Invoke("PlayWinScoreAudio", 0.5f); 
            is_trigger_counting_score = false;
        }
        public override void PlayWinScoreAudio()
        {
            base.PlayWinScoreAudio();
        }

        //魚表演完結束
        public override void FeatureEnd()
        {
            // Shows again the children hidden by Explosion before the feature objects are
            // destroyed.
            for (int i = 0; i < _inactive_obj.Count; i++)
            {
                // Restores the children hidden in Explosion. If Explosion never ran, the list is
                // empty and nothing changes.
                _inactive_obj[i].SetActive(true);
            }
            if (m_blast_area_obj != null)
            {
                Destroy(m_blast_area_obj);
                m_blast_area_obj = null;
            }
            if (m_bombcrabsign_obj != null)
            {
                Destroy(m_bombcrabsign_obj);
                m_bombcrabsign_obj = null;
            }

            if (m_explosion_obj != null)
            {
                Destroy(m_explosion_obj);
                m_explosion_obj = null;
            }
            // Raised last, after every object this feature created has been destroyed.
            OnRelease(GetSeatID(), GetFeatureID());
            
        }
        #endregion
    }
}
