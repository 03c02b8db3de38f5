/*
 * Idle reminder popup that counts down from m_fLeftTime in one-second steps. When the count
 * reaches zero it disconnects from the table and closes; clicking the block instead restarts the
 * in-game timer and closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ark;
using InGameCommunity;

public class InGameRemindMsg : PopUpMessageBase
{
    [SerializeField]private UILabel m_LeftTimeLabel;
    private Coroutine m_CountTime;

    [SerializeField]private float m_fLeftTime = 10f;
    private string m_StrTemp = string.Empty; //倒數0時先造成Exception再設訊息

	// Use this for initialization
	void Start ()
    {
        if (ScreenCtrl.Instance.IsScreenPortrait)
        {
            this.transform.localPosition = new Vector3(-150f, 0f, 0f);
        }

        m_CountTime = StartCoroutine(FinalCountDown());
    }
    
    IEnumerator FinalCountDown()
    {
        m_StrTemp = MultLang.GetText(MultLangSet.Comm, Txt.IN_GAME_REMIND_LEFT_TIME);
    	m_LeftTimeLabel.text = string.Format(m_StrTemp, m_fLeftTime.ToString());
        m_LeftTimeLabel.gameObject.SetActive(true);
        // With the default of 10, the label shows 10, then counts down to 0 over ten ticks, and
        // only then does the loop end.
        while(m_fLeftTime > 0)
        {
            yield return new WaitForSeconds(1f);
            // Non-integer values overshoot: 2.5 goes to 1.5, 0.5 and then -0.5 before the loop
            // ends.
            m_fLeftTime -= 1;
            m_LeftTimeLabel.text = string.Format(m_StrTemp, m_fLeftTime.ToString());
        }
        InGameRoomSystem.Instance.TableDisconnect();
        ClickXButton();
    }

    public void OnClickBlock()
    {
        if(InGameRoomSystem.Instance != null)
        {
            InGameRoomSystem.Instance.RestartInGameTimer();
        }
        ClickXButton();
    }

    void OnDestroy()
    {
        if(m_CountTime != null)
        {
            StopCoroutine(m_CountTime);
        }
    }
}
