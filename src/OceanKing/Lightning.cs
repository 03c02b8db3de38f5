/*
 * Animates one lightning bolt from a start object to a target object, then reports completion.
 * Setup resets the line, ball and explosion objects and starts the state machine. The owner must
 * call Proccess every frame, and Proccess dispatches on m_State. The line grows until it reaches
 * the target, locking the target fish. The ball then appears for one frame at an enlarged size and
 * resizes over m_fBallScaleTick. An invoked Explosion makes the ball fire its callback, which sets
 * OnExplosionFinished and raises OnFinishedEvent. Both endpoints are re-read on every access, so
 * the bolt follows moving fish.
 */
using UnityEngine;
using UnitySteer2D.Behaviors;
using OceanKing;
using System;

namespace OceanKing {
    public class Lightning : MonoBehaviour {
        /// <summary>
        /// The sender is this lightning's own gameObject.
        /// </summary>
        public delegate void OnFinished(GameObject sender);

        public OnFinished OnFinishedEvent;
        public GameObject m_LineGo;
        public GameObject m_BallGo;
        public GameObject m_ExplosionGo;
       
        //INPUT DATA
        public GameObject m_startGo;
        public GameObject m_TargetGo;

        private Vector3 m_v3TargetPosOffset = Vector3.zero;
        private Vector3 m_v3FromPosOffset = Vector3.zero;

        private Vector3 m_v3TargetScale;
        private Vector3 m_v3FromScale;
        private float m_fTick;
        /// <summary>
        /// Length in seconds of the ball resize phase, measured by m_fTick.
        /// </summary>
        private float m_fBallScaleTick = 0.8f;
        /// <summary>
        /// Length in seconds of the line-growth phase.
        /// </summary>
        private float m_fLineScaleTick = 0.3f;
        public float SceneDataMoveAmount;
        /// <summary>
        /// Set to false by Setup and to true once the line reaches the target.
        /// </summary>
        public bool IsLightningLock;
        private int m_iSeatID = -1;

        public bool IsCollisioned
        {
            get
            {
                // Only the end state counts here, whereas IsFinished also accepts IDEL.
                return m_State == LightningState.OnExplosionFinished ? true : false;
            }
        }

        private enum LightningState
        {
            /// <summary>
            /// IDEL is the enum's first member and therefore the default of m_State, so an object
            /// that was never set up reports IsFinished true.
            /// </summary>
            IDEL,
            LineTweenTo,
            LineTweenDown,
            BallTweenScaleTo,
            BallTweenScaleDown,
            OnExplosionFinished
        }
        private LightningState m_State;

        /// <summary>
        /// Uses the Fish2D craft's vShiftPosition when the target has a Fish2D, otherwise its
        /// transform position, with the offset added in both cases.
        /// </summary>
        private Vector3 m_v3TargetPos
        {
            get
            {
                if(m_TargetGo.GetComponent<Fish2D>() == null) {
                    return m_TargetGo.transform.position + m_v3TargetPosOffset;
                } else {
                    return m_TargetGo.GetComponent<Fish2D>().craft.vShiftPosition + m_v3TargetPosOffset;
                }
            }
        }
        private Vector3 m_v3FromPos
        {
            get
            {
                if(m_startGo.GetComponent<Fish2D>() == null) {
                    return m_startGo.transform.position + m_v3FromPosOffset;
                } else {
                    return m_startGo.GetComponent<Fish2D>().craft.vShiftPosition + m_v3FromPosOffset;
                }
            }
        }

        public bool Setup(
            GameObject startGo,
            GameObject targetGo,
            Vector3 offsetFromPos,
            Vector3 offsetTargetPos,
            OnFinished del,
            bool pullback)
        { 
            // Returns false and leaves all state untouched.
            if (startGo == null || targetGo == null) {
                Debug.LogError("Setup Object is null");
                return false;
            }
            m_startGo = startGo;
            m_TargetGo = targetGo;

            //check
            if(!m_TargetGo.activeSelf) {
                m_TargetGo.SetActive(true);
            }
            // The target must carry a Fish2D here. When FishInEdge returns false, the fish is
            // marked as catching and its craft position is moved to (conOceanWidth,
            // conOceanHeight/2).
            if(!m_TargetGo.GetComponent<Fish2D>().FishInEdge()) {
                m_TargetGo.GetComponent<Fish2D>().state = Fish2D.enumFishState.enumFishCatching;
                m_TargetGo.GetComponent<Fish2D>().craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth, OceanKingGameData.conOceanHeight / 2, 0);
            }

