/*
 * Drives a nesting-shell fish effect. Each PlayShelling call shows the first inactive shell,
 * orients it and plays its OPEN animation if it has one. It then shrinks the main body by the next
 * per-step factor and hides the shell after m_fShellingTime so it can be reused. The shelling
 * count, set by Init and advanced by PlayShelling, picks the scale factor in ShellScaleing. Shake
 * rotates the body separately, alternating direction between calls.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// 套娃魚
    /// </summary>
    public class MatryoshkaFishCtrl : MonoBehaviour
    {
        /// <summary>
        /// Body transform that is shrunk after each shelling and rotated by Shake; shells copy its
        /// z rotation.
        /// </summary>
        [SerializeField] private Transform m_Main;

        /// <summary>
        /// Shell objects and their Spine animations are matched by index, so the second array must
        /// cover every index of the first.
        /// </summary>
        [SerializeField] private GameObject[] m_ShellObj;
        [SerializeField] private SkeletonAnimation[] m_ShellSkeletonAnimation;

        /// <summary>
        /// 殼加上兩個花瓣的展開時間
        /// </summary>
        [SerializeField] private float m_fShellingTime = 1.0f;
        /// <summary>
        /// 每一次產生的殼縮放比例
        /// </summary>
        [SerializeField] private float m_fShellingScale = 0.9f;
        /// <summary>
        /// 目前脫殼次數
        /// </summary>
        [SerializeField] private int m_iShellingCount = 0;
        /// <summary>
        /// 最大脫殼次數，意即支援到第幾殼動畫
        /// </summary>
        [SerializeField] private int m_iMaxShellingCount = 10;
        /// <summary>
        /// 每一次產生殼的比例列表 (只定義10筆 怕後期專案擴充比例夾掉count[10])
        /// </summary>
        [SerializeField] private float[] m_fShellingScaleList = new float[10];

        /// <summary>
        /// Alternation state for the non-random layout: true gives the next shell the unflipped,
        /// unrotated placement.
        /// </summary>
        [SerializeField] private bool m_bLeftright = false;
        [SerializeField] private bool m_bIsRandomShell = true;
        #region 晃動帶動畫

        [SerializeField] private Vector3 m_ShakeVector = new Vector3(0, 0, 30);
        [SerializeField] private float m_ShakeTime = 3.0f;
        [SerializeField] private Ease m_ShakeEase;
        /// <summary>
        /// True rotates toward +m_ShakeVector next, false toward its negative; it flips only when a
        /// shake tween completes.
        /// </summary>
        [SerializeField] private bool m_ShakeDir = true;

        #endregion 晃動帶動畫

        public void Init(int ShellingCount)
        {
            // Scale is reset to one and then multiplied by a single list entry, so Init(2) with
            // entry 0.8 gives 0.8, not the product of entries 0 to 2.
            m_iShellingCount = ShellingCount;
            m_Main.transform.localScale = new Vector3(1, 1, 0);
            ShellScaleing();
        }

        /// <summary>
        /// 播放換殼動畫
        /// </summary>
        public void PlayShelling()
        {
            int ChosenShell = ChooseShell();

            // Every shell is still open, so nothing is shown and the count is not advanced.
            if (ChosenShell == -1)
            {
                Debug.LogError("No Useable Shell");
                return;
            }

            SetShellEnable(true, ChosenShell);
            if (m_ShellSkeletonAnimation[ChosenShell].Skeleton.Data.FindAnimation("OPEN") != null)
            {
                m_ShellSkeletonAnimation[ChosenShell].state.SetAnimation(0, "OPEN", false).TrackTime = 0;
            }
            // The count advances before scaling, so the first shelling after Init(0) uses entry 1.
            m_iShellingCount++;
            ShellScaleing();

            // Hiding the shell later frees it for ChooseShell again; calls made faster than this
            // delay use further shells.
            DOVirtual.DelayedCall(m_fShellingTime, () =>
            {
                ShellingEnd(ChosenShell);
            });

        }

        public void Shake()
        {
            // The rotation target is absolute, so with the default vector successive calls swing
            // between +30 and -30 degrees on z; a call before the last tween finishes reuses the
            // same direction.
            if (m_ShakeDir)
            {
                m_Main.transform.DOLocalRotate(m_ShakeVector, m_ShakeTime).SetEase(m_ShakeEase)
                    .OnComplete(() => { m_ShakeDir = !m_ShakeDir; });
            }
            else
            {
                m_Main.transform.DOLocalRotate(-1 * m_ShakeVector, m_ShakeTime).SetEase(m_ShakeEase)
                    .OnComplete(() => { m_ShakeDir = !m_ShakeDir; });
            }
        }

        /// <summary>
        /// 殼Scale縮小
        /// </summary>
        private void ShellScaleing()
        {
            float tmpScale = 0;
            // Past the maximum the scale is held. Example: scale 0.9 with entry 0.9 becomes 0.81.
            if (m_iShellingCount < m_iMaxShellingCount)
            {
                tmpScale = m_Main.transform.localScale.x * m_fShellingScaleList[m_iShellingCount];
            }
            else
            {
                tmpScale = m_Main.transform.localScale.x;
            }
            m_Main.transform.localScale = new Vector3(tmpScale, tmpScale, 0);
        }

        /// <summary>
        /// 把選到的殼關掉
        /// </summary>
        /// <param name="ChosenShell"></param>
        private void ShellingEnd(int ChosenShell)
        {
            SetShellEnable(false, ChosenShell);
        }

        /// <summary>
        /// 選擇下一個可用的殼
        /// </summary>
        /// <returns></returns>
        private int ChooseShell()
        {
            int ChooseIndex = -1;
            for (int i = 0; i < m_ShellObj.Length; i++)
            {
                // Takes the first shell not active in the hierarchy, in array order.
                if (m_ShellObj[i].activeInHierarchy == false)
                {
                    ChooseIndex = i;
                    // Scale is reset from this component's transform before any flip, so a flip
                    // from an earlier use does not carry over.
                    m_ShellObj[i].transform.localScale = transform.localScale;

                    if (m_bIsRandomShell)
                    {
                        // Half the time the shell is mirrored by negating its y scale; either way
                        // it follows the body's current z rotation.
                        int RandomLeftOrRight = Random.Range(0, 2);
                        if (RandomLeftOrRight > 0)
                        {
                            m_ShellObj[i].transform.localRotation = Quaternion.Euler(0, 0, m_Main.transform.localRotation.eulerAngles.z);
                        }
                        else
                        {
                            Vector3 LocalScale = m_ShellObj[i].transform.localScale;
                            m_ShellObj[i].transform.localScale = new Vector3(LocalScale.x, LocalScale.y * -1, 1);
                            m_ShellObj[i].transform.localRotation = Quaternion.Euler(0, 0, m_Main.transform.localRotation.eulerAngles.z);
                        }
                    }
                    else
                    {
                        // Without randomness, placements alternate: unflipped at zero rotation,
                        // then mirrored at -45 degrees.
                        if (m_bLeftright)
                        {
                            m_ShellObj[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
                            m_bLeftright = false;
                        }
                        else
                        {
                            Vector3 LocalScale = m_ShellObj[i].transform.localScale;
                            m_ShellObj[i].transform.localScale = new Vector3(LocalScale.x, LocalScale.y * -1, 1);
                            m_ShellObj[i].transform.localRotation = Quaternion.Euler(0, 0, -45);
                            m_bLeftright = true;
                        }
                    }
                    break;
                }
            }

            return ChooseIndex;
        }

        private void SetShellEnable(bool enable, int ChosenShell)
        {
            m_ShellObj[ChosenShell].SetActive(enable);
        }
    }
}
