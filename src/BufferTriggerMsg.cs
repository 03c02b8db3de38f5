/*
 * Shows a popup with an expiry date taken from ebg. Start sorts the panel and blocks the screen.
 * After 0.1 s, SetData writes the formatted date into the label and hides it, and 0.1 s later
 * DelayResetPos shows it again. ClickOK refreshes special bonus info and closes every popup in the
 * two lobby states, and otherwise closes only this popup.
 */
using System;
using UnityEngine;

public class BufferTriggerMsg : PopUpMessageBaseData
{
    public MultLangBehaviour m_ExpiredTimeMultLangB;

    private void Start()
    {
        // Init sorting order
        SortPanelDepth();

        // Make sceen touching avail
        ShowBlackScreenBlock(true);

        if (m_ExpiredTimeMultLangB == null)
        {
            Debug.LogError("UI reference missing!!!!!!!!!!");
            return;
        }

        Invoke("SetData", 0.1f);
    }

    private void SetData()
    {
        if (ebg != null)
        {
            long expiredTimestamp = ebg.ToInt64("expired_timestamp");

            // The origin is the Unix epoch moved to 08:00. A timestamp of 86400 gives 2 Jan 1970
            // 08:00, which the "d, MMM, yyyy" pattern prints as "2, Jan, 1970" under an English
            // culture.
            DateTime origin = new DateTime(1970, 1, 1, 8, 0, 0);
            DateTime expiredTime = origin.AddSeconds(expiredTimestamp);

            m_ExpiredTimeMultLangB.SetLabelString("expired_time", expiredTime.ToString("d, MMM, yyyy"));
            m_ExpiredTimeMultLangB.gameObject.SetActive(false);
            Invoke("DelayResetPos", 0.1f);
        }
    }

    public void ClickOK()
    {
        if (DragonCtrl.State == DragonCtrl.DragonState.LOBBY ||
            DragonCtrl.State == DragonCtrl.DragonState.RICH_LOBBY)
        {
            SpecialBonusCtrl.Instance.SendGetUserSpecialBonusInfo();
            PopUpMessageCtrl.DestroyAllPopUpMessage();
        }
        else
        {
            ClickXButton(null);
        }
    }

    private void DelayResetPos()
    {
        m_ExpiredTimeMultLangB.gameObject.SetActive(true);
    }
}
