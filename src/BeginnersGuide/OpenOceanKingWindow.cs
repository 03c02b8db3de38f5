/*
 * Lobby step that offers the player a popup leading to the fish-hunter lobby at most once per
 * session, and otherwise moves on to m_PassNextStep. The empty DoBeforeTransit override means the
 * inherited condition list is never consulted.
 */
using UnityEngine;

namespace BeginnersGuide
{
    [CreateAssetMenu(menuName = "Beginner's Guide/Step/Open OceanKing Window")]
    public class OpenOceanKingWindow : IBGuideStepConditionTransit
    {
        public IBGuideStep m_PassNextStep;

        protected override ActionReturnCode DoAction()
        {
            // Skips straight to m_PassNextStep when the local save flag FH_ENTER_FROM_LOBBY equals
            // 1 or the popup has already been shown.
            if ((Local.HasKey(SaveType.FH_ENTER_FROM_LOBBY) && Local.GetInt(SaveType.FH_ENTER_FROM_LOBBY) == 1) || BeginnersGuideController.MonoRef.m_bIsFHTodayShow)
            {
                m_TransitionNextState = m_PassNextStep;
                m_CollectionController.Transit(string.Empty);
                return ActionReturnCode.NONE;
            }

            // 若未開啟OceanKing則不進行
            if ( ArgsCtrl.Instance.m_isFishRootAvalible )
            {
                // 於本次登入期間已進行彈窗顯示
                BeginnersGuideController.MonoRef.m_bIsFHTodayShow = true;

                GameObject goLobbyToFish = PopUpMessageCtrl.ShowLobbyToFishHunterLobbyWindow(PopUpMessageCtrl.SocialPanelMessageType.FH_LOBBY_TO_FISHLOBBY_WINDOW);
                if ( goLobbyToFish != null )
                {
                    // The popup gets ClickTreasureOfDeepSeaBtn for its button.
                    // m_TransitionNextState is left unchanged here, so the guide continues to
                    // whatever step it already holds.
                    goLobbyToFish.GetComponent<FH_LobbyTutorialToFish>().StartInit(ClickTreasureOfDeepSeaBtn);
                    m_CollectionController.Transit( string.Empty );
                }
                else
                {
                    // No popup object could be created, so the step falls through to
                    // m_PassNextStep.
                    m_TransitionNextState = m_PassNextStep;
                    m_CollectionController.Transit( string.Empty );
                    return ActionReturnCode.NONE;
                }
            }
            else
            {
                Debug.Log("FHLobbyToFishTutorialGobjIsNull", Debug.PrintLevel.all);
                m_TransitionNextState = m_PassNextStep;
                m_CollectionController.Transit(string.Empty);
                return ActionReturnCode.NONE;
            }

            return ActionReturnCode.NONE;
        }

        /// <summary>
        /// Logs the click as a player event, then loads the fish-hunter lobby through the loading
        /// scene.
        /// </summary>
        public void ClickTreasureOfDeepSeaBtn()
        {
            LogCtrl.Instance.LogPlayerEvent(LogCtrl.EVENT_ID.CLICK_FISH_TUTORIAL_WINDOW, string.Empty,string.Empty);
            LoadSceneManager.Instance.LoadScene(SceneState.Loading, SceneState.FishHunterLobby);
        }

        protected override void DoBeforeTransit(){}
        protected override void DoFinish(){}
    }
}
