/*
 * Base asset for one beginner's-guide step, driven from outside in two calls: Action runs the
 * step's work if the current scene matches, and Transit ends it and lets the subclass pick the
 * next step. Subclasses fill in DoAction, DoFinish and DoBeforeTransit, and choose the next step
 * by writing m_TransitionNextState. Initial must supply the collection controller first, since
 * subclasses in this guide call its Transit from DoAction.
 */
using UnityEngine;

namespace BeginnersGuide
{
	/// <summary>
	/// 目前運作狀態
	/// </summary>
	public abstract class IBGuideStep : ScriptableObject
    {
        /// <summary>
        /// Subclasses overwrite this in DoAction or DoBeforeTransit, so a value set in the
        /// inspector survives only where a step leaves it alone.
        /// </summary>
        [Header("Debug 用 : 此步驟的條件判斷完後，下一步走去哪裡")]
        public IBGuideStep m_TransitionNextState;
        [HideInInspector]
        public BGuideCollectionController m_CollectionController;

        /// <summary>
        /// 指定場景
        /// </summary>
        public string m_TargetSceneName = string.Empty;

		#region Property
        /// <summary>
        /// 狀態名
        /// </summary>
        public string m_Name
        {
			get
            {
				return name;
			}
		}
        #endregion

        #region Variable
        /// <summary>
        /// Holds the JSON passed to the latest Action call, or null when Action was called without
        /// one.
        /// </summary>
        protected JSON m_data;
        /// <summary>
        /// 條件判斷選則
        /// </summary>
        protected int m_conditionStep = -1;
        #endregion

        /// <summary>
        /// 執行行為
        /// </summary>
        protected abstract ActionReturnCode DoAction();
        /// <summary>
        /// 結束本步驟行為前，先判斷下一步驟
        /// </summary>
        protected abstract void DoBeforeTransit();
        /// <summary>
        /// 結束本步驟後要做的事
        /// </summary>
        protected abstract void DoFinish();


        #region Function

        public void Initial(BGuideCollectionController _CollectionController)
        {
            m_CollectionController = _CollectionController;
        }

        /// <summary>
        /// 本次指定的動作，由外部進行呼叫
        /// </summary>
        /// <param name="_data">給行為前來使用的參數</param>
        /// <returns>回傳此次行為的結果，會回傳繼續執行等碼 </returns>
        public ActionReturnCode Action( JSON _data = null)
        {
            m_data = _data;

            // If the step names a scene other than the current one, DoAction never runs and the
            // caller receives SCENE_NOT_MATCH.
            if (IsTargetScene() == false)
            {
                return ActionReturnCode.SCENE_NOT_MATCH;
            }
            return DoAction();
        }
        /// <summary>
        /// 結束此次待機動作，並進行跳轉
        /// </summary>
        /// <param name="_conditionStep">條件檢查的結果為何，如果沒有條件檢查，結果為-1</param>
        public void Transit(int _conditionStep = -1)
        {
            // Stored first so that DoFinish and DoBeforeTransit can read the chosen branch index;
            // the default -1 means there is no condition result.
            m_conditionStep = _conditionStep;

            // 結束狀態
            DoFinish();

            // 執行跳出前的狀態，及跳轉
            DoBeforeTransit();

            if (m_TransitionNextState == null)
            {
                return;
            }
        }

        /// <summary>
        /// 判斷是否為指定場景
        /// </summary>
        /// <returns>true:在指定場景 or 未指定 / false:不在指定場景</returns>
        bool IsTargetScene()
        {
            // 是否為指定場景進行互動
            if (m_TargetSceneName != string.Empty)
            {
                // 目前場景
                string _CurrentScene = BeginnersGuideController.MonoRef.m_CurrentSceneName;
                // 不符合則不進行
                if (m_TargetSceneName != _CurrentScene)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
