/*
 * Switches the slot display between main-game and free-game visuals by fading scene and frame
 * objects with TweenAlpha and swapping the two animation objects. A transition is triggered either
 * by PlayPerform, which reads the base class's IsStarted and IsEnding flags, or by the host's
 * start-game-finished event when the server data holds the multiplier key. m_state records which
 * side is shown so that a repeated request does not replay the same transition.
 */
using UnityEngine;

namespace ALLAVEX
{
	/// <summary>
	/// Title: G53_FreeGame
	/// Description: 自由遊戲
	/// </summary>
	public class G53_FreeGame : FreeGameBase
	{

		[SerializeField]
		private MainGameHostPlus_Grid m_MainGameHost;

		[SerializeField]
		private GameObject m_MGSceneGobj;
		[SerializeField]
		private GameObject m_MGFrameGobj;
		[SerializeField]
		private GameObject m_FGSceneGobj;
		[SerializeField]
		private GameObject m_FGFrameGobj;
		[SerializeField]
		private GameObject m_MGAnima;
		[SerializeField]
		private GameObject m_FGAnima;
		/// <summary>
		/// Duration, in seconds, used for all four fades in both directions.
		/// </summary>
		[SerializeField]
		private float m_fTransTime = 0.5f;

		private enum Status
		{
			STARTED,
			ENDED,
		}

		/// <summary>
		/// 免費遊戲狀態
		/// </summary>
		private Status m_state = Status.ENDED;

#region Unity Event

		private void Awake()
		{
			m_MainGameHost.Event_StartGameFinished += OnStartGameFinished;
		}

		private void OnDestroy()
		{
			m_MainGameHost.Event_StartGameFinished -= OnStartGameFinished;
		}

#endregion

#region Public Methods

		/// <summary>
		/// 開始播放演出
		/// </summary>
		public override float PlayPerform(int[] nResultAry)
		{
			Debug.LogError(" #### G53 Free Game Perform ##### ");
			// IsEnding is checked first, so if both flags are set the ending is performed and
			// IsStarted stays set for a later call.
			if (IsEnding)
			{
				if (m_state == Status.ENDED)
				{
					return 0f;
				}

				m_state = Status.ENDED;
				m_IsEnding = false;

				EnterFreeGame(false);
			}
			else if (IsStarted)
			{
				if (m_state == Status.STARTED)
				{
					return 0f;
				}

				IsStarted = false;
				m_state = Status.STARTED;

				EnterFreeGame(true);
			}

			// Every path returns zero, so the caller does not wait for the fade to finish.
			return 0f;
		}

#endregion

#region Private Methods

		private void FadeInOutFunc(GameObject _target, bool _active, float _time)
		{
			var tweenAlpha = _target.GetComponent<TweenAlpha>();
	
			if (tweenAlpha == null)
			{
				tweenAlpha = _target.AddComponent<TweenAlpha>();
			}

			// Disabling and resetting before setting from and to restarts the tween from its
			// beginning, even if a previous fade is still running.
			tweenAlpha.enabled = false;
			tweenAlpha.Reset();
			if (_active)
			{
				tweenAlpha.from = 0.01f;
				tweenAlpha.to = 1.0f;
			}
			else
			{
				tweenAlpha.from = 1.0f;
				tweenAlpha.to = 0.01f;
			}			

			tweenAlpha.duration = _time;
			tweenAlpha.enabled = true;
		}

		private void EnterFreeGame(bool _bIsOn)
		{
			// Animation objects switch instantly, while scenes and frames fade over m_fTransTime.
			if (_bIsOn)
			{
				FadeInOutFunc(m_MGSceneGobj, false, m_fTransTime);
				FadeInOutFunc(m_MGFrameGobj, false, m_fTransTime);
				FadeInOutFunc(m_FGSceneGobj, true, m_fTransTime);
				FadeInOutFunc(m_FGFrameGobj, true, m_fTransTime);
				m_MGAnima.SetActive(false);
				m_FGAnima.SetActive(true);
			}
			else
			{
				FadeInOutFunc(m_MGSceneGobj, true, m_fTransTime);
				FadeInOutFunc(m_MGFrameGobj, true, m_fTransTime);
				FadeInOutFunc(m_FGSceneGobj, false, m_fTransTime);
				FadeInOutFunc(m_FGFrameGobj, false, m_fTransTime);
				m_MGAnima.SetActive(true);
				m_FGAnima.SetActive(false);
			}
		}

#endregion

#region Event Handle

		private void OnStartGameFinished(System.EventArgs e)
		{
			var evt = e as NetworkConnt.ReceiveGridStartGameArgs;

			// Enters the bonus round and records it in m_state, so a later PlayPerform with
			// IsEnding set fades back to the main game.
			if (evt.m_gameStateArgs.m_DataDic == null)
			{
				return;
			}

			// Only the presence of the key is checked; its value is not read. IsStarted is not
			// cleared here, so a later PlayPerform that sees IsStarted finds STARTED and returns.
			const string key = "free_game_multipiler";
			if (!evt.m_gameStateArgs.m_DataDic.Contains(key))
			{
				return;
			}

			m_state = Status.STARTED;
			EnterFreeGame(true);
		}
#endregion

		void Start()
		{
		}

		void Update()
		{
		}
	}
}
