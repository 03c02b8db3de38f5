/*
 * A tile sprite that flips between face-down and face-up through MahjongAnimation, moves along 2D
 * track paths and reports clicks. The Suit value doubles as the index into MahjongAnimation's
 * last-half prefixes, so SetSymbol, SetFace and TurnOver all tie the shown frames to the current
 * suit. Clicks go through the static OnClickTile event, whose handler decides whether the tile may
 * flip. An accepted tile flips with its glare effect and disables its collider so it cannot be
 * picked again. Movement and scale run as two parallel coroutines over the same duration, driven
 * by a MovingTrack chosen by index.
 */
namespace MiniJPGame
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// One movement preset: a path, a duration in seconds, a scale curve over progress 0 to 1, and
    /// an optional effect object shown while moving.
    /// </summary>
    [System.Serializable]
    public class MovingTrack
    {
        public string name;
        public TrackPathEditor.SimpleTrack2DPath track;
        public float duration;
        /// <summary>
        /// Linear(0, 1, 1, 1) keeps the scale at 1 for the whole move.
        /// </summary>
        public AnimationCurve scaleCurve = AnimationCurve.Linear(0, 1, 1, 1);
        public GameObject runEffect;
        /// <summary>
        /// Extra seconds the run effect stays on after the move ends; only the single-argument
        /// MovingAction uses it.
        /// </summary>
        public float effectDelayTime;
    }

    [RequireComponent(typeof(MahjongAnimation))]
    public class Mahjong : MonoBehaviour
    {
        // Event Listener
        public delegate bool ClickTileAction(Mahjong _mj);
        /// <summary>
        /// Static event shared by every tile; the clicked tile passes itself, and with several
        /// subscribers only the last handler's return value is seen.
        /// </summary>
        public static event ClickTileAction OnClickTile;

        public enum MahjongState
        {
            FaceDown,
            FaceUp
        }

        /// <summary>
        /// Declaration order matters: the value cast to int indexes mLastHalfPrefix and matches
        /// SetSymbol's 0 to 4 mapping.
        /// </summary>
        public enum Suit
        {
            GREEN,
            RED,
            WHITE,
            INGOT,
            FU
        }

        public GameObject m_LightGO;
        public GameObject m_FlipEffectGO;
        public GameObject m_GlareGO;

        private MahjongAnimation m_MAnima;
        private UISprite m_LightSprite;

        private TweenAlpha m_LightTA;
        [HideInInspector]
        public MahjongState m_CurrentState;

        [HideInInspector]
        public Suit m_Suit;
        private TweenAlpha m_GlareTA;

        // 指向群裡的 Mahjong 的 index
        public int m_iIndex;

        // Collider
        BoxCollider m_Collider;

        [HideInInspector]
        public List<MovingTrack> m_MovingTrackList = new List<MovingTrack>();
        /// <summary>
        /// Progress from 0 to 1 along the current path, shared by any Moving coroutine on this
        /// tile.
        /// </summary>
        float m_fMovingProgress;
        float m_fScalingProgress;

        /// <summary>
        /// Seconds for the final fade-in and the alpha it ends at.
        /// </summary>
        public float m_fShowInterval = 1f;
        public float m_fShowAlpha = 0.85f;

        /// <summary>
        /// Puts each new tile in a quiet state: light fully transparent, flip effect off, collider
        /// off until SetTileEnableToClick, animation paused so it does not run on its own, and run
        /// effects off.
        /// </summary>
        void Awake()
        {
            m_MAnima = GetComponent<MahjongAnimation>();
            if (m_LightGO != null)
            {
                m_LightTA = m_LightGO.GetComponent<TweenAlpha>();
                m_LightSprite = m_LightGO.GetComponent<UISprite>();
            }
            if (m_GlareGO != null)
            {
                m_GlareTA = m_GlareGO.GetComponent<TweenAlpha>();
            }
            if (m_LightSprite != null)
            {
                m_LightSprite.color = new Color(1f, 1f, 1f, 0f);
            }

            if (m_FlipEffectGO != null)
                m_FlipEffectGO.SetActive(false);
            m_Collider = GetComponent<BoxCollider>();
            if (m_Collider != null)
                m_Collider.enabled = false;

            if (m_MAnima != null)
                m_MAnima.Pause();

            DisableRunEffect();
        }

        private void DisableRunEffect()
        {
            for (int i = 0; i < m_MovingTrackList.Count; i++)
            {
                GameObject effectObj = m_MovingTrackList[i].runEffect;
                if (effectObj != null)
                {
                    effectObj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Toggles the face and does nothing unless both the animation and the flip effect object
        /// exist. Flipping up with the effect shows the effect and glare and starts the frames 0.6
        /// s later; flipping down always plays the reverse frames at once.
        /// </summary>
        public void TurnOver(bool _isEffect)
        {
            if (m_MAnima == null || m_FlipEffectGO == null)
                return;

            // Rebuilds the frames for the current suit so the flip ends on this suit's face.
            m_MAnima.InitSpriteList((int)m_Suit);
            m_FlipEffectGO.SetActive(false);

            if (m_CurrentState == MahjongState.FaceDown)
            {
                // The state changes at once, so GetFace already reports FaceUp during the 0.6 s
                // delay.
                m_CurrentState = MahjongState.FaceUp;
                if (_isEffect)
                {
                    m_FlipEffectGO.SetActive(true);
                    Glare();
                    StartCoroutine(PlayForwardDelay(0.6f));
                }
                else
                    m_MAnima.PlayForward();
            }
            else if (m_CurrentState == MahjongState.FaceUp)
            {
                m_CurrentState = MahjongState.FaceDown;
                m_MAnima.PlayReverse();
            }
        }

        /// <summary>
        /// Sets the state and jumps to the first or last frame with no animation.
        /// </summary>
        public void SetFace(MahjongState _state)
        {
            if (m_MAnima == null)
                return;

            m_CurrentState = _state;
            m_MAnima.InitSpriteList((int)m_Suit);
            if (_state == MahjongState.FaceUp)
            {
                m_MAnima.SetFaceUp();
            }
            else if (_state == MahjongState.FaceDown)
            {
                m_MAnima.SetFaceDown();
            }
        }

        public MahjongState GetFace()
        {
            return m_CurrentState;
        }

        /// <summary>
        /// Maps 0 to 4 in enum order; any other value logs an error and falls back to FU.
        /// </summary>
        public void SetSymbol(int _idx)
        {
            switch (_idx)
            {
                case 0:
                    m_Suit = Suit.GREEN;
                    break;
                case 1:
                    m_Suit = Suit.RED;
                    break;
                case 2:
                    m_Suit = Suit.WHITE;
                    break;
                case 3:
                    m_Suit = Suit.INGOT;
                    break;
                case 4:
                    m_Suit = Suit.FU;
                    break;
                default:
                    Debug.LogError("[SetSuit] Suit ID is not exist : " + m_Suit);
                    m_Suit = Suit.FU;
                    break;
            }

            RepaintObj();
        }

        /// <summary>
        /// Builds the sprite name directly instead of using the frame lists: face-down uses the
        /// first-half prefix plus "01", face-up uses the suit's last-half prefix plus "04". A
        /// face-up tile therefore shows a new suit right after SetSymbol, which lets
        /// MahjongPick.ChangeTile swap a revealed tile.
        /// </summary>
        void RepaintObj()
        {
            UISprite sprite = GetComponent<UISprite>();
            MahjongAnimation animation = GetComponent<MahjongAnimation>();

            if (m_CurrentState == MahjongState.FaceDown)
                sprite.spriteName = animation.mFirstHalfPrefix + "01";
            else if (m_CurrentState == MahjongState.FaceUp)
                sprite.spriteName = animation.mLastHalfPrefix[(int)m_Suit] + "04";
        }

        IEnumerator PlayForwardDelay(float _delayTime)
        {
            yield return new WaitForSeconds(_delayTime);

            m_MAnima.PlayForward();
        }

        /// <summary>
        /// 點亮麻將。
        /// </summary>
        public void Light()
        {
            if (m_LightGO == null || m_LightTA == null)
                return;

            // Each call restarts the light fade from its beginning, so repeated hints replay the
            // whole fade.
            m_LightGO.SetActive(true);
            m_LightTA.ResetToBeginning(true);
            m_LightTA.PlayForward();
        }

        public void Glare()
        {
            if (m_GlareGO == null || m_GlareTA == null)
                return;

            m_GlareGO.SetActive(true);
            m_GlareTA.ResetToBeginning(true);
            m_GlareTA.PlayForward();
        }

        /// <summary>
        /// 輸入：以 NGUI 畫面座標為準；位移位移。
        /// </summary>
        /// <param name="_idx"></param>
        /// <param name="_startPos"></param>
        /// <param name="_endPos"></param>
        /// <param name="_DurationBias"></param>
        public void MovingAction(int _idx, Vector3 _startPos, Vector3 _endPos, float _DurationBias = 0f)
        {
            // Throws if _idx is outside m_MovingTrackList.
            MovingTrack track = m_MovingTrackList[_idx];
            if (track.runEffect != null)
                track.runEffect.SetActive(true);

            // Moves the ends of the preset's shared path object, so later uses of this track start
            // from these points too.
            track.track.SetStartControlPoint(_startPos);
            track.track.SetEndControlPoint(_endPos);

            // _DurationBias adds the same seconds to moving and scaling so the two stay in step;
            // this overload never switches the run effect off.
            StartCoroutine(Moving(track.track, track.duration + _DurationBias));
            StartCoroutine(Scaling(track.scaleCurve, track.duration + _DurationBias));
        }

        /// <summary>
        /// 輸入：讀取現在物體 position 當做位移位移起始點。
        /// </summary>
        public void MovingAction(int _idx)
        {
            // Uses the path's current control points unchanged.
            MovingTrack track = m_MovingTrackList[_idx];
            if (track.runEffect != null)
            {
                track.runEffect.SetActive(true);
                // Example: a duration of 1.2 and an effectDelayTime of 0.3 switch the effect off
                // 1.5 s after the start.
                StartCoroutine(ClosingRunEffect(track.runEffect, track.duration + track.effectDelayTime));
            }

            StartCoroutine(Moving(track.track, track.duration));
            StartCoroutine(Scaling(track.scaleCurve, track.duration));
        }

        IEnumerator ClosingRunEffect(GameObject _runEffectGO, float _duration)
        {
            yield return new WaitForSeconds(_duration);
            _runEffectGO.SetActive(false);
        }

        IEnumerator Moving(TrackPathEditor.SimpleTrack2DPath _track, float _duration)
        {
            m_fMovingProgress = 0f;
            while (true)
            {
                // Progress grows by frame time over duration; e.g. a duration of 0.5 at 60 fps
                // adds about 0.033 per frame, and the final step clamps to 1 so the tile lands
                // exactly on the path end.
                m_fMovingProgress += Time.deltaTime / _duration;

                if (m_fMovingProgress > 1.0f)
                {
                    m_fMovingProgress = 1f;
                    transform.position = _track.GetPoint(m_fMovingProgress);
                    break;
                }

                transform.position = _track.GetPoint(m_fMovingProgress);

                // Steps once per rendered frame.
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator Scaling(AnimationCurve _scaleCurve, float _duration)
        {
            m_fScalingProgress = 0f;
            while (true)
            {
                m_fScalingProgress += Time.deltaTime / _duration;

                if (m_fScalingProgress > 1.0f)
                {
                    m_fScalingProgress = 1f;
                    // Same clamp as Moving: x and y follow the curve's end value and z stays 1.
                    float sModel = _scaleCurve.Evaluate(m_fScalingProgress);
                    transform.localScale = new Vector3(sModel, sModel, 1f);
                    break;
                }

                float s = _scaleCurve.Evaluate(m_fScalingProgress);
                transform.localScale = new Vector3(s, s, 1f);

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// 設定可以被揀選
        /// </summary>
        public void SetTileEnableToClick()
        {
            if (m_Collider == null)
                return;
            m_Collider.enabled = true;
        }

        /// <summary>
        /// 滑鼠點擊。
        /// </summary>
        public void OnClickTileAction()
        {
            // Tiles without a collider ignore clicks. The handler's true makes the tile flip with
            // effect and turns its collider off.
            if (m_Collider == null)
                return;
            var isclick = OnClickTile(this);
            if (isclick)
            {
                TurnOver(true);

                m_Collider.enabled = false;
            }
        }

        /// <summary>
        /// 自動點擊。
        /// </summary>
        public bool OnAutoClickTileAction()
        {
            // Same as a player click, but returns whether the handler accepted, so an auto-pick
            // caller learns the result.
            if (m_Collider == null)
                return false;

            var _IsClockTile = OnClickTile(this);
            if (_IsClockTile)
            {
                TurnOver(true);

                m_Collider.enabled = false;
            }
            return _IsClockTile;
        }

        //--------------------------------------------------
        // 輔助函數.
        //--------------------------------------------------
        public void ShowFinalFadeIn()
        {
            StartCoroutine(ShowMahjongTile());
        }

        /// <summary>
        /// Fades alpha from 0 to m_fShowAlpha over m_fShowInterval seconds while keeping the
        /// sprite's starting RGB, stepping once per physics tick. Example: an interval of 1 s and a
        /// target of 0.85 give about 0.425 at the halfway point.
        /// </summary>
        IEnumerator ShowMahjongTile()
        {
            float accTime = 0f;
            Color _spriteColor = GetComponent<UISprite>().color;
            while (true)
            {
                // The end check comes before the lerp, so the last pass writes exactly
                // m_fShowAlpha.
                if (accTime / m_fShowInterval > 1.0f)
                {
                    _spriteColor.a = m_fShowAlpha;
                    GetComponent<UISprite>().color = _spriteColor;
                    break;
                }
                float _colorAlpha = Mathf.Lerp(0.0f, m_fShowAlpha, accTime / m_fShowInterval);
                _spriteColor.a = _colorAlpha;
                GetComponent<UISprite>().color = _spriteColor;
                accTime += Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