            //先抓相關尺寸
            startBounds = (m_startGo.GetComponentInChildren<SpriteRenderer>() != null) ?
                m_startGo.GetComponentInChildren<SpriteRenderer>().bounds :
                new Bounds(startGo.transform.position, Vector3.one);
            // targetBounds later sizes the ball; without a child SpriteRenderer, a unit box at the
            // target's position is used instead.
            targetBounds = (m_TargetGo.GetComponentInChildren<SpriteRenderer>() != null) ?
                m_TargetGo.GetComponentInChildren<SpriteRenderer>().bounds :
                new Bounds(targetGo.transform.position, Vector3.one);          

            m_v3TargetPosOffset = offsetTargetPos;
            m_v3FromPosOffset = offsetFromPos;

            //重置所有資訊
            m_LineGo.transform.localScale = new Vector3(m_LineGo.transform.localScale.x, 0.01f, m_LineGo.transform.localScale.z);
            // Resetting the ball and explosion lets the same object be set up again from a clean
            // state.
            m_BallGo.transform.localScale = new Vector3(1, 1, 1);
            m_BallGo.SetActive(false);
            m_ExplosionGo.SetActive(false);

            //開始
            m_State = LightningState.LineTweenTo;

            //準備需要的資訊
            //step 1
            SetResizeLineRatio();
            // Replaces any earlier listener rather than adding to it.
            OnFinishedEvent = del;            

            IsLightningLock = false;
            // Chooses, at lock time, between CatchByLightning (true) and CatchByLightningStopMove
            // (false).
            m_bPullback = pullback;

            return true;
        }

