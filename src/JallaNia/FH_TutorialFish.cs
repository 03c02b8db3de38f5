/*
 * Animates the tutorial's target fish with DOTween tweens and delayed calls. It shows the sea
 * turtle, then moves, shrinks and removes it once the shot ends, and reports that to the tutorial
 * UI through FH_TutorialSystem. It also hides, moves and plays a death sequence on the two golden
 * sharks.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;

namespace JallaNia
{
    public class FH_TutorialFish : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] SeaTurtle;

        [SerializeField]
        private GameObject[] GoldenShark;

        [SerializeField]
        private Animator m_ShowTurle;

        [SerializeField]
        private Animator m_ShowShark2;

        [SerializeField]
        private GameObject  GoldEffect;

        [SerializeField]
        private GameObject  m_DieFishPos;

        [SerializeField]
        private Vector3[]   p_TurtlePos;
        [SerializeField]
        private Vector3[]   p_SharkPos;

        private DG.Tweening.Sequence m_Seq;

        /// <summary>
        /// Only GoldenShark[1]'s move tween carries this id. Killing it in DieFishEffect stops that
        /// shark while GoldenShark[0] keeps its 20-second move.
        /// </summary>
        const string m_SharkKey = "SharkMove";

        public void ShowTurtle()
        {
            SeaTurtle[0].SetActive(true);
        }

        public void HideGoldenShark(bool IsHide)
        {
            GoldenShark[0].SetActive(!IsHide);
            GoldenShark[1].SetActive(!IsHide);
        }

        public void ShootTurtleEnd()
        {
            SeaTurtle[0].transform.DOLocalMove(new Vector3(-329f, 307f,0f),0.5f);
            m_ShowTurle.SetInteger("State",9);
            // The 0.5-second delay matches the move above, so the shrink and QuestShootFinish
            // start once the turtle has arrived.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                SeaTurtle[0].transform.DOScale(new Vector3(0f,0f,0f),0.5f);
                FH_TutorialSystem.Instance.getTutorialUI().QuestShootFinish();
            });
        }

        public void SharkMove()
        {   
            GoldenShark[0].transform.DOLocalMove(p_SharkPos[0],20f);
            GoldenShark[1].transform.DOLocalMove(p_SharkPos[1],20f).SetId(m_SharkKey);
        }

        /// <summary>
        /// Timeline from the call: rotate to -90 degrees and stop the swim at once, move to
        /// m_DieFishPos at 0.8 seconds, then at 5 seconds shrink to zero over 1.2 seconds while a
        /// sequence rotates to 0 and then 180 degrees.
        /// </summary>
        public void DieFishEffect()
        {
            GoldEffect.SetActive(true);
            m_ShowShark2.SetInteger("State",9);
            GoldenShark[1].transform.DOLocalRotate(new Vector3(0f,0f,-90f),0.5f);
            DOTween.Kill(m_SharkKey);
            DOVirtual.DelayedCall(0.8f, () =>
            {
                GoldenShark[1].transform.DOMove(m_DieFishPos.transform.position,1f);
            });
            DOVirtual.DelayedCall(5f,()=>
            {
                Sequence s = DOTween.Sequence();
                GoldenShark[1].transform.DOScale(Vector3.zero,1.2f);
                s.Append(GoldenShark[1].transform.DORotate(new Vector3(0f,0f,0f),0.5f));
                s.Append(GoldenShark[1].transform.DORotate(new Vector3(0f,0f,180f),0.5f));
            });

        }

    }
}
