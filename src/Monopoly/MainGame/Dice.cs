/*
 * Drives one die that is shown either as a 2D image with a scale tween or as a 3D mesh with an
 * animator and particles. Roll switches to 3D, fires the Roll trigger and sets the face for the
 * given point. Disappear fires the exit animation. Appear and Refresh return to the 2D image and
 * replay its tween.
 */
using System.Collections;
using UnityEngine;

namespace Monopoly.MainGame
{
    public class Dice : MonoBehaviour
    {
        [Header("骰子動畫控制")]
        public Animator m_RollDiceAnimator;

        [Header("骰子投出的移動粒子")]
        public GameObject m_MovingParicle;

        [Header("骰子出現的粒子")]
        public GameObject m_AppearParicle;

        [Header("骰子點數控制的 Mesh Renderer")]
        public MeshRenderer m_DiceFace;

        [Header("骰子影子的 Mesh Renderer")]
        public MeshRenderer m_DiceShadow;

        [Header("2D骰子圖")]
        public TweenScale m_Dice2DImg;

        /// <summary>
        /// Starts in 2D so the 3D mesh and shadow stay hidden until a roll.
        /// </summary>
        private void Awake()
        {
            Switch2DAnd3D(false);
        }

        public void Refresh()
        {
            Switch2DAnd3D(false);
            // Restarts the Idle state from normalized time 0, whatever state the animator was in.
            m_RollDiceAnimator.Play("Idle", -1, 0);
            m_Dice2DImg.ResetToBeginning(true);
            m_Dice2DImg.PlayForward();
        }

        public void Roll(int _point)
        {
            Switch2DAnd3D(true);
            m_MovingParicle.gameObject.SetActive(true);
            m_AppearParicle.gameObject.SetActive(false);
            m_RollDiceAnimator.SetTrigger("Roll");
            SetDiceFace(_point);
        }

        public void Disappear()
        {
            m_MovingParicle.gameObject.SetActive(false);
            m_RollDiceAnimator.SetTrigger("Disappear");
        }

        public void Appear()
        {
            Switch2DAnd3D(false);
            m_Dice2DImg.ResetToBeginning(true);
            m_Dice2DImg.PlayForward();
            StartCoroutine(PlayAppearEffect());

        }

        public void Switch2DAnd3D(bool _is3D)
        {
            if (_is3D)
            {
                m_Dice2DImg.gameObject.SetActive(false);
                m_DiceFace.enabled = true;
                m_DiceShadow.enabled = true;
            }
            else
            {
                m_Dice2DImg.gameObject.SetActive(true);
                m_DiceFace.enabled = false;
                m_DiceShadow.enabled = false;
            }
        }

        /// <summary>
        /// Shows face 1 at once and turns on the appear particles half a second later.
        /// </summary>
        private IEnumerator PlayAppearEffect()
        {
            SetDiceFace(1);
            yield return new WaitForSeconds(0.5f);
            m_AppearParicle.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each face takes a sixth of the texture height and is chosen by a vertical offset of (7 -
        /// point)/6 on both the main and bump textures: point 1 gives 1.0, point 6 gives about
        /// 0.167.
        /// </summary>
        private void SetDiceFace(int _point)
        {
            float _offset = 1.0f * 0.1666666667f * (7 - _point);
            m_DiceFace.material.SetTextureOffset("_MainTex", new Vector2(0, _offset));
            m_DiceFace.material.SetTextureOffset("_BumpMap", new Vector2(0, _offset));
        }

    }
}
