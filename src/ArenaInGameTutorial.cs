/*
 * Step-by-step arena in-game tutorial: ShowStep activates only the current step object, and
 * NextStep moves one step on and shows again. The end callback runs when the server flag is off,
 * when the saved key says the tutorial was done, or when the index goes past the last step, which
 * also saves the done value.
 */
using UnityEngine;

public class ArenaInGameTutorial : MonoBehaviour{
    public delegate void TutorialEnd();
    /// <summary>
    /// Called once the tutorial ends or is skipped; ShowStep keeps the previous callback when given
    /// null.
    /// </summary>
    public TutorialEnd m_EndCallback;
    public GameObject[] m_TutorialStep;

    private int m_iCurIdx = 0;

    void Awake()
    {
        m_iCurIdx = 0;
    }

    public void ShowStep(TutorialEnd _callback = null)
    {
	    if(_callback != null)
	    {
		    m_EndCallback = _callback;
	    }

	    if(!Check())
	    {
		    m_EndCallback();
		    return;
	    }

		for (int _iIdx=0; _iIdx<m_TutorialStep.Length; ++_iIdx)
        {
            if (_iIdx == m_iCurIdx) {
                m_TutorialStep[_iIdx].SetActive(true);
            }
            else { 
                m_TutorialStep[_iIdx].SetActive(false);
            }
        }
        // Past the last step the loop above has hidden every step; saving 0 makes Check return
        // false next time, so the tutorial is not shown again.
        if (m_iCurIdx == m_TutorialStep.Length)
        {
            Local.SetInt(SaveType.ARENA_INGAME_TUTORIAL, 0);
            m_EndCallback();
        }
    }

    public void NextStep()
    {
        m_iCurIdx++;
        ShowStep();
    }

    private bool Check()
    {
	    if(!UserData.Instance.m_bIsArenaTutorialOpenFromServer)
	    {
		    return false;
	    }
	    
        // No saved value means the tutorial never ran, so it shows; otherwise only a stored 1
        // shows it.
        if (! Local.HasKey(SaveType.ARENA_INGAME_TUTORIAL))
        {
            return true;
        }
        return (Local.GetInt(SaveType.ARENA_INGAME_TUTORIAL) == 1);
    }
}