        private void DelaySound() {
            // Halves the volume when the seat belongs to another player.
            float volume = PlayerInfoManager.Instance.IsOtherPlayersSeat(m_iSeatID) ? 0.5f : 1;
            OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._22_flashline_main2, volume);
            // The looping main sound starts only if it is not already playing, so overlapping
            // bolts share one instance.
            if (OceanKing_AudioManager.Instance.FindPlaying(OceanKing_AudioManager.Sound._22_flashline_main) == null) {
                OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._22_flashline_main, volume, true);
            }
        }

        void OnDestroy() {
            OnFinishedEvent = null;
        }
        // Use this for initialization
        void Start() {            
            m_BallGo.GetComponent<LightningBall>().SetColliderActive(false);
        }

        public void Proccess()
        {
            // m_fTick is reset by SetResizeLineRatio and GetResizeBallRatio, so each timed phase
            // measures from its own start.
            m_fTick += Time.deltaTime;
            switch(m_State)
            {
                case LightningState.LineTweenTo:
                    InvokeUpdateLineAndAngle();
                    break;
                case LightningState.BallTweenScaleTo:
                    UpdateBallScale();
                    UpdateLightningBall();
                    break;
                case LightningState.BallTweenScaleDown:
                    InvokeBallScaleSmall();
                    UpdateLightningBall();
                    break;
                case LightningState.LineTweenDown:
                    UpdateLightningBall();
                    break;
                case LightningState.IDEL:
                // The end states keep the line and ball tracking the moving endpoints.
                case LightningState.OnExplosionFinished: 
                    UpdateLightningBall();
                    break;
            }
        }

        /// <summary>
        /// Runs once, on the frame the line reaches the target.
        /// </summary>
        private void FishLockPull() {
            if (!m_TargetGo.activeSelf) {
                m_TargetGo.SetActive(true);
            }
            if (!m_TargetGo.GetComponent<Fish2D>().FishInEdge()) {
                m_TargetGo.GetComponent<Fish2D>().craft.vPosition = new Vector3(OceanKingGameData.conOceanWidth, OceanKingGameData.conOceanHeight / 2, 0);
            }
            if (!m_bPullback) {
                m_TargetGo.GetComponent<Fish2D>().CatchByLightningStopMove();
            } else {
                m_TargetGo.GetComponent<Fish2D>().CatchByLightning();
            }
            
        }

        private void StopPullFish() {
            // Only fish for which FishInEdge is true are stopped; any other fish is left as it is.
            if(!m_TargetGo.GetComponent<Fish2D>().FishInEdge()) {
                return;
            }
			m_TargetGo.GetComponent<Fish2D>().CatchByLightningStopMove();
        }


        //STEP1 : Resize Line To Correctlly Ratio
        private void SetResizeLineRatio()
        {
            m_LineGo.transform.localScale = new Vector3(1, 0, 1);
            m_fTick = 0;
        }

        //STE2 : Resize the line from actior(from) to obstacle(to)
        private void InvokeUpdateLineAndAngle()
        {
            Vector3 diffPos = DiffPos(m_v3TargetPos, m_v3FromPos);
            // Atan2 takes its arguments as (x, y), giving the angle clockwise from +y, and it is
            // negated for the Euler z. For a difference of (100, 0) the angle is 90°, and a
            // rotation of -90 turns the line's +y toward +x. The components are floored to
            // integers first.
            float deg = Mathf.Atan2((int)Mathf.Floor(diffPos.x), (int)Mathf.Floor(diffPos.y)) * Mathf.Rad2Deg;
            // For example, a distance of 500 gives a full line y-scale of 0.8.
            float fLength = diffPos.magnitude * 0.0016f;
            // The line grows linearly over m_fLineScaleTick, reaching half its length at 0.15 s;
            // the clamp in Lerp holds it at full length afterwards.
            float fRatio = Mathf.Lerp(0, fLength, m_fTick / m_fLineScaleTick);

            m_LineGo.transform.position = m_v3FromPos;
            m_LineGo.transform.localRotation = Quaternion.Euler(0, 0, -deg);
            m_LineGo.transform.localScale = new Vector3(m_LineGo.transform.localScale.x, fRatio, m_LineGo.transform.localScale.z);

            if(m_fTick >= m_fLineScaleTick)
            {
                m_State = LightningState.BallTweenScaleTo;
                FishLockPull(); // 第0次時，魚被電到時
                IsLightningLock = true;
            }
        }

        //STE3 : 設定一次
        private void UpdateBallScale()
        {
            // Runs for a single frame only, because it moves the state on at once.
            m_BallGo.SetActive(true);
            m_BallGo.transform.position = m_v3TargetPos;
            float ratio = 1f;
            // The ball is enlarged just enough that its width equals twice the target's height.
            // For a target height of 50 and a ball width of 40, the ratio is 2.5. A ball that is
            // already large enough keeps a ratio of 1.
            float targetSize = targetBounds.size.y * 2;
            float sizeOfBall = m_BallGo.GetComponent<LightningBall>().GetSpriteSize();
            if (targetSize > sizeOfBall) {
                ratio = targetSize / sizeOfBall;
            }
            m_BallGo.GetComponent<LightningBall>().ChangeSize(ratio);
            m_State = LightningState.BallTweenScaleDown;
            GetResizeBallRatio();
        }

        //STE3.1 : Get Resize ball ratio
        private void GetResizeBallRatio() {
            SpriteRenderer targetSr = m_BallGo.GetComponent<SpriteRenderer>();
            float targetSize = Mathf.Max(targetBounds.size.x, targetBounds.size.y);
            float sizeOfBall = m_BallGo.GetComponent<LightningBall>().GetSpriteSize();
            // For example, a target of 80×50, a ball width of 100 and a scale of 1 give 0.8, which
            // the next line multiplies by 1.4 to get 1.12. The ball width here already includes
            // the enlargement from UpdateBallScale.
            resize_ball_ratio = targetSize / sizeOfBall / transform.localScale.x;
            // 調整球比例
            resize_ball_ratio *= LIGHTING_SIZE * 0.7f;
            m_fTick = 0;
        }

        //STE4 : Resize BallGo
        private void InvokeBallScaleSmall()
        {
            m_BallGo.transform.position = m_v3TargetPos;
            if(m_fTick < m_fBallScaleTick)
            {
                // Because ChangeSize sets absolute scales, this lerp starts from base size 1, not
                // from the ratio applied in UpdateBallScale.
                float fRatio = Mathf.Lerp( 1 , resize_ball_ratio , 
                                            m_fTick / m_fBallScaleTick );
                m_BallGo.GetComponent<LightningBall>().ChangeSize(fRatio);
            }
            else
            {
                m_BallGo.GetComponent<LightningBall>().SetColliderActive(true);
                // This branch runs once, since the state changes in the same step.
                m_BallGo.GetComponent<LightningBall>().CollisionTiggerEvent += new LightningBall.CollisionTigger(StopPullFish);
                m_State = LightningState.LineTweenDown;
                // Invoke finds the method by its name string, so renaming Explosion would stop it
                // from being called.
                Invoke("Explosion", 0.1f);
            }
        }

        private Vector3 DiffPos(Vector3 targetFishPos,  Vector3 fromFishPos)
        {
            Vector3 diffPos = targetFishPos - fromFishPos;
            // Dropping z keeps the length and angle two-dimensional.
            diffPos.z = 0;
            return diffPos;
        }

        private void UpdateLightningBall()
        {
            Vector3 diffPos = DiffPos(m_v3TargetPos, m_v3FromPos);
            float fLength = diffPos.magnitude * 0.0016f;
            float deg = Mathf.Atan2((int)Mathf.Floor(diffPos.x), (int)Mathf.Floor(diffPos.y)) * Mathf.Rad2Deg;
            m_LineGo.transform.position = m_v3FromPos;
            m_LineGo.transform.rotation = Quaternion.Euler(0, 0, deg * -1);
            // Uses the full length with no tween and forces the x and z scales to 1.
            m_LineGo.transform.localScale = new Vector3(1, fLength, 1);

            if(m_BallGo.activeSelf)
                m_BallGo.transform.position = m_v3TargetPos;
            if(m_ExplosionGo.activeSelf)
                m_ExplosionGo.transform.position = m_BallGo.transform.position;
        }

        void OnTriggerEnter2D(Collider2D _Collider) {
            if(_Collider.tag == "LightningBall") {
                StopPullFish();
            }
        }

        //STEP 5
        public void Explosion()
        {
            m_ExplosionGo.SetActive(true);
            // The explosion is sized at twice the ball's root scale.
            m_ExplosionGo.transform.localScale = new Vector3(m_BallGo.transform.localScale.x * 2, m_BallGo.transform.localScale.y * 2, 1);
            // The zeroed position is corrected by UpdateLightningBall, which moves the explosion
            // onto the ball on each frame.
            m_ExplosionGo.transform.localPosition = new Vector3(0, 0, 0);
            // The subscription must come before PlayLightGasAnimator, which fires the callback
            // synchronously; in the reverse order the bolt would never reach its end state.
            m_BallGo.GetComponent<LightningBall>().ExplosionCallbackEvent += OnExplosionFInished;
            m_BallGo.GetComponent<LightningBall>().PlayLightGasAnimator();
        }

        //STEP 6: Callback from m_BallGo
        private void OnExplosionFInished()
        {
            m_State = LightningState.OnExplosionFinished;
            m_ExplosionGo.SetActive(false);
            // Unsubscribing keeps a later explosion of the same ball from calling this method
            // again.
            m_BallGo.GetComponent<LightningBall>().ExplosionCallbackEvent -= OnExplosionFInished;
            if (OnFinishedEvent != null) {
                OnFinishedEvent(gameObject);
            }
        }

        public bool IsFinished()
        {
            if(m_State == LightningState.IDEL || m_State == LightningState.OnExplosionFinished)
                return true;
            return false;
        }

        bool m_bPullback = false;
        /// <summary>
        /// Together with the 0.7 factor, this multiplies the ball's resize ratio by 1.4.
        /// </summary>
        private float LIGHTING_SIZE = 2f; // 閃電魔物圖片大小
        float resize_ball_ratio = 0;
        Bounds startBounds;
        Bounds targetBounds;
	}
}
