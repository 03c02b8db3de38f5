/*
 * Runs a tornado effect that gathers objects into a fixed set of slot transforms. An appended
 * object is reparented into the next free slot at zero local position and keeps its scale. An
 * Animator then plays with a hitCount of 2 or 3, depending on how many slots are filled. A single
 * append also activates the swirl-wind and magic particles at the index of the longest play
 * duration seen so far, which must be 4, 6 or 8. Stop disables the animator, resets that duration
 * and hides all particles; Reset clears the slot count and scale for reuse.
 */
using UnityEngine;

public class TornadoByDoTween : MonoBehaviour
{

    /// <summary>
    /// Keeps repeated appends from retriggering the animation while it is already running.
    /// </summary>
    private bool isPlaying = false;

    public Transform DoTweenRoot;
    public GameObject[] DoTweenObjects;
    public GameObject[] SwrildWindParticles;
    public GameObject[] MagicParticles;
    /// <summary>
    /// Index of the next free slot, and also the filled-slot count that Play reads.
    /// </summary>
    private int NowCanUseSlot = 0;
    private Animator m_Animator;
    private TweenScale m_TweenScale;

    /// <summary>
    /// Allowed durations; each one's position in this array picks the particle index.
    /// </summary>
    private int[] m_SwrildDurationAry = new int[3] { 4, 6, 8 };
    private int m_iDuration;

	void Start () {
        m_Animator = gameObject.GetComponent<Animator>();
        // The animator stays disabled until Play triggers it.
        m_Animator.enabled = false;
        CloseAll();
        m_iDuration = m_SwrildDurationAry[0];
	}

    private void CloseAll()
    {
        // The shared parent of the swirl particles is hidden, along with every child particle.
        SwrildWindParticles[0].transform.parent.gameObject.SetActive(false);
        int i = 0;
        for (i = 0; i < SwrildWindParticles.Length; i++)
        {
            SwrildWindParticles[i].SetActive(false);
        }

        for (i = 0; i < MagicParticles.Length; i++)
        {
            MagicParticles[i].SetActive(false);
        }
    }

    public void Init()
    {
        Reset();
    }

    public void Reset()
    {
        NowCanUseSlot = 0;
        isPlaying = false;

        gameObject.transform.localScale = Vector3.one;
    }

    public void AppendTweenObject(GameObject go, int iPlayDuration)
    {
        Vector3 originalScale = go.transform.localScale;
        // Reparenting keeps the world transform and can change the local scale, so the scale is
        // saved first and restored afterward.
        go.transform.parent = DoTweenObjects[NowCanUseSlot].transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = originalScale;
        NowCanUseSlot++;
        Play();
        OpenSwrildWind(iPlayDuration);
    }

    public void AppendTweenObject(GameObject[] go)
    {
        // The array form starts again at slot 0, fills as many slots as both arrays allow, and
        // leaves the particles unchanged.
        NowCanUseSlot = 0;
        for (int i = 0; i < DoTweenObjects.Length && i < go.Length; i++)
        {
            Vector3 originalScale = go[i].transform.localScale;
            go[i].transform.parent = DoTweenObjects[i].transform;
            go[i].transform.localPosition = Vector3.zero;
            go[i].transform.localScale = originalScale;
            NowCanUseSlot++;
        }
        Play();
    }

    public void SetRoot(Transform targetRoot)
    {
        DoTweenRoot = targetRoot;

        // Moves every slot under the new root but keeps its previous local position and scale.
        for (int i = 0; i < DoTweenObjects.Length; i++)
        {
            Vector3 originalScale = DoTweenObjects[i].transform.localScale;
            Vector3 originalPosition = DoTweenObjects[i].transform.localPosition;
            DoTweenObjects[i].transform.parent = DoTweenRoot;
            DoTweenObjects[i].transform.localPosition = originalPosition;
            DoTweenObjects[i].transform.localScale = originalScale;
        }
    }

    public void Play()
    {
        // One or two filled slots give hitCount 2 and three or more give 3; this is set even while
        // playing, so a running animation sees the new count.
        if (NowCanUseSlot <= 2)
        {
            m_Animator.SetInteger("hitCount", 2);
        }
        else
        {
            m_Animator.SetInteger("hitCount", 3);
        }
        if (isPlaying) return;
        isPlaying = true;

        if(null != m_Animator)
        {
            m_Animator.enabled = true;
            m_Animator.SetTrigger("active");
        }
    }

    private void OpenSwrildWind(int iPlayDuration)
    {
        // Keeps the largest duration: if the current one is 4, an append with 6 raises it to 6,
        // and a later 4 leaves it at 6.
        m_iDuration = m_iDuration < iPlayDuration ? iPlayDuration : m_iDuration;
        int iReplaceIndex = 0;
        // A duration not in the array, such as 5, leaves the index at 0.
        for (int i = 0; i < m_SwrildDurationAry.Length; i++ )
        {
            if (m_iDuration == m_SwrildDurationAry[i])
            {
                iReplaceIndex = i;
                break;
            }
        }

        for (int i = 0; i < SwrildWindParticles.Length; i++)
        {
			if (i != iReplaceIndex)
            {
                SwrildWindParticles[i].SetActive(false);
            }
            else
            {
                SwrildWindParticles[i].SetActive(true);
            }
        }

        for (int i = 0; i < MagicParticles.Length; i++)
        {
            if (i != iReplaceIndex)
            {
                MagicParticles[i].SetActive(false);
            }
            else
            {
                MagicParticles[i].SetActive(true);
            }
        }

        // The particle container is shown only after the right set has been chosen.
        SwrildWindParticles[0].transform.parent.gameObject.SetActive(true);
    }

    public void ScaleDown()
    {
        if (null != m_TweenScale)
        {
            m_TweenScale.enabled = true;
        }
        // Scales the whole tornado to zero over 0.3 seconds; Reset restores the scale to one.
        m_TweenScale = TweenScale.Begin(gameObject, 0.3f, Vector3.zero);
    }

    public void Stop()
    {
        isPlaying = false;
        if (null != m_Animator)
        {
            m_Animator.Stop();
            m_Animator.enabled = false;
            m_Animator.SetTrigger("active");
        }
        // The duration returns to 4, so the next run picks its particle set again.
        m_iDuration = m_SwrildDurationAry[0];
        CloseAll();

        if (null != m_TweenScale)
        {
            m_TweenScale.enabled = false;
        }
    }

    public void SetSwrildWindPos(Vector3 pos, bool haveReverse)
    {
        int i = 0;

        //move x
        for (i = 0; i < SwrildWindParticles.Length; i++)
        {
            SwrildWindParticles[i].transform.localPosition = new Vector3(pos.x, SwrildWindParticles[i].transform.localPosition.y, SwrildWindParticles[i].transform.localPosition.z);
        }

        for (i = 0; i < MagicParticles.Length; i++)
        {
            // The swirl particles take pos.x as given, and the magic particles are mirrored when
            // haveReverse is set: an x of 50 becomes -50.
            MagicParticles[i].transform.localPosition = new Vector3((haveReverse ? -1 : 1) * pos.x, MagicParticles[i].transform.localPosition.y, MagicParticles[i].transform.localPosition.z);
        }
    }

   
}
