/*
 * Jackpot panel that caches JackpotNumberCount in Init and on each UpdateUI writes the machine's
 * ATLANTIS_GRAND coin, N0-formatted, into the coin label.
 */
using UnityEngine;

public class SelectBetMessage_JackpotRule_Atlantis : SelectBetMessage_JackpotRule_Base {

    JackpotNumberCount m_Count = null;

    public override void Init(string _sMachineID, JACKPOT_NUM_TYPE _TYPE) {
        base.Init(_sMachineID, _TYPE);
        m_Count = JackpotNumberCount.MonoRef;
    }

    public override double UpdateUI() {
        // Unlike the base, it writes even a zero coin, ignores m_TYPE and the lobby state, and
        // always returns 0.
        m_JPCoinLabel.text = m_Count.GetCoin(m_sMachineID, JackpotType.ATLANTIS_GRAND).ToString("N0");
        return 0;
    }

}
