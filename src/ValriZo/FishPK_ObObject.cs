/*
 * Switches between a finish panel and an observation panel in response to PK game system events.
 * Start subscribes three handlers and OnDestroy unsubscribes them, and each handler also
 * unsubscribes itself on its first call, so each reacts at most once per object. GoToLobby and
 * CloseObject shrink the observation panel and hide the mask; only GoToLobby then asks the
 * tournament controller to finish the game.
 */
using DG.Tweening;
using PKTournament;
using UnityEngine;
using JallaNia;

namespace ValriZo
{
    public class FishPK_ObObject : MonoBehaviour
    {

        public GameObject ObObject;
        public GameObject UIMack;
        public GameObject FinsihObj;

        bool b_ShowFinishObj;

        private void Start()
        {
            // Needs the client and its PK system to exist when Start runs.
            GameClient.Instance.getPKGameSystem().Event_GameEnd += ShowFinishObj;
            GameClient.Instance.getPKGameSystem().Event_Ob += OpneOB;
            GameClient.Instance.getPKGameSystem().Close_Ob += CloseOB;
        }

        private void OnDestroy()
        {
            GameClient.Instance.getPKGameSystem().Event_GameEnd -= ShowFinishObj;
            GameClient.Instance.getPKGameSystem().Event_Ob -= OpneOB;
            GameClient.Instance.getPKGameSystem().Close_Ob -= CloseOB;
        }

        private void ShowFinishObj(int seat)
        {
            GameClient.Instance.getPKGameSystem().Event_GameEnd -= ShowFinishObj;

            FinsihObj.SetActive(true);
        }

        private void OpneOB()
        {
            GameClient.Instance.getPKGameSystem().Event_Ob -= OpneOB;

            // Observation opens 2 s later, and only if the finish panel is showing. end_game with
            // a nonzero ob raises Event_GameEnd first, so when both handlers are subscribed the
            // panel is already on.
            if (FinsihObj.activeInHierarchy)
            {
                DOVirtual.DelayedCall(2.0f, () =>
                {
                    FinsihObj.SetActive(false);

                    UIMack.SetActive(true);
                    ObObject.SetActive(true);
                    // Grows to full size over 0.5 s; the closing methods leave it at scale zero.
                    ObObject.transform.DOScale(Vector3.one, 0.5f);
                }, true);
            }
        }

        private void CloseOB()
        {
            GameClient.Instance.getPKGameSystem().Close_Ob -= CloseOB;

            // A visible observation panel shrinks away over 0.5 s; otherwise all three objects are
            // hidden after 0.5 s, which for end_game with ob 0 hides the finish panel just shown.
            if (ObObject.activeInHierarchy)
            {
                ObObject.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() => {
                    ObObject.SetActive(false);
                    UIMack.SetActive(false);
                });
            }
            else
            {
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    FinsihObj.SetActive(false);
                    UIMack.SetActive(false);
                    ObObject.SetActive(false);
                }, true);
            }
        }

        public void GoToLobby()
        {
            ObObject.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() => {
                ObObject.SetActive(false);
                UIMack.SetActive(false);
                if (GameLogic_Lobby.Instance != null &&
                    GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
                {
                    // The stage is set before the finish request is sent.
                    FHPKTourCtrl.Instance.PKStage = LoadingStage.GotoPKLobby;
                    FHPKTourCtrl.Instance.ReqCalledFinishGame(GameClient.Instance.getGameSystem().getMainPlayerSeat());
                }
            });
        }

        public void CloseObject()
        {
            ObObject.transform.DOScale(Vector3.zero, 0.5f).OnComplete(() => {
                ObObject.SetActive(false);
                UIMack.SetActive(false);
            });
        }
    }
}
